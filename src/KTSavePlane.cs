/*
 * Drives a modal panel that saves the current board model to disk as an OBJ file, with a turnable,
 * zoomable preview and a two-level category picker. ShowSaveCombinePanel is the entry point. It
 * refuses to open when no model exists, resets the shared menu ids in LeftPanelFuctionManage,
 * disables mouse control, and starts a coroutine that loads categories if none are present before
 * InitPanelData fills the title, name, preview and dropdowns. The dropdown handlers write the
 * chosen category ids back into LeftPanelFuctionManage, but only while isListen is true, so
 * rebuilding the lists does not trigger them. Cancelling, or a validated save of type Save or
 * SaveAs, hides the preview, re-enables mouse control and deactivates the panel.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/*
  * 最顶层组件，KT模型保存面板；
  */
public class KTSavePlane : MonoBehaviour
{
    public Text TopTitleText;
    public Button leftRotateButton;//左向旋转按钮
    public Button rightRotateButton;//右向旋转按钮
    public Slider scalePriviewSlider; //预览图放大缩小
    public Button saveButton;   //保存按钮
    public Button canleButton; //取消按钮
    public InputField nameInputField; //输入名称
    public Dropdown oneMenuDropDown;                   //一级菜单
    public Dropdown secondMenuDropDown;     //二级菜单
    public GameObject errorNameTipObj;     //名称为空提示
    public GameObject errorSecondMenuTipObj;     //二级菜单为空提示
    /*****************************************************/
    private KTSaveType _kTSaveType;
    /// <summary>
    /// False while InitStyleDropDown rebuilds the option lists, so value changes during setup do
    /// not overwrite the shared ids. It stays false when the category list is empty.
    /// </summary>
    private bool isListen=false;
    //初始化方法
    void Awake()
    {
        errorNameTipObj.SetActive(false);
        errorSecondMenuTipObj.SetActive(false);
        // The "Left" or "Right" tag given here is what OnLeftRightRotatButtonClick compares its
        // string argument against. Pointer down starts turning and pointer up stops it, so holding
        // a button keeps the preview turning.
        EventTriggerListener.Get(leftRotateButton.gameObject, 0, "Left").onDown = OnLeftRightRotatButtonClick;
        EventTriggerListener.Get(leftRotateButton.gameObject, 0, "Left").onUp = OnLeftRightRotatButtonUp;
        EventTriggerListener.Get(rightRotateButton.gameObject, 0, "Right").onDown = OnLeftRightRotatButtonClick;
        EventTriggerListener.Get(rightRotateButton.gameObject, 0, "Right").onUp = OnLeftRightRotatButtonUp;
        saveButton.onClick.AddListener(OnSaveCombineObjectClick);
        canleButton.onClick.AddListener(OnHidePanelClick);
        oneMenuDropDown.onValueChanged.AddListener(OnOneMenuChangeClick);
        secondMenuDropDown.onValueChanged.AddListener(OnSecondMenuChangeClick);
        // The 0..1 slider value goes straight to RTShowThing.AdjustDistance. InitPanelData starts
        // it at the midpoint, 0.5.
        scalePriviewSlider.minValue = 0;
        scalePriviewSlider.maxValue = 1;
        scalePriviewSlider.onValueChanged.AddListener(OnScalPreviewRenderTexture);
        nameInputField.onValueChanged.AddListener(OnNameInputChange);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void OnDestroy()
    {
        saveButton.onClick.RemoveListener(OnSaveCombineObjectClick);
        canleButton.onClick.RemoveListener(OnHidePanelClick);
        oneMenuDropDown.onValueChanged.RemoveListener(OnOneMenuChangeClick);
        secondMenuDropDown.onValueChanged.RemoveListener(OnSecondMenuChangeClick);
        scalePriviewSlider.onValueChanged.RemoveListener(OnScalPreviewRenderTexture);
        nameInputField.onValueChanged.RemoveListener(OnNameInputChange);
    }

    /// <summary>
    /// Keeps the save button enabled only while the name is non-empty. InitPanelData applies the
    /// same rule after it prefills the name.
    /// </summary>
    public void OnNameInputChange(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            saveButton.interactable = true;
        }
        else
        {
            saveButton.interactable = false;
        }
    }
    #region 按钮事件
    /// <summary>
    /// Ignored when no model exists, so moving the slider before a model is built does not touch
    /// the preview.
    /// </summary>
    public void OnScalPreviewRenderTexture(float value)
    {
        GameObject foundObj = FindUIObject.kTModelManage.GetModel();
        if (foundObj == null)
        {
            return;
        }
        RTShowThing.AdjustDistance(value);
    }

