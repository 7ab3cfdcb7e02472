/*
 * One category toggle in the case menu. Selecting it clears the search, loads page 1 of that
 * category and stores the category id in CaseFuctionManage for later searches.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaseMenuItem : MonoBehaviour
{
    public ThingCategoryItem caseCategoryItem;
    private Toggle caseMenuToggle;
    private Text menuText;

    /// <summary>
    /// Stays false while InitData rebinds the toggle, so changes during setup are not handled. It
    /// is set to true before the id-0 entry turns itself on, so that selection does start a load.
    /// </summary>
    private bool isListen = false;
    public void InitData(ThingCategoryItem caseItem, ToggleGroup toggleGroup)
    {
        isListen = false;
        caseCategoryItem = caseItem;
        caseMenuToggle = transform.GetComponent<Toggle>();
        caseMenuToggle.group = toggleGroup;
        caseMenuToggle.onValueChanged.RemoveAllListeners();
        caseMenuToggle.onValueChanged.AddListener(OnChangeToggleClick);
        menuText = transform.Find("Text").GetComponent<Text>();
        menuText.text = caseCategoryItem.Name;
        isListen = true;

        if (caseCategoryItem.Id == 0)
        {
            caseMenuToggle.isOn = true;
        }
    }
    public void OnChangeToggleClick(bool value)
    {
        if (isListen)
        {
            // Only turning on loads; a toggle that goes off in the ToggleGroup does nothing.
            if (value)
            {
                CaseFuctionManage.searchStr = string.Empty;
                StartCoroutine(CaseFuctionManage.caseItemManage.LoadCaseListData(caseCategoryItem.Id, 1, string.Empty));
                CaseFuctionManage.scrollBar.value = 1;
                CaseFuctionManage.caseClassfiyId = caseCategoryItem.Id;
            }
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
    void OnDestroy()
    {
        if (caseMenuToggle != null)
        {
            caseMenuToggle.onValueChanged.RemoveListener(OnChangeToggleClick);
        }
    }
}
