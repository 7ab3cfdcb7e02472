/*
 * Modal panel that saves the current edit, a copy of it, or one selected group under a chosen
 * two-level category. ShowSaveCombinePanel checks the group case, disables mouse control and opens
 * the panel. A coroutine loads the category list if it is empty, and InitPanelData then fills the
 * title, name, preview and both dropdowns. Saving validates the name and the second-level choice,
 * runs the matching save coroutine and reports the AsyncThingUpload result. It then closes through
 * OnHidePanelClick, which restores mouse control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
  * 最顶层组件，素材（单个物体或组合）保存面板；
  */
public class UpLoadCombinObjectPanel : MonoBehaviour
{
    public Text topTitleText;
    public Button saveButton;   //保存按钮
    public Button canleButton; //取消按钮
    public InputField nameInputField; //输入名称
    public Dropdown oneMenuDropDown;     //一级菜单
    public Dropdown secondMenuDropDown;     //二级菜单
    public GameObject errorNameTipObj;     //名称为空提示
    public GameObject errorSecondMenuTipObj;     //二级菜单为空提示

    private UpdataDataType updataType;
    private ThingObject groupThing;   //保存组合时选中的组合
    private bool isListen = false;

    void Awake()
    {
        saveButton.onClick.AddListener(OnSaveCombineObjectClick);
        canleButton.onClick.AddListener(OnHidePanelClick);
        oneMenuDropDown.onValueChanged.AddListener(OnOneMenuChangeClick);
        nameInputField.onValueChanged.AddListener(OnNameInputChange);
    }

    void OnDestroy()
    {
        saveButton.onClick.RemoveListener(OnSaveCombineObjectClick);
        canleButton.onClick.RemoveListener(OnHidePanelClick);
        oneMenuDropDown.onValueChanged.RemoveListener(OnOneMenuChangeClick);
        nameInputField.onValueChanged.RemoveListener(OnNameInputChange);
    }

    public void OnNameInputChange(string name)
    {
        // Only emptiness is checked; a name of spaces enables the button and is trimmed when
        // saving.
        saveButton.interactable = !string.IsNullOrEmpty(name);
    }

