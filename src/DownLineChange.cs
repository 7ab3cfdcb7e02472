using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Implementing the enter and exit interfaces makes the EventSystem send hover events to this
/// object.
/// </summary>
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
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    private void SelectShowState(bool isSelect)
    {
    }
}
