/*
 * Shows a tip panel with a title, a body text and up to two buttons. Callers set the texts with
 * SetShowLable and wire the buttons with ShowButnAndAddEvent, which also opens the panel.
 * HidePanel closes it and is the default right-button action.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageTipShow : MonoBehaviour
{
    /// <summary>
    /// 底部板子的rect
    /// </summary>
    public RectTransform backRect;
    /// <summary>
    /// 标题顶部文字
    /// </summary>
    public Text topShowText;
    /// <summary>
    /// 中间显示内容文字
    /// </summary>
    public Text contentText;
    /// <summary>
    /// 左边按钮
    /// </summary>
    public Button leftButton;
    /// <summary>
    /// 右边按钮
    /// </summary>
    public Button rightButton;
    /// <summary>
    /// 左边按钮文字
    /// </summary>
    public Text leftButText;
    /// <summary>
    /// 右边按钮文字
    /// </summary>
    public Text rightButText;

    /// <summary>
    /// 两个按钮之间的间隔距离的一半
    /// </summary>
    public float middleSpace = 65;
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// 按钮添加点击状态回调
    /// </summary>
    /// <param name="leftAct"></param>
    /// <param name="rightAct"></param>
    public void ShowButnAndAddEvent(UnityEngine.Events.UnityAction leftAct, bool isAllButShow, UnityEngine.Events.UnityAction rightAct=null, float width = 460,float height = 200)
    {
        gameObject.SetActive(true);
        RectTransform leftRect = leftButton.GetComponent<RectTransform>();
        RectTransform rightRect = rightButton.GetComponent<RectTransform>();
        // Both buttons lose their listeners on every call, so a reopened panel runs only the
        // callbacks passed this time rather than stacking earlier ones.
        leftButton.onClick.RemoveAllListeners();
        rightButton.onClick.RemoveAllListeners();
        backRect.sizeDelta = new Vector2(width,height);
        // Two-button layout. Without a rightAct the right button just closes the panel. The
        // buttons sit at minus and plus middleSpace, so with the default 65 their centres are 130
        // apart.
        if (isAllButShow&&leftAct!=null)
        {
            leftButton.gameObject.SetActive(true);
            rightButton.gameObject.SetActive(true);
            leftButton.onClick.AddListener(leftAct);
            if(rightAct==null)
              rightButton.onClick.AddListener(HidePanel);
            else
                rightButton.onClick.AddListener(rightAct);
            leftRect.anchoredPosition = new Vector2(-middleSpace,0);
            rightRect.anchoredPosition = new Vector2(middleSpace,0);
        }
        else if(leftAct != null)
        {
            // Single-button layout: the left button is centred and the right one hidden, though
            // the hidden button still gets HidePanel as its listener.
            leftButton.gameObject.SetActive(true);
            leftButton.onClick.AddListener(leftAct);
            rightButton.onClick.AddListener(HidePanel);
            leftRect.anchoredPosition = new Vector2(0, 0);
            rightButton.gameObject.SetActive(false);
        }
        else
        {
            // With no leftAct, isAllButShow is ignored and both buttons are hidden while the panel
            // stays active, so closing it relies on a caller invoking HidePanel.
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
        }
        
      
    }
    /// <summary>
    /// 设置按钮和文字
    /// </summary>
    /// <param name="contentLable"></param>
    /// <param name="leftTex"></param>
    /// <param name="rightText"></param>
    /// <param name="topLable"></param>
    public void SetShowLable(string contentLable = "", string leftTex = "确定", string rightText = "取消", string topLable = "提示")
    {
        // The four labels are independent of the button wiring. The defaults give an empty body,
        // confirm and cancel button texts, and a prompt title.
        topShowText.text = topLable;
        contentText.text = contentLable;
        leftButText.text = leftTex;
        rightButText.text = rightText;
       
    }
    /// <summary>
    /// 隐藏窗口
    /// </summary>
    public void HidePanel()
    {
        // Listeners are dropped before deactivating, so a hidden panel holds no callbacks from its
        // last showing.
        leftButton.onClick.RemoveAllListeners();
        rightButton.onClick.RemoveAllListeners();

        gameObject.SetActive(false);
    }
}
