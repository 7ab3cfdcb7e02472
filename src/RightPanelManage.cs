/*
 * Slides this panel sideways with DOTween and, in step with it, moves the right edge of the
 * bottomMiddleManage panel so the two stay aligned. Awake finds the buttons by fixed child paths
 * and sets the panel's x to 0. OnHideLeftPanel moves the panel out by its own width and shows the
 * show button when the slide ends. OnShowLeftPanel moves the panel back and hides that button at
 * once. The create and help buttons only open panels reached through FindUIObject.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class RightPanelManage : MonoBehaviour
{
    private Button hideButton;
    private Button showButton;
    private RectTransform rectTrans;
    private const float animatTime = 0.5f;
    private Button creatButton;
    private Button helpButton;
    /// <summary>
    /// Last mouse position seen by Update. Start sets it so the first frame compares against a real
    /// value.
    /// </summary>
    private Vector2 preMousPos;

    // Use this for initialization
    void Awake()
    {
        rectTrans = transform.GetComponent<RectTransform>();
        rectTrans.anchoredPosition = new Vector2(0, rectTrans.anchoredPosition.y);
        hideButton = transform.Find("ViewPort/TopPanel/ToggleGroup/HideButton/Button").GetComponent<Button>();
        showButton = transform.Find("RightShowButton/Button").GetComponent<Button>();
        hideButton.onClick.AddListener(OnHideLeftPanel);
        showButton.onClick.AddListener(OnShowLeftPanel);
        showButton.transform.parent.gameObject.SetActive(false);

        creatButton = transform.Find("QuickOperator/CreateNode").GetComponent<Button>();

        creatButton.onClick.AddListener(OnCreateClick);

        helpButton = transform.Find("QuickOperator/HelpNode").GetComponent<Button>();

        helpButton.onClick.AddListener(OnHelpClick);

    }

    private void Start()
    {
        preMousPos = Input.mousePosition;
    }

    void Update()
    {
        // Any move larger than 0.01 makes the cursor visible again on that same frame.
        if (Vector2.Distance(Input.mousePosition, preMousPos) > 0.01f)
        {
            preMousPos = Input.mousePosition;
            Cursor.visible = true;
        }
    }


    private void OnDestroy()
    {
        hideButton.onClick.RemoveListener(OnHideLeftPanel);
        showButton.onClick.RemoveListener(OnShowLeftPanel);
        helpButton.onClick.RemoveListener(OnHelpClick);
        creatButton.onClick.RemoveListener(OnCreateClick);
    }
    public void OnHideLeftPanel()
    {
        Sequence seq = DOTween.Sequence();

        // Moves the anchor x to the panel's width. For a 320-wide panel it ends at 320, one full
        // width right of its shown position at 0.
        Tweener tween = rectTrans.DOAnchorPosX(rectTrans.rect.width, animatTime).SetEase(Ease.OutCirc)
            .OnComplete(new TweenCallback(() =>
            {
                showButton.transform.parent.gameObject.SetActive(true);
            }));

        seq.Insert(0f, tween);
        // The bottom panel resize starts 0.05 s into the sequence and takes offsetMax.x to 0.
        seq.InsertCallback(0.05f, new TweenCallback(() =>
        {
            CallBackTween(0, animatTime);
        }));

    }

    private void CallBackTween(float widthValue, float duration)
    {
        // Only the x of offsetMax is animated, while y is read once here and kept. For a 320-wide
        // panel, showing passes -320 and hiding passes 0.
        var rect = FindUIObject.bottomMiddleManage.transform.GetComponent<RectTransform>();
        DOTween.To(() =>
        {
            return rect.offsetMax;
        }, x =>
        {
            rect.offsetMax = x;
        },
        new Vector2(widthValue, rect.offsetMax.y),
            duration)
        .SetEase(Ease.OutCirc);

    }
    public void OnShowLeftPanel()
    {
        Sequence seq = DOTween.Sequence();

        Tweener tween = rectTrans.DOAnchorPosX(0, animatTime)
            .SetEase(Ease.OutCirc);

        // This reverses the hide order: the bottom panel shrinks at once and the slide back to 0
        // starts 0.05 s later.
        seq.Insert(0.05f, tween);

        seq.InsertCallback(0f, new TweenCallback(() =>
        {
            CallBackTween(-rectTrans.rect.width, animatTime);
        }));
        // Hiding the panel shows this button only when the slide ends, but showing the panel hides
        // it right away.
        showButton.transform.parent.gameObject.SetActive(false);

    }

    public void OnCreateClick()
    {
        FindUIObject.quickOperatorManange.ShowQuickOperatorPanel();
    }

    public void OnHelpClick()
    {
        FindUIObject.helpPanelManage.ShowPanel();
    }
}
