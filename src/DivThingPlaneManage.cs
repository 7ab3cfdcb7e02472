/*
 * Ties the left category list to the right display area. InitData finds both children and prepares
 * the list. LoadClassify runs the list's loading coroutine on this component, and the list calls
 * back into LoadData for its first entry, which starts the right area's load for a category id and
 * page. GetClassifyId reads the selection that DivOneThingItem keeps in a static field.
 */
using UnityEngine;
using UnityEngine.UI;

public class DivThingPlaneManage : MonoBehaviour
{
    #region 成员变量
    private DivShowThingManage showThingManage;
    private DivThingOneClassify oneClassify;
    #endregion
    public void InitData()
    {
        showThingManage = transform.Find("RightArea").GetComponent<DivShowThingManage>();
        oneClassify = transform.Find("LeftClassify/OneClassify").GetComponent<DivThingOneClassify>();
        oneClassify.InitData();
    }

    void Start()
    {
    }

    void Update()
    {

    }
    /// <summary>
    /// Returns 0 when nothing is selected.
    /// </summary>
    public int GetClassifyId()//获取分类ID
    {
        int id = 0;
        id = DivOneThingItem.currSelectItem == null ? 0 : DivOneThingItem.currSelectItem.thingCategoryItem.Id;
        return id;
    }
    public int GetPageNum()
    {
        return showThingManage.GetPageNum();
    }
    public void LoadClassify()
    {
        // The coroutine is hosted here, so it stops if this component's GameObject is deactivated.
        StartCoroutine(oneClassify.LoadMenuCategoryData(this));
    }
    public void LoadData(int id, int pageNum)//加载表面数据
    {
        StartCoroutine(showThingManage.OnLoadData(id, pageNum));
    }
}