    /// <summary>
    /// Nudges the slider by 0.05 per click, which in turn fires OnScalPreviewRenderTexture. Unity's
    /// Slider clamps to its range, so 0.98 + 0.05 becomes 1.
    /// </summary>
    public void OnScalePreviewClick(bool bAdd)
    {
        if (bAdd)
        {
            this.scalePriviewSlider.value = this.scalePriviewSlider.value + 0.05f;
        }
        else
        {
            this.scalePriviewSlider.value = this.scalePriviewSlider.value - 0.05f;
        }
    }

    public void OnViewAngleClick(int value)
    {
        GameObject foundObj = FindUIObject.kTModelManage.GetModel();
        if (foundObj == null)
        {
            return;
        }
        RTShowThing.SetViewAngle(value);
    }
    //点击开始左右旋转按钮
    public void OnLeftRightRotatButtonClick(GameObject go, int param1, string param2)
    {
        GameObject foundObj = FindUIObject.kTModelManage.GetModel();
        if (foundObj == null)
        {
            return;
        }
        // A tag other than "Left" or "Right" starts no turn.
        if (param2 == "Left")
        {
            RTShowThing.TurnStart(true);
        }
        else if (param2 == "Right")
        {
            RTShowThing.TurnStart(false);
        } 
    }
    //点击结束左右旋转按钮
    public void OnLeftRightRotatButtonUp(GameObject go, int param1, string param2)
    {

        GameObject foundObj = FindUIObject.kTModelManage.GetModel();
        if (foundObj == null)
        {
            return;
        }
        RTShowThing.TurnStop();

    }
    #endregion
    #region 菜单部分
    /// <summary>
    /// 初始化下拉列表事件
    /// </summary>
    public void InitStyleDropDown()
    {
        // Mutes the handlers first, because assigning dropdown values below can raise
        // onValueChanged.
        isListen = false;
        oneMenuDropDown.ClearOptions();
        secondMenuDropDown.ClearOptions();
        // With no categories, both dropdowns stay empty and isListen remains false, so later
        // dropdown changes are ignored.
        if (ThingCategoryManager.GetCategoryList().Count > 0)
        {
            for (int n = 0; n < ThingCategoryManager.GetCategoryList().Count; n++)
            {
                ThingCategoryItem item = ThingCategoryManager.GetCategoryList()[n];
                Dropdown.OptionData option = new Dropdown.OptionData();
                option.text = item.Name;
                oneMenuDropDown.options.Add(option);
            }
            // The first level always resets to the first category, and the second-level list is
            // filled from that category's children.
            oneMenuDropDown.value = 0;
            oneMenuDropDown.captionText.text = oneMenuDropDown.options[oneMenuDropDown.value].text;
            for (int n = 0; n < ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs.Count; n++)
            {
                ThingCategoryItem twoItem = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs[n];
                Dropdown.OptionData twoItemOption = new Dropdown.OptionData();
                twoItemOption.text = twoItem.Name;
                secondMenuDropDown.options.Add(twoItemOption);
            }
            int twoIndex = 0;
            // Preselects the child matching EditThingCategoryId. For example, children with ids
            // [12, 15, 20] and an edit id of 15 give twoIndex 1. If the id is not among the first
            // category's children, twoIndex stays 0.
            ThingCategoryItem _itemcate = ThingCategoryManager.GetCategoryItem(WeddingManager.Instance.EditThingCategoryId);
            if (_itemcate != null)
            {
                for (int n = 0; n < ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs.Count; n++)
                {
                    ThingCategoryItem twoItem = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs[n];
                    if (_itemcate.Id == twoItem.Id)
                    {
                        twoIndex = n;
                    }
                }
            }
            secondMenuDropDown.value = twoIndex;
            // The caption is set only when the first category has at least one child.
            if (secondMenuDropDown.options.Count > 0)
            {
                secondMenuDropDown.captionText.text = secondMenuDropDown.options[secondMenuDropDown.value].text;
            }

            // Publishes the shown selection to the shared static ids. The second-level id stays
            // -1, as ShowSaveCombinePanel set it, when the first category has no children.
            LeftPanelFuctionManage.thingOneMenuId = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Id;
            if (secondMenuDropDown.options.Count > 0)
            {
                LeftPanelFuctionManage.thingSecondMenuId = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs[secondMenuDropDown.value].Id;
            }
            // Handlers are re-enabled only after the ids match what the dropdowns show.
            isListen = true;
        }
    }

