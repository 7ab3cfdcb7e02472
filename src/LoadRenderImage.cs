/*
 * Drives a loading panel made of a slider, a percentage text and a caption.
 * ShowLoadingProgressPanel activates the object, finds the child widgets by path and resets them
 * to zero. It must be called before SetProgressValue or HideLoadingProgressPanel, which use those
 * references. Hiding deactivates only the GroundBack child and resets the readout; the object
 * itself stays active.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 渲染加载界面
/// </summary>
public class LoadRenderImage : MonoBehaviour
{
    private Slider lodingProgress;//加载进度条
    private Text progressValue;//进度值
    private Text showTipText;//进度提示
    private bool isStartLoad = false;//是否开始加载
    private RequestDataItem requestDataItem;
    private WaitForSeconds waitForSeconds;
    private GameObject groundBack;

    // Use this for initialization
    void Start()
    {
        waitForSeconds = new WaitForSeconds(1.0f);
    }

    // Update is called once per frame
    void Update()
    {
    }
    void InitLodingProgressData()
    {
        groundBack = transform.Find("GroundBack").gameObject;
        progressValue = transform.Find("GroundBack/ProgressBackGrond/ShowText/LoadingRate").GetComponent<Text>();
        showTipText = transform.Find("GroundBack/ProgressBackGrond/ShowText/Name").GetComponent<Text>();
        lodingProgress = transform.Find("GroundBack/ProgressBackGrond/ShowSlider/Slider").GetComponent<Slider>();
        progressValue.text = "0%";
        lodingProgress.value = 0f;
    }
    /// <summary>
    /// 显示加载进度条
    /// </summary>
    /// <param name="typNmae">显示的文本：如批量加载配置文件或者缩略图</param>
    public void ShowLoadingProgressPanel(string typNmae)
    {
        gameObject.SetActive(true);
        InitLodingProgressData();
        groundBack.SetActive(true);
        showTipText.text = typNmae;
        isStartLoad = true;
    }
    /// <summary>
    /// 设置进度
    /// </summary>
    /// <param name="value">进度:0-1</param>
    public void SetProgressValue(float value)
    {
        lodingProgress.value = value;
        // The percentage is truncated, not rounded, so 0.999 shows "99%" and only exactly 1 shows
        // "100%". A value outside 0–1 is written as it is, so 1.5 shows "150%", while the slider
        // keeps to its own range.
        progressValue.text = (int)(value * 100) + "%";
    }
    /// <summary>
    /// 隐藏进度条
    /// </summary>
    public void HideLoadingProgressPanel()
    {
        groundBack.SetActive(false);
        lodingProgress.value = 0;
        progressValue.text = "0%";
    }
    void OnDestroy()
    {
        waitForSeconds = null;
    }
}
