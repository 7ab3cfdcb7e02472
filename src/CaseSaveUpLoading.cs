/*
 * Runs the save-design dialog: it fills the name, description and category dropdown, checks them,
 * and passes them on to the updating tip panel. ShowSaveCasePanel records the update type,
 * activates the panel, and waits for the case categories before InitPanelData fills the fields.
 * Mouse control is off while the dialog is open and OnHidePanelClick restores it.
 * RTShowThing.ToDisplayCase runs on open and ToHide runs on save and on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaseSaveUpLoading : MonoBehaviour
{
    public Text topTitleText;
    public Button saveButton;
    public Button canleButton;
    public InputField nameInputField;
    public GameObject errorNameTipObj;
    public Dropdown styleDropDown;
    public GameObject errorStyleObj;
    public InputField describeField;
    /// <summary>
    /// SaveCase overwrites the edited design and prefills its name; any other type saves a copy.
    /// </summary>
    UpdataDataType updataType;

    /// <summary>
    /// Caption passed to the updating tip panel when saving.
    /// </summary>
    string updataTipStr = "正在保存婚礼方案...";
    void Awake()
    {
        saveButton.onClick.AddListener(OnSaveCaseClick);
        canleButton.onClick.AddListener(OnHidePanelClick);
        //添加名称输入监听事件
        nameInputField.onValueChanged.AddListener(OnNameInputChange);
    }

    void Start()
    {

    }

    void Update()
    {

    }
    //名称字符输入改变
    public void OnNameInputChange(string name)
    {
        // Save stays enabled only while the name is not empty.
        if (!string.IsNullOrEmpty(name))
        {
            saveButton.interactable = true;
        }
        else
        {
            saveButton.interactable = false;
        }
    }
    void OnDestroy()
    {
        saveButton.onClick.RemoveListener(OnSaveCaseClick);
        canleButton.onClick.RemoveListener(OnHidePanelClick);
        //删除事件监听
        nameInputField.onValueChanged.RemoveListener(OnNameInputChange);
    }
    //窗口数据初始化
    private void InitPanelData()
    {
        errorNameTipObj.SetActive(false);
        errorStyleObj.SetActive(false);
        nameInputField.text = string.Empty;
        describeField.text = string.Empty;
        // Without a WeddingManager instance the fields stay empty and the title keeps its earlier
        // text.
        if (WeddingManager.Instance != null)
        {
            if (updataType == UpdataDataType.SaveCase)
            {
                // 修改方案
                nameInputField.text = WeddingManager.Instance.EditCaseName;
                topTitleText.text = "保存设计";
            }
            else
            {
                topTitleText.text = "另存设计";
            }
            describeField.text = WeddingManager.Instance.EditCaseDescription;
        }
        RTShowThing.ToDisplayCase();
        if (!string.IsNullOrEmpty(nameInputField.text))
        {
            saveButton.interactable = true;
        }
        else
        {
            saveButton.interactable = false;
        }
        // 初始化下拉菜单
        InitDropDown();
    }
    // 下拉菜单初始化
    private void InitDropDown()
    {
        // Options come from the cached category list in the same order, so a dropdown index is
        // also an index into that list; OnSaveCaseClick relies on this.
        styleDropDown.options.Clear();
        List<ThingCategoryItem> itemList = ThingCategoryManager.GetCaseCategoryList();
        if (itemList.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            Dropdown.OptionData data = new Dropdown.OptionData(itemList[i].Name);
            styleDropDown.options.Add(data);
        }

        // A nonzero category id selects the matching option; id 0 falls back to the first option.
        if (WeddingManager.Instance.EditCaseItem.category_id != 0)
        {
            ThingCategoryItem item = ThingCategoryManager.GetCaseCategoryItem(WeddingManager.Instance.EditCaseItem.category_id);
            for (int i = 0; i < itemList.Count; i++)
            {
                if (item.Id == itemList[i].Id)
                {
                    styleDropDown.value = i;
                }
            }
        }
        else
        {
            styleDropDown.value = 0;
        }

        // The options were changed through the list directly, so the caption is set by hand from
        // the selected option.
        styleDropDown.captionText.text = styleDropDown.options[styleDropDown.value].text;
    }
    public void ShowSaveCasePanel(UpdataDataType type)
    {
        FindUIObject.mouseControl.enabled = false;
        updataType = type;
        // The panel is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive object.
        gameObject.SetActive(true);

        StartCoroutine(ShowPanle(type));
    }
    IEnumerator ShowPanle(UpdataDataType type)
    {
        // Categories are requested once if none are cached, so the dropdown has options to fill.
        if (ThingCategoryManager.GetCaseCategoryList().Count <= 0)
        {
            yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Case, false);
        }
        InitPanelData();

        yield return null;
    }
    //保存按钮事件
    public void OnSaveCaseClick()
    {
        // With no options or no categories nothing can be saved, so the click does nothing.
        if (styleDropDown.options.Count <= 0 || ThingCategoryManager.GetCaseCategoryList().Count <= 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(nameInputField.text))
        {
            // The index check keeps the lookup within the category list.
            if (styleDropDown.value >= 0 && styleDropDown.value < ThingCategoryManager.GetCaseCategoryList().Count)
            {
                describeField.text = describeField.text.TrimStart();
                describeField.text = describeField.text.TrimEnd();

                // The selected category's Id and updataType go to the updating tip panel together
                // with the name and the trimmed description.
                FindUIObject.updatingTipPanel.ShowUpdatingCasePanel(updataTipStr, nameInputField.text, describeField.text, ThingCategoryManager.GetCaseCategoryList()[styleDropDown.value].Id, updataType);
                FindUIObject.bottomPanelInputSlider.HideInputObjectInfoPanel();
                OnHidePanelClick();
            }
            else
            {
                errorStyleObj.SetActive(true);
            }
        }
        else
        {
            errorNameTipObj.SetActive(true);
        }

        // ToHide runs on every path past the first check, including the paths that show an error
        // tip.
        RTShowThing.ToHide();
    }
    /// <summary>
    /// Clears the fields, resets the dropdown to its first option, restores mouse control and hides
    /// the dialog.
    /// </summary>
    public void OnHidePanelClick()
    {
        RTShowThing.ToHide();
        nameInputField.text = string.Empty;
        describeField.text = string.Empty;
        styleDropDown.value = 0;
        if (styleDropDown.options.Count > 0)
        {
            styleDropDown.captionText.text = styleDropDown.options[0].text;
        }
        FindUIObject.mouseControl.enabled = true;
        gameObject.SetActive(false);
    }
}