    /// <summary>
    /// 保存素材：SaveThing覆盖保存当前编辑的素材，SaveAsThing另存，SaveThingGroup把方案中选中的组合存为素材
    /// </summary>
    public void ShowSaveCombinePanel(UpdataDataType type)
    {
        groupThing = null;
        if (type == UpdataDataType.SaveThingGroup)
        {
            List<Transform> selectList = SelectThing.GetCurrSelectList();
            // Exactly one selected object must be a group; zero or several selections show a tip
            // and leave the panel closed.
            if (selectList.Count == 1)
            {
                groupThing = selectList[0].GetComponent<ThingObject>();
            }
            if (groupThing == null || groupThing.ObjectType != ThingObjectType.Group)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("请先选择一个组合。");
                return;
            }
        }
        // Turned back on only by OnHidePanelClick.
        FindUIObject.mouseControl.enabled = false;
        updataType = type;
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        StartCoroutine(ShowPanle());
    }

    IEnumerator ShowPanle()
    {
        // Categories are requested only when none are cached, and the request is waited for before
        // the panel is filled.
        if (ThingCategoryManager.GetCategoryList().Count <= 0)
        {
            yield return ThingCategoryManager.RequestCategory(ThingCategoryType.Thing, false);
        }
        InitPanelData();
    }

    private void InitPanelData()
    {
        errorNameTipObj.SetActive(false);
        errorSecondMenuTipObj.SetActive(false);
        // SaveAsThing keeps this empty name, so its save button starts disabled.
        nameInputField.text = string.Empty;
        // 0 means there is no category to preselect, so the first entries are chosen.
        int cateId = 0;
        if (updataType == UpdataDataType.SaveThing)
        {
            topTitleText.text = "保存素材";
            nameInputField.text = WeddingManager.Instance.EditThingName;
            cateId = WeddingManager.Instance.EditThingCategoryId;
        }
        else if (updataType == UpdataDataType.SaveAsThing)
        {
            topTitleText.text = "另存素材";
        }
        else
        {
            topTitleText.text = "保存组合";
            // Only SaveThingGroup reaches this branch, and that path has already ensured that
            // groupThing is set.
            nameInputField.text = groupThing.name;
        }
        //预览
        if (groupThing != null)
        {
            RTShowThing.ToDisplay(groupThing.gameObject, WeddingManager.Instance.HasPrintbox(), WeddingManager.Instance.PrintboxPosition());
        }
        else
        {
            List<GameObject> objs = new List<GameObject>();
            List<ThingObject> things = WeddingManager.Instance.WorkingArea.ThingList;
            for (int i = 0; i < things.Count; i++)
            {
                objs.Add(things[i].gameObject);
            }
            RTShowThing.ToDisplay(objs, WeddingManager.Instance.HasPrintbox(), WeddingManager.Instance.PrintboxPosition());
        }
        // Sets the save button state from the prefilled name.
        OnNameInputChange(nameInputField.text);
        InitStyleDropDown(cateId);
    }

    /// <summary>
    /// 一级菜单选中编辑素材所在的分类，二级菜单选中该分类
    /// </summary>
    void InitStyleDropDown(int cateId)
    {
        // Listening is off so the value assignments below do not refill the second menu through
        // OnOneMenuChangeClick.
        isListen = false;
        oneMenuDropDown.ClearOptions();
        secondMenuDropDown.ClearOptions();
        List<ThingCategoryItem> list = ThingCategoryManager.GetCategoryList();
        // With no categories, both menus stay empty, isListen stays false and saving shows the
        // category tip.
        if (list.Count <= 0)
        {
            return;
        }
        int oneIndex = 0;
        int twoIndex = 0;
        for (int n = 0; n < list.Count; n++)
        {
            oneMenuDropDown.options.Add(new Dropdown.OptionData(list[n].Name));
            for (int m = 0; m < list[n].Childs.Count; m++)
            {
                // Example: cateId 12 found as child 2 of category 1 selects those indexes; if
                // several match, the last wins, and with cateId 0 both stay 0.
                if (cateId != 0 && list[n].Childs[m].Id == cateId)
                {
                    oneIndex = n;
                    twoIndex = m;
                }
            }
        }
        oneMenuDropDown.value = oneIndex;
        oneMenuDropDown.captionText.text = oneMenuDropDown.options[oneIndex].text;
        FillSecondMenu(oneIndex);
        if (secondMenuDropDown.options.Count > 0)
        {
            secondMenuDropDown.value = twoIndex;
            secondMenuDropDown.captionText.text = secondMenuDropDown.options[twoIndex].text;
        }
        isListen = true;
    }

    void FillSecondMenu(int oneIndex)
    {
        secondMenuDropDown.ClearOptions();
        // oneIndex must be a valid category index; the dropdown value is used directly.
        List<ThingCategoryItem> childs = ThingCategoryManager.GetCategoryList()[oneIndex].Childs;
        for (int n = 0; n < childs.Count; n++)
        {
            secondMenuDropDown.options.Add(new Dropdown.OptionData(childs[n].Name));
        }
        secondMenuDropDown.value = 0;
        // An empty category leaves a blank caption and no options.
        secondMenuDropDown.captionText.text = childs.Count > 0 ? childs[0].Name : string.Empty;
    }

    void OnOneMenuChangeClick(int value)
    {
        if (isListen)
        {
            FillSecondMenu(value);
        }
    }

    public void OnSaveCombineObjectClick()
    {
        if (string.IsNullOrEmpty(nameInputField.text))
        {
            errorNameTipObj.SetActive(true);
            return;
        }
        List<ThingCategoryItem> childs = ThingCategoryManager.GetCategoryList().Count > 0 ?
            ThingCategoryManager.GetCategoryList()[oneMenuDropDown.value].Childs : new List<ThingCategoryItem>();
        // Rejects an empty or out-of-range second menu, which happens when the chosen category has
        // no children.
        if (secondMenuDropDown.value < 0 || secondMenuDropDown.value >= childs.Count)
        {
            errorSecondMenuTipObj.SetActive(true);
            return;
        }
        // Disabled during the save so a second click cannot start another upload.
        saveButton.interactable = false;
        StartCoroutine(SaveThing(nameInputField.text.Trim(), childs[secondMenuDropDown.value].Id));
    }

    IEnumerator SaveThing(string name, int cateId)
    {
        if (updataType == UpdataDataType.SaveThing)
        {
            yield return WeddingManager.Instance.SaveThing(name, cateId);
        }
        else if (updataType == UpdataDataType.SaveAsThing)
        {
            yield return WeddingManager.Instance.SaveAsThing(name, cateId);
        }
        else
        {
            yield return ThingManager.SaveThingGroup(groupThing, name, cateId);
        }
        // Success is read from AsyncThingUpload after any of the three save paths.
        if (AsyncThingUpload.Instance.IsDone() && !AsyncThingUpload.Instance.IsFailed())
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("素材保存成功");
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("素材保存失败：" + AsyncThingUpload.Instance.GetErrorInfo());
        }
        // The panel closes whether the save succeeded or failed.
        OnHidePanelClick();
    }

    public void OnHidePanelClick()
    {
        // Also used by the cancel button, so the preview and mouse control are restored on every
        // close.
        RTShowThing.ToHide();
        nameInputField.text = string.Empty;
        groupThing = null;
        FindUIObject.mouseControl.enabled = true;
        gameObject.SetActive(false);
    }
}
