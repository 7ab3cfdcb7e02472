using UnityEngine;

/// <summary>
/// 显示纹理贴图
/// </summary>
public class TexturePanleManage : MonoBehaviour
{
    private ShowTextureManage showTextureManage;
    private TextureOneClassify oneClassify;

    #region 初始化
    /// <summary>
    /// 初始化
    /// </summary>
    public void InitData()
    {
        Transform tran = transform.Find("RightArea");     //获取显示布局
        showTextureManage = tran.GetComponent<ShowTextureManage>();

        tran = transform.Find("LeftClassify/OneClassify");
        oneClassify = tran.GetComponent<TextureOneClassify>();
        oneClassify.InitData();
    }
    #endregion

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 获取分类id
    /// </summary>
    /// <returns></returns>
    public int GetClassifyId()
    {
        // Returns 0 when no category has been selected.
        int id = TextureOneItem.currSelectItem == null ? 0 : TextureOneItem.currSelectItem.thingCategoryItem.Id;
        return id;
    }

    /// <summary>
    /// 获取页数
    /// </summary>
    /// <returns></returns>
    public int GetPageNum()
    {
        return showTextureManage.GetPageNum();
    }

    /// <summary>
    /// 加载分类数据
    /// </summary>
    public void LoadTextureClassify()
    {
        // Coroutines run on this panel, so they stop if it is disabled or destroyed.
        StartCoroutine(oneClassify.LoadMenuCategoryData(this));
    }

    /// <summary>
    /// 加载布局数据
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pagNum"></param>
    public void LoadTextureData(int id, int pagNum)
    {
        StartCoroutine(showTextureManage.OnLoadTextureData(id, pagNum));
    }
}
