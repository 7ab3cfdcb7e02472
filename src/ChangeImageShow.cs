using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 改变图片显示
/// </summary>
public class ChangeImageShow : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Shows showImage only while the pointer is over this object.
    /// </summary>
    public Image showImage;

    // Start is called before the first frame update
    void Start()
    {
        if (showImage)
        {
            // Hidden at Start so it does not show before the first hover.
            showImage.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (showImage)
        {
            showImage.gameObject.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (showImage)
        {
            showImage.gameObject.SetActive(false);
        }
    }
}
