/*
 * Shows a highlighted underline image in place of the normal one while the pointer is over the
 * object, and switches back on exit; an unassigned image is skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DownLineChange : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform InpuField;
    public Image normalImage;
    public Image selectImage;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SelectShowState(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SelectShowState(false);
    }

    //悬停时显示选中下划线，离开时恢复普通下划线
    private void SelectShowState(bool isSelect)
    {
        // When both images are assigned, exactly one of them is active at a time.
        if (normalImage != null)
        {
            normalImage.gameObject.SetActive(!isSelect);
        }
        if (selectImage != null)
        {
            selectImage.gameObject.SetActive(isSelect);
        }
    }
}
