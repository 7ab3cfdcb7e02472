using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 灯光和描绘面板管理
/// 
/// </summary>
public class ToolPackageManage : MonoBehaviour
{
    /// <summary>
    /// 灯光工具组
    /// </summary>
    private Toggle lightToggle;
    /// <summary>
    /// 描绘工具组
    /// </summary>
    private Toggle brushToggle;
    /// <summary>
    /// 标签切换父物体
    /// </summary>
    private Transform toggleGroupTrans;
    /// <summary>
    /// 正常切换颜色
    /// </summary>
    private Color normalColor;
    /// <summary>
    /// 高亮切换颜色
    /// </summary>
    private Color heightColor = Color.white;
    /// <summary>
    /// 正常颜色是否已读取
    /// </summary>
    private bool normalColorRead;
    /// <summary>
    /// 灯光面板
    /// </summary>
    private GameObject lightPanelObj;
    /// <summary>
    /// 描绘面板
    /// </summary>
    public UIBrushPanelManage brushPanelManage;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    public void InitData()
    {
        toggleGroupTrans = transform.Find("ToggleGroups").transform;
        lightToggle = toggleGroupTrans.Find("LightTool").GetComponent<Toggle>();
        brushToggle = toggleGroupTrans.Find("BrushTool").GetComponent<Toggle>();
        // Needs toggleGroupTrans, so it must come after the Find above.
        InitHideTgSele();
        lightPanelObj = transform.Find("ShowManage/LightPanel").gameObject;
        brushPanelManage = transform.Find("ShowManage/BrushPanel").GetComponent<UIBrushPanelManage>();
        brushPanelManage.InitData();
        // Panels are set before the listeners are added, so this first switch fires no toggle
        // callbacks.
        ChangePanelShow(0);
        lightToggle.onValueChanged.AddListener(OnLightToggle);
        brushToggle.onValueChanged.AddListener(OnBrushToggle);
    }

    private void OnDestroy()
    {
        lightToggle.onValueChanged.RemoveListener(OnLightToggle);
        brushToggle.onValueChanged.RemoveListener(OnBrushToggle);
    }

    /// <summary>
    /// 切换显示界面
    /// </summary>
    private void ChangePanelShow(int index = 0)
    {
        switch (index)
        {
            case 0:
                lightPanelObj.SetActive(true);
                brushPanelManage.Hide();
                break;
            case 1:
                lightPanelObj.SetActive(false);
                brushPanelManage.ShowPanelData();
                break;
        }
    }
    /// <summary>
    /// 关闭面板时需要重置高亮显示选择
    /// </summary>
    public void InitHideTgSele()
    {
        Toggle tempToggle = null;
        // The first child under ToggleGroups is the default tab; its label colour is taken as the
        // normal colour on the first call only, before it is ever highlighted, and its highlight is
        // shown, all others are hidden.
        foreach (Transform chiTab in toggleGroupTrans)
        {
            Toggle chiTg = chiTab.GetComponent<Toggle>();
            GameObject tabHightObj = chiTab.Find("Select").gameObject;
            if (tempToggle == null)
            {
                tempToggle = chiTg;
                if (!normalColorRead)
                {
                    normalColor = tempToggle.transform.Find("Label").GetComponent<Text>().color;
                    normalColorRead = true;
                }
                tabHightObj.SetActive(true);
            }
            else
            {
                tabHightObj.SetActive(false);
            }
        }
        // Turning the default toggle on fires its listener once those are added, which shows the
        // light panel again.
        tempToggle.isOn = true;
    }
    /// <summary>
    /// 切换是否是高亮显示状态
    /// </summary>
    /// <param name="value"></param>
    private void OnLightToggle(bool value)
    {
        if (value)
        {
            lightToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
            lightToggle.transform.Find("Select").gameObject.SetActive(true);
            ChangePanelShow(0);

        }
        else
        {
            lightToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
            lightToggle.transform.Find("Select").gameObject.SetActive(false);
        }

    }
    private void OnBrushToggle(bool value)
    {
        if (value)
        {
            brushToggle.transform.Find("Label").GetComponent<Text>().color = heightColor;
            brushToggle.transform.Find("Select").gameObject.SetActive(true);
            ChangePanelShow(1);

        }
        else
        {
            brushToggle.transform.Find("Label").GetComponent<Text>().color = normalColor;
            brushToggle.transform.Find("Select").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 显示面板
    /// </summary>
    public void ShowPanle()
    {
        gameObject.SetActive(true);
        InitHideTgSele();
    }
    /// <summary>
    /// 关闭面板-重置数据
    /// </summary>
    public void Hide()
    {
        // Resetting to the light tab on close runs OnLightToggle, which hides the brush panel
        // through ChangePanelShow(0).
        lightToggle.isOn = true;
        gameObject.SetActive(false);
    }
}