    //点击一级菜单风格改变
    void OnOneMenuChangeClick(int value)
    {
        if (isListen == true)
        {
            secondMenuDropDown.ClearOptions();
            LeftPanelFuctionManage.thingOneMenuId = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Id;
            // -1 means no second-level selection. It stays -1 when the chosen category has no
            // children.
            LeftPanelFuctionManage.thingSecondMenuId = -1;
            if (ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs.Count > 0)
            {
                for (int n = 0; n < ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs.Count; n++)
                {
                    ThingCategoryItem twoItem = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs[n];
                    Dropdown.OptionData twoItemOption = new Dropdown.OptionData();
                    twoItemOption.text = twoItem.Name;
                    secondMenuDropDown.options.Add(twoItemOption);
                }
                // ClearOptions has reset the value index to 0; the caption and the second-level id
                // follow the first child.
                secondMenuDropDown.captionText.text = secondMenuDropDown.options[0].text;
                LeftPanelFuctionManage.thingSecondMenuId = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs[0].Id;
            }
        }
    }

    //点击二级菜单改变
    private void OnSecondMenuChangeClick(int value)
    {
        if (isListen == true)
        {
            // value indexes the children of the currently selected first-level category. The
            // second list is built from that same Childs list, so the indices line up.
            LeftPanelFuctionManage.thingSecondMenuId = ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs[value].Id;
        }
    }

    #endregion

