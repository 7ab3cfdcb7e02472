/*
 * Fills a ceiling area with scaled copies of FillObj. CreateSkyTemplate removes the earlier
 * copies, widens the area by one wall thickness with half on each side, and places tiles through
 * AddTile in one of three patterns. FillObj is shown while it is cloned so the copies start
 * active, and is hidden again afterwards.
 */
using UnityEngine;

/// <summary>
/// 天花模板：FillObj(unitSize 见方的单元，原点在最小x、最大z角)从本物体原点向 +x、-z 铺满 Length x Width，
/// 四边各伸入墙体半个墙厚
/// </summary>
public class MultiSkyProperty : MonoBehaviour
{
    public enum CeilingSortTyle
    {
        SquareTiling, //方格铺贴
        TwoTiling,    //沿长边条形铺贴
        Only          //单块拉伸
    }

    public CeilingSortTyle SortTyle = CeilingSortTyle.SquareTiling;
    public float Length = 1f;
    public float Width = 1f;
    public GameObject FillObj;
    public float unitSize = 1f;

    /// <summary>
    /// 生成天花单元(名称以"(Clone)"结尾)，模板本身隐藏
    /// </summary>
    public void CreateSkyTemplate(float wallThick)
    {
        // Without a template or a positive unit size nothing is done; a unit size of zero or less
        // would keep the loops from advancing.
        if (FillObj == null || unitSize <= 0)
        {
            return;
        }
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Any child ending in "(Clone)" is removed, not only FillObj copies.
            if (child.name.EndsWith("(Clone)"))
            {
                child.transform.SetParent(null);
                Destroy(child);
            }
        }

        // E.g. Length 4, Width 3 and wallThick 0.2 cover 4.2 x 3.2, starting at x -0.1 and z 0.1.
        float length = Length + wallThick;
        float width = Width + wallThick;
        float x0 = -wallThick * 0.5f;
        float z0 = wallThick * 0.5f;
        // Instantiate copies the active state, so the template must be active while cloning.
        FillObj.SetActive(true);
        switch (SortTyle)
        {
            case CeilingSortTyle.SquareTiling:
                // The 0.001 margin stops a sliver tile from float error; the last tile is cut to
                // what is left, e.g. 4.2 with unit 1 gives four full tiles and one 0.2 tile.
                for (float x = 0; x < length - 0.001f; x += unitSize)
                {
                    for (float z = 0; z < width - 0.001f; z += unitSize)
                    {
                        AddTile(x0 + x, z0 - z, Mathf.Min(unitSize, length - x), Mathf.Min(unitSize, width - z));
                    }
                }
                break;
            case CeilingSortTyle.TwoTiling:
                // Strips run the full length along x and are unitSize deep along -z.
                for (float z = 0; z < width - 0.001f; z += unitSize)
                {
                    AddTile(x0, z0 - z, length, Mathf.Min(unitSize, width - z));
                }
                break;
            case CeilingSortTyle.Only:
                AddTile(x0, z0, length, width);
                break;
        }
        FillObj.SetActive(false);
    }

    private void AddTile(float x, float z, float length, float width)
    {
        GameObject tile = Instantiate(FillObj, transform);
        Vector3 scale = FillObj.transform.localScale;
        // Tiles keep the template's height and rotation.
        tile.transform.localPosition = new Vector3(x, FillObj.transform.localPosition.y, z);
        tile.transform.localRotation = FillObj.transform.localRotation;
        // Scale is relative to the template, so a tile unitSize long keeps its scale; e.g.
        // template scale.x 1, unit 1 and length 0.2 give 0.2.
        tile.transform.localScale = new Vector3(scale.x * length / unitSize, scale.y, scale.z * width / unitSize);
    }
}
