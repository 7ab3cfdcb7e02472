/*
 * Shows a spinning image while a request waits and turns into a timeout message after endTime
 * seconds. ShowLoadingPanel picks the centre or left spinner and starts the timer;
 * HideLoadingPanel and OnDestroy stop and reset it. When the timer passes 60 seconds, Update hides
 * the panel, opens a message tip and asks WeddingManager to submit an exception.
 */
using UnityEngine;

/// <summary>
/// 加载等待界面
/// </summary>
public class LoadingWait : MonoBehaviour
{
    private Transform imageTrans;
    private Transform imageLeftTrans;
    private float currTime;
    private bool isStartTiming;
    /// <summary>
    /// Degrees per second; Update scales it by Time.deltaTime.
    /// </summary>
    private float speedAngel = 100;
    private bool isMiddleAnim = true;
    private float endTime = 60;

    private void Awake()
    {
        imageTrans = transform.Find("RotateImage");
        imageLeftTrans = transform.Find("Node/RotateImage_Left");
    }

    // Use this for initialization
    void Start()
    {

    }

    private void OnDestroy()
    {
        SetTimingState(false);
    }

    // Update is called once per frame
    void Update()
    {
        //加载60秒还没有结果提示加载超时。然后提交一条错误日志
        if (isMiddleAnim)
        {
            // Both spinners are toggled every frame so that only the one chosen by isMiddleAnim is
            // visible.
            imageLeftTrans.gameObject.SetActive(false);
            imageTrans.gameObject.SetActive(true);
            imageTrans.Rotate(imageTrans.transform.forward, Time.deltaTime * speedAngel);
        }
        else
        {
            imageLeftTrans.gameObject.SetActive(true);
            imageTrans.gameObject.SetActive(false);
            imageLeftTrans.Rotate(imageLeftTrans.transform.forward, Time.deltaTime * speedAngel);
        }

        if (isStartTiming)
        {
            currTime += Time.deltaTime;
            if (currTime > endTime)
            {
                // Stopping the timer before hiding means the timeout fires once per
                // ShowLoadingPanel call.
                SetTimingState(false);
                gameObject.SetActive(false);
                UnityEngine.Events.UnityAction noEvent = new UnityEngine.Events.UnityAction(FindUIObject.messageTipShow.HidePanel);
                FindUIObject.messageTipShow.ShowButnAndAddEvent(noEvent, false, null, 460, 200);
                FindUIObject.messageTipShow.SetShowLable("请求超时，加载失败", "确定", "取消", "提示");
                if (WeddingManager.Instance != null)
                {
                    WeddingManager.Instance.SubmitException();
                }
            }
        }

    }

    private void SetTimingState(bool isTiming = false)
    {
        isStartTiming = isTiming;
        // Every call restarts the count from zero, so showing again gives a full 60 seconds.
        currTime = 0;
    }

    public void ShowLoadingPanel(bool middleAnim = true)
    {
        SetTimingState(true);
        isMiddleAnim = middleAnim;
        gameObject.SetActive(true);
    }

    public void HideLoadingPanel()
    {
        SetTimingState(false);
        gameObject.SetActive(false);
    }
}