    /// <summary>
    /// 初始化面板数据
    /// </summary>
    private void InitPanelData()
    {
        errorSecondMenuTipObj.SetActive(false);
        errorNameTipObj.SetActive(false);
        //保存状态
        nameInputField.text = string.Empty;
        //判断是否为保存另存
        if (_kTSaveType == KTSaveType.SaveAs)
        {
            TopTitleText.text = "另存KT模型";
        }
        else
        {
            if (DorbeLix.RegionManage.Instance.outRegion != null)
            {
                string texturePath = DorbeLix.RegionManage.Instance.outRegion.texturePath;
                string textureName = Path.GetFileNameWithoutExtension(texturePath);
                nameInputField.text = textureName;
            }
            TopTitleText.text = "保存KT模型";
        }
        //加载预览图
        GameObject foundObj = FindUIObject.kTModelManage.GetModel();
        if (foundObj != null)
        {
            // The preview also receives the printbox presence and position.
            RTShowThing.ToDisplay(FindUIObject.kTModelManage.GetModel(),
            WeddingManager.Instance.HasPrintbox(), WeddingManager.Instance.PrintboxPosition());
        }
        if (!string.IsNullOrEmpty(nameInputField.text))
        {
            saveButton.interactable = true;
        }
        else
        {
            saveButton.interactable = false;
        }
        // Starts the zoom at the midpoint. The assignment raises OnScalPreviewRenderTexture when
        // the value actually changes.
        scalePriviewSlider.value = 0.5f;
        InitStyleDropDown();
    }
    /// <summary>
    /// 点击右侧另存为按钮,并生成一个预览界面（UI面板显示的模型）
    /// </summary>
    public void ShowSaveCombinePanel(KTSaveType saveType)
    {
        // Without a model, only a bubble tip is shown and the panel stays closed.
        GameObject foundObj = FindUIObject.kTModelManage.GetModel();
        if (foundObj == null)
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("请先成KT板模型。");
            return;
        }
        // Clears all four shared ids. InitStyleDropDown later refills thingOneMenuId and
        // thingSecondMenuId; the other two remain -1.
        LeftPanelFuctionManage.oneDropMenuId = -1;
        LeftPanelFuctionManage.secondDropMenuId = -1;
        LeftPanelFuctionManage.thingOneMenuId = -1;
        LeftPanelFuctionManage.thingSecondMenuId = -1;
        // Mouse control stays off while the panel is open. OnHidePanelClick and RecoveryStateValue
        // turn it back on.
        FindUIObject.mouseControl.enabled = false;
        _kTSaveType = saveType;
        // The object is activated before StartCoroutine, since Unity cannot start a coroutine on
        // an inactive GameObject.
        this.gameObject.SetActive(true);
        StartCoroutine(ShowPanle());
    }
    IEnumerator ShowPanle()
    {
        // Yields on the category request only when no categories are loaded, so InitPanelData runs
        // after that yield.
        if (ThingCategoryManager.GetCategoryList().Count <= 0)
        {
            yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Thing, false);
        }
        InitPanelData();
        yield return null;
    }

    /// <summary>
    /// 点击保存按钮
    /// </summary>
    public void OnSaveCombineObjectClick()
    {
        // Validation runs in order: name first, then the second-level caption. A failure shows the
        // matching tip and leaves the panel open, while RTShowThing.ToHide at the end runs on
        // every path.
        if (!string.IsNullOrEmpty(nameInputField.text))
        {
            if (!string.IsNullOrEmpty(secondMenuDropDown.captionText.text))
            {
                //组合另存
                if (_kTSaveType == KTSaveType.Save || _kTSaveType == KTSaveType.SaveAs)
                {
                    GameObject foundObj = FindUIObject.kTModelManage.GetModel();
                    if (foundObj != null)
                    {
                        //贴图保存为PNG图片
                        string icomImagePath = String.Empty;
                        if (!string.IsNullOrEmpty(nameInputField.text))
                        {
                            // For example, the name "Board A" gives objName "Board A", the folder
                            // persistentDataPath/KTModel/Board A/, and the file "Board A.obj". The
                            // PNG path is used only to derive the name.
                            icomImagePath = Application.persistentDataPath + "/" + nameInputField.text + ".png";
                        }
                        //获取文件名，不带路径
                        string objName = Path.GetFileNameWithoutExtension(icomImagePath);
                        //创建文件夹       
                        string objFolder = Application.persistentDataPath + "/KTModel/" + objName + "/";
                        if (!Directory.Exists(objFolder))
                        {
                            Directory.CreateDirectory(objFolder);
                        }
                        //生成obj完成路径
                        objFolder = objFolder + objName + ".obj";
                        //新增设置路径的代码
                        string texturePath = String.Empty;
                        // outRegion is checked for null here, as in InitPanelData.
                        if (DorbeLix.RegionManage.Instance.outRegion != null && !string.IsNullOrEmpty(DorbeLix.RegionManage.Instance.outRegion.texturePath))
                        {
                            // When there is no region or texture, an empty texturePath is passed
                            // to the exporter.
                            texturePath = DorbeLix.RegionManage.Instance.outRegion.texturePath;
                        }
                        ModeExportOBJ.SaveModeToOBJ(foundObj, texturePath, objFolder);
                        FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("KT板模型保存成功。");
                    }
                    else
                    {
                        FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("请先成KT板模型。");
                    }


                    // Closes the panel both after a successful export and after the no-model tip.
                    OnHidePanelClick();
                }
            }
            else
            {
                this.errorSecondMenuTipObj.SetActive(true);
            }
        }
        else
        {
            errorNameTipObj.SetActive(true);
        }
        RTShowThing.ToHide();
    }
    /// <summary>
    /// 点击关闭面板
    /// </summary>
    public void OnHidePanelClick()
    {
        RTShowThing.ToHide();
        nameInputField.text = string.Empty;
        // isListen may be true here, so changing the value can run OnOneMenuChangeClick, which
        // refills the second list and updates the ids.
        oneMenuDropDown.value = 0;
        // The caption is set only when the options list holds at least one entry.
        if (oneMenuDropDown.options.Count > 0)
        {
            oneMenuDropDown.captionText.text = oneMenuDropDown.options[0].text;
        }
        FindUIObject.mouseControl.enabled = true;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 恢复界面的状态值
    /// </summary>
    public void RecoveryStateValue()
    {
        // Same reset as OnHidePanelClick, except that the preview is not hidden through
        // RTShowThing.ToHide.
        nameInputField.text = string.Empty;
        oneMenuDropDown.value = 0;
        if (oneMenuDropDown.options.Count > 0)
        {
            oneMenuDropDown.captionText.text = oneMenuDropDown.options[0].text;
        }
        FindUIObject.mouseControl.enabled = true;
        this.gameObject.SetActive(false);
    }
}
