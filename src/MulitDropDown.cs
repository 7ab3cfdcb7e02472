/*
 * InitShowData must run first: it copies the options, trims the given mask to the bits those
 * options can hold, rebuilds one toggle per option from the template and syncs them. After that,
 * each user click arrives in OnItemChange, which updates m_Mask, then redraws every toggle and the
 * caption with isListen off so the isOn changes made in code do not come back as clicks, and
 * finally reports the new mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 多选下拉框: entry 0 clears every bit, entry 1 sets every bit, entry n (n >= 2) switches bit
/// n - 2 of the mask. Each change is handed to currentCullMask.
/// </summary>
public class MulitDropDown : MonoBehaviour
{
    public Action<int> currentCullMask;

    private List<string> m_Options = new List<string>();
    private int m_Mask = 0;

    /// <summary>
    /// Caption "Label" and one toggle per entry cloned from "Template/Item"; both are optional.
    /// </summary>
    private Text m_Caption;
    private Toggle m_ItemTemplate;
    private List<Toggle> m_Items = new List<Toggle>();
    private bool isListen = false;

    public int mask { get { return m_Mask; } }

    /// <summary>
    /// Each option after the first two owns one bit, e.g. 5 options give 0b111 = 7, and two or
    /// fewer give 0.
    /// </summary>
    private int AllMask
    {
        get { return m_Options.Count > 2 ? (1 << (m_Options.Count - 2)) - 1 : 0; }
    }

    public void InitShowData(Action<int> onChange, List<string> options, int mask)
    {
        // Listening stays off while toggles are rebuilt and set.
        isListen = false;
        currentCullMask = onChange;
        m_Options = new List<string>(options);
        // Bits beyond the options are dropped, e.g. 0b11111 with 5 options becomes 7.
        m_Mask = mask & AllMask;

        Transform caption = transform.Find("Label");
        m_Caption = caption != null ? caption.GetComponent<Text>() : null;
        Transform template = transform.Find("Template/Item");
        m_ItemTemplate = template != null ? template.GetComponent<Toggle>() : null;

        // Earlier clones are destroyed so a repeated init does not stack items.
        foreach (Toggle item in m_Items)
        {
            Destroy(item.gameObject);
        }
        m_Items.Clear();
        if (m_ItemTemplate != null)
        {
            // The template stays hidden; only its clones are shown.
            m_ItemTemplate.gameObject.SetActive(false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                // A per-loop copy so each listener keeps its own index.
                int index = i;
                Toggle item = Instantiate(m_ItemTemplate.gameObject, m_ItemTemplate.transform.parent).GetComponent<Toggle>();
                item.gameObject.SetActive(true);
                item.name = "Item" + i;
                Text text = item.GetComponentInChildren<Text>();
                if (text != null)
                {
                    text.text = m_Options[i];
                }
                item.onValueChanged.AddListener((value) => { OnItemChange(index, value); });
                m_Items.Add(item);
            }
        }
        RefreshShow();
        isListen = true;
    }

    public void OnItemChange(int index, bool isOn)
    {
        // Ignores changes that arrive during init or refresh, and indexes outside the options.
        if (!isListen || index < 0 || index >= m_Options.Count)
        {
            return;
        }
        // Entries 0 and 1 ignore isOn, so unticking "all" still sets every bit and the refresh
        // ticks it again.
        if (index == 0)
        {
            m_Mask = 0;
        }
        else if (index == 1)
        {
            m_Mask = AllMask;
        }
        else if (isOn)
        {
            // E.g. index 3 sets bit 1 (value 2).
            m_Mask |= 1 << (index - 2);
        }
        else
        {
            m_Mask &= ~(1 << (index - 2));
        }
        // Setting isOn in RefreshShow fires onValueChanged; without this guard it would come back
        // into OnItemChange.
        isListen = false;
        RefreshShow();
        isListen = true;
        // The callback runs only after the toggles and caption match the new mask.
        if (currentCullMask != null)
        {
            currentCullMask(m_Mask);
        }
    }

    private void RefreshShow()
    {
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (i == 0)
            {
                // When there are two or fewer options, AllMask is 0, so mask 0 ticks both the
                // "none" and "all" items.
                m_Items[i].isOn = m_Mask == 0;
            }
            else if (i == 1)
            {
                m_Items[i].isOn = m_Mask == AllMask;
            }
            else
            {
                m_Items[i].isOn = (m_Mask & (1 << (i - 2))) != 0;
            }
        }
        if (m_Caption != null)
        {
            m_Caption.text = GetShowText();
        }
    }

    /// <summary>
    /// Caption: the none or all entry, the one chosen entry's name, or the chosen names joined.
    /// </summary>
    private string GetShowText()
    {
        // Fewer than two options give an empty caption.
        if (m_Options.Count < 2)
        {
            return string.Empty;
        }
        // Checked before AllMask, so with no bit options the caption shows option 0.
        if (m_Mask == 0)
        {
            return m_Options[0];
        }
        if (m_Mask == AllMask)
        {
            return m_Options[1];
        }
        List<string> names = new List<string>();
        for (int i = 2; i < m_Options.Count; i++)
        {
            if ((m_Mask & (1 << (i - 2))) != 0)
            {
                names.Add(m_Options[i]);
            }
        }
        // E.g. options none, all, A, B, C with mask 5 give "A,C".
        return string.Join(",", names.ToArray());
    }
}
