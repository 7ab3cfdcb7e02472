/*
 * Wires up the bottom-middle panel's controls in Awake and keeps their labels and scene effects in
 * step. The snap toggle copies its state into ThingSorption.isSorption, and the height and speed
 * sliders only rewrite their text. Two buttons switch the camera view and the light icons. Each of
 * those buttons stores its state only in its own label text, so a click compares the label with
 * one of two fixed strings and flips it. The static light methods let other code reapply, query or
 * clear the light-icon state, and they depend on Awake having already assigned the static label.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 底部中间面板管理
/// </summary>
public class BottomMiddlePanelManage : MonoBehaviour
{
    RectTransform contentRect;

    Toggle sorptionToggle;

    Slider heightSlider;
    Text heightText;

    Slider speedSlider;
    Text speedText;

    /// <summary>
    /// 灯光按钮
    /// </summary>
    static Button lightIconButton;
    /// <summary>
    /// 灯光文本
    /// </summary>
    static Text lightShowText;

    /// <summary>
    /// 视角变换按钮
    /// </summary>
    static Button viewButton;
    /// <summary>
    /// 视角文本
    /// </summary>
    static Text viewShowText;

    static Color brightColor = Color.white;
    static Color darkColor = Color.white;

    /// <summary>
    /// The light label always holds one of these two strings, and it is the only record of the
    /// light-icon state; hideLight on the label means the icons are currently shown.
    /// </summary>
    static string showLight = "显示灯光";
    static string hideLight = "隐藏灯光";

    /// <summary>
    /// The view label holds one of these two strings, and OnViewChange reads it to decide which
    /// camera mode to switch to next.
    /// </summary>
    static string perspectiveText = "沉浸视图";
    static string orthographicText = "俯视视图";

    /// <summary>
    /// Re-entry flag for OnLightIconShowStateClick; it is set at the start of a toggle and cleared
    /// at its end.
    /// </summary>
    static bool isRefersh = false;

    void Awake()
    {
        //底部中间面板
        contentRect = transform.Find("ViewPort/Content").GetComponent<RectTransform>();

        //双击吸附节点
        sorptionToggle = contentRect.Find("SorptionNode/ShowBackGround/Toggle").GetComponent<Toggle>();
        // isOn is set before the listener is added, so this starting value is not pushed into
        // ThingSorption.
        sorptionToggle.isOn = false;
        sorptionToggle.onValueChanged.AddListener(OnSorptionToggleChange);

        heightSlider = contentRect.Find("HeghtNode/ShowBackGround/Slider").GetComponent<Slider>();
        heightText = contentRect.Find("HeghtNode/ShowBackGround/Text").GetComponent<Text>();
        // Shows the slider's untruncated starting value, while later updates in
        // OnPlayerHeightChange cast it to int.
        heightText.text = heightSlider.value + "厘米";
        heightSlider.onValueChanged.AddListener(OnPlayerHeightChange);


        speedSlider = contentRect.Find("SpeedNode/ShowBackGround/Slider").GetComponent<Slider>();
        speedText = contentRect.Find("SpeedNode/ShowBackGround/Text").GetComponent<Text>();
        // The displayed speed is the slider value times 2000, so a value of 0.5 shows 1000.
        speedText.text = speedSlider.value * 2000 + "厘米/秒";
        speedSlider.onValueChanged.AddListener(OnPlayerMoveSpeedChange);

        //灯光显示状态
        lightIconButton = contentRect.Find("ShowLightIcon/Button").GetComponent<Button>();
        lightShowText = contentRect.Find("ShowLightIcon/Button/Text").GetComponent<Text>();
        // The label starts at showLight, so the icons are treated as hidden until the first click
        // shows them.
        lightShowText.text = showLight;
        lightShowText.color = brightColor;
        lightIconButton.onClick.AddListener(OnLightIconShowStateClick);

        //视角模式切换
        viewButton = contentRect.Find("ViewConversion/Button").GetComponent<Button>();
        viewShowText = contentRect.Find("ViewConversion/Button/Text").GetComponent<Text>();
        viewShowText.color = brightColor;
        // The label starts at orthographicText, so the first click takes the branch that calls
        // SwitchCameraMode(true) and hides the Y axis.
        viewShowText.text = orthographicText;
        viewButton.onClick.AddListener(OnViewChange);
    }
    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// 销毁监听
    /// </summary>
    void OnDestroy()
    {
        // Removes each listener added in Awake so the UI elements stop calling into this destroyed
        // component.
        sorptionToggle.onValueChanged.RemoveListener(OnSorptionToggleChange);
        heightSlider.onValueChanged.RemoveListener(OnPlayerHeightChange);
        speedSlider.onValueChanged.RemoveListener(OnPlayerMoveSpeedChange);
        lightIconButton.onClick.RemoveListener(OnLightIconShowStateClick);
        viewButton.onClick.RemoveListener(OnViewChange);
    }
    /// <summary>
    /// 视角模式切换
    /// </summary>
    public void OnViewChange()
    {
        // With the perspective label, the view switches with false, gets the orthographic label
        // and shows the Y axis of the CoordAxisControl on FindUIObject.axisTrans; with the
        // orthographic label it does the reverse. A label matching neither string leaves
        // everything unchanged.
        if (viewShowText.text == perspectiveText)
        {
            viewShowText.color = brightColor;
            viewShowText.text = orthographicText;
            WeddingManager.Instance.SwitchCameraMode(false);
            CoordAxisControl coord = FindUIObject.axisTrans.GetComponent<CoordAxisControl>();
            coord.ShowYAxis();
        }
        else if(viewShowText.text == orthographicText)
        {
            
			viewShowText.color = darkColor;
            viewShowText.text = perspectiveText;
            WeddingManager.Instance.SwitchCameraMode(true);
            CoordAxisControl coord = FindUIObject.axisTrans.GetComponent<CoordAxisControl>();
            coord.HideYAxis();
        }
    }

    #region Toogle/Slider/ButtonEvent 吸附按钮改变事件 角色身高改变事件 角色移动速度改变事件 灯光显示状态

    /// <summary>
    /// 吸附按钮改变事件,双击调整位置开启与关闭
    /// </summary>
    public void OnSorptionToggleChange(bool value)
    {
        // Copies the toggle state straight into the shared static ThingSorption.isSorption flag.
        if (value)
        {
            ThingSorption.isSorption = true;
        }
        else
        {
            ThingSorption.isSorption = false;
        }
    }
    /// <summary>
    /// 角色身高改变事件
    /// </summary>
    public void OnPlayerHeightChange(float value)
    {
        // Reads the slider rather than the argument and truncates, so a value of 170.8 shows as
        // 170.
        heightText.text = (int)heightSlider.value + "厘米";
    }
    /// <summary>
    /// 角色移动速度改变事件
    /// </summary>
    public void OnPlayerMoveSpeedChange(float value)
    {
        // Truncates after scaling, so 0.1234 × 2000 = 246.8 shows as 246.
        speedText.text = (int)(speedSlider.value * 2000) + "厘米/秒";
    }

    /// <summary>
    /// 灯光按钮与挂载灯光图标状态和文本显示状态
    /// </summary>
    public static void GetIconShowState()
    {

        // Reapplies the current label state to every Light-tagged object that has a LightIcon
        // child. With hideLight on the label, the icons and their SphereColliders are turned on;
        // otherwise they are turned off. Objects without a LightIcon child are skipped, and a
        // missing SphereCollider only skips the collider step.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Light");
        if (lightShowText.text == BottomMiddlePanelManage.hideLight)
        {
            for (int i = 0; i < objects.Length; i++)
            {

                if (objects[i].transform.Find("LightIcon"))
                {
                    SphereCollider sp = objects[i].GetComponent<SphereCollider>();
                    if (sp)
                    {
                        sp.enabled = true;
                    }

                    objects[i].transform.Find("LightIcon").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].transform.Find("LightIcon"))
                {
                    SphereCollider sp = objects[i].GetComponent<SphereCollider>();
                    if (sp)
                    {
                        sp.enabled = false;
                    }
                    objects[i].transform.Find("LightIcon").gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// 是否显示灯光图标
    /// </summary>
    public static bool IsShowLightIcon()
    {
        // Returns true only while the label holds showLight, which is the string Awake sets and
        // the one the click handler sets when it hides the icons.
        if (lightShowText.text == showLight)
        {
            return true;
        }
        return false;

    }
    /// <summary>
    /// 灯光状态切换
    /// </summary>
    public void OnLightIconShowStateClick()
    {
        // Returns at once if a toggle is already marked as in progress.
        if (isRefersh)
        {
            return;
        }
        isRefersh = true;
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Light");
        // hideLight on the label means the icons are shown, so this branch hides the icons and
        // relabels to showLight; the else branch shows them and relabels to hideLight.
        if (lightShowText.text == BottomMiddlePanelManage.hideLight)
        {
            lightShowText.color = brightColor;
            lightShowText.text = showLight;
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].transform.Find("LightIcon"))
                {
                    SphereCollider sp = objects[i].GetComponent<SphereCollider>();
                    if (sp)
                    {
                        sp.enabled = false;
                    }

                    objects[i].transform.Find("LightIcon").gameObject.SetActive(false);
                }
            }
        }
        else
        {
            lightShowText.color = darkColor;
            lightShowText.text = hideLight;
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i].transform.Find("LightIcon"))
                {
                    SphereCollider sp = objects[i].GetComponent<SphereCollider>();
                    if (sp)
                    {
                        sp.enabled = true;
                    }
                    objects[i].transform.Find("LightIcon").gameObject.SetActive(true);
                }
            }
        }
        isRefersh = false;

    }
    /// <summary>
    /// 隐藏所有灯光图标
    /// </summary>
    public static void HideAllLightIcon()
    {
        // Turns off each LightIcon child and its object's SphereCollider without touching the
        // label, so a later GetIconShowState call turns them back on if the label still holds
        // hideLight.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Light");
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i].transform.Find("LightIcon"))
            {
                SphereCollider sp = objects[i].GetComponent<SphereCollider>();
                if (sp)
                {
                    sp.enabled = false;
                }
                objects[i].transform.Find("LightIcon").gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
