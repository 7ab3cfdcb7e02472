/*
 * Runs one tool item in the left panel. It shows its frame only while the pointer is over it, and
 * a press on a Line item starts a new rectangle drawing in KLinePlaneManage.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KTLeftItem :MonoBehaviour , IPointerEnterHandler,IPointerExitHandler , IPointerDownHandler
{
    Color normalColor = new Color(0.9137255f, 0.9137255f, 0.9137255f, 1f);
    Color heightColor = new Color(254 / 255f, 62 / 255f, 98 / 255f, 1f);

    /// <summary>
    /// 需要绘制的图形
    /// </summary>
    public DrawData drawData;
    Text showText;
    Image showImage;
    Image showFrame;

    private void Awake()
    {
        showFrame = transform.Find("ImageNode").GetComponent<Image>();
        // The frame starts at alpha 0, so it stays invisible until the pointer enters.
        showFrame.color = new Color(normalColor.r , normalColor.g , normalColor.b , 0);
        showImage = transform.Find("ImageNode/Icon").GetComponent<Image>();
        showText = transform.Find("Text").GetComponent<Text>();
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnClickChange();
    }

    public void SetShowItem(Sprite sprite ,string lable)
    {
        showImage.sprite = sprite;
        showText.text = lable;
    }

    /// <summary>
    /// 左键点击选择
    /// </summary>
    public void OnClickChange()
    {
        if (drawData != null && drawData.drawHallType == DrawHallType.Line)
        {
            // A new drawing starts only when ClickCount is 0, so pressing during an unfinished
            // drawing does nothing.
            if (KLinePlaneManage.ClickCount == 0)
            {
                KLinePlaneManage.InitDrawRect();
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Takes the highlight colour and forces alpha 1, and exit restores the grey at alpha 0.
        showFrame.color = heightColor;
        showFrame.color = new Color(showFrame.color.r, showFrame.color.g, showFrame.color.b , 1);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        showFrame.color = normalColor;
        showFrame.color = new Color(showFrame.color.r, showFrame.color.g, showFrame.color.b, 0);
    }
}
