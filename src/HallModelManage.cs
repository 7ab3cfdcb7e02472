/*
 * Keeps a list of ModelDataManage items with no duplicates. When isHideWithCamera is set, it
 * spreads their camera-facing checks across frames: each Update processes only the items whose
 * index modulo 8 equals a rotating counter, so every item is refreshed once every eight frames.
 * GetModeList returns the live list itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class HallModelManage : MonoBehaviour
{
    List<ModelDataManage> m_modelDataList = new List<ModelDataManage>();

    public bool isHideWithCamera = false;

    int m_optimizedIdx = 0;

    void Update()
    {
        if (isHideWithCamera)
        {
            Vector3 cameraPos = Camera.main.transform.position;
            for (int i = 0; i < m_modelDataList.Count; i++)
            {
                // Example: on the frame where m_optimizedIdx is 3, items 3, 11, 19 and so on are
                // updated. Then the counter moves to 4, wrapping from 7 back to 0.
                if ((i & 0x7) == m_optimizedIdx)
                {
                    m_modelDataList[i].UpdateWithCamera(cameraPos);
                }
            }
            m_optimizedIdx++;
            if (m_optimizedIdx > 0x7)
            {
                m_optimizedIdx = 0;
            }
        }
    }

    public void ClearAll()
    {
        m_modelDataList.Clear();
    }

    public void AddModelItem(ModelDataManage item)
    {
        if (!m_modelDataList.Contains(item))
        {
            m_modelDataList.Add(item);
        }
    }

    public void RemoveItem(ModelDataManage item)
    {
        m_modelDataList.Remove(item);
    }

    public List<ModelDataManage> GetModeList()
    {
        return m_modelDataList;
    }

    /// <summary>
    /// Reactivates every non-null item, including items that UpdateWithCamera had hidden.
    /// </summary>
    public void ActiveObject()
    {
        for (int i = 0; i < m_modelDataList.Count; i++)
        {
            if (m_modelDataList[i] != null)
            {
                m_modelDataList[i].gameObject.SetActive(true);
            }
        }
    }
}
