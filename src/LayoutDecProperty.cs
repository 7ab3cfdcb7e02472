/*
 * Stacks copies of a unit model vertically to fill Height: whole units at unitHeight steps, then
 * one copy scaled down for the leftover.
 */
using UnityEngine;

/// <summary>
/// 铺贴模板(墙、墙柱、柱、墙填充)：高 unitHeight 的单元模型按 Height 竖向叠放，1m = nx + m(m < x)，余量 m 由最后一块缩放补齐
/// </summary>
public class LayoutDecProperty : MonoBehaviour
{
    public float Width = 1f;        //单元宽度
    public float unitHeight = 1f;   //单元高度
    public GameObject unitObj;      //单元模型(子物体)，为空时取第一个子物体

    private float m_height = 1f;

    public float Height
    {
        get { return m_height; }
        set { m_height = value; }
    }

    /// <summary>
    /// 按高度重新叠放单元(先删除上次生成的单元)
    /// </summary>
    public void ComputePut()
    {
        if (unitObj == null && transform.childCount > 0)
        {
            unitObj = transform.GetChild(0).gameObject;
        }
        if (unitObj == null || unitHeight <= 0)
        {
            return;
        }
        // Clones from a previous run are found by the "(Clone)" name suffix and detached before
        // Destroy, so later child counts and indices leave them out.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child != unitObj && child.name.StartsWith(unitObj.name + "(Clone)"))
            {
                child.transform.SetParent(null);
                Destroy(child);
            }
        }

        // The 0.0001 bias stops float error from dropping a whole unit. For example, Height 2.5
        // with unitHeight 1 gives num 2 and remain 0.5, so two full units are placed plus one
        // scaled to 0.5.
        int num = (int)(m_height / unitHeight + 0.0001f);
        float remain = m_height - num * unitHeight;
        Vector3 scale = unitObj.transform.localScale;
        scale.y = Mathf.Abs(scale.y);
        Vector3 pos = unitObj.transform.localPosition;
        for (int i = 0; i <= num; i++)
        {
            float h = i < num ? unitHeight : remain;
            // A near-zero leftover is skipped, so an exact multiple adds no thin extra piece.
            if (h < 0.001f)
            {
                break;
            }
            GameObject item = i == 0 ? unitObj : Instantiate(unitObj, transform);
            item.transform.localPosition = new Vector3(pos.x, i * unitHeight, pos.z);
            item.transform.localRotation = unitObj.transform.localRotation;
            item.transform.localScale = new Vector3(scale.x, scale.y * h / unitHeight, scale.z);
        }
    }
}
