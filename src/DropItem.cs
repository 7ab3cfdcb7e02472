/*
 * Wraps one drop-down row. On first use it caches its child "Text", its button and its rect. It
 * then sizes the row to at least the list width, and it toggles clickability by switching the text
 * between grey and its original colour.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 下拉菜单中的一项（UIPrefabs/DropListItem）：显示名称、给出文字所需宽度，按当前模式禁用或开启点击
/// </summary>
public class DropItem : MonoBehaviour
{
    Text nameText;
    Button button;
    RectTransform rectTransform;
    Color normalColor;
    Color disableColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    void InitData()
    {
        // Lazy init is guarded by nameText, so every public method can call it first. normalColor
        // is captured only once, before any greying can change it.
        if (nameText != null)
            return;
        nameText = transform.Find("Text").GetComponent<Text>();
        button = transform.GetComponent<Button>();
        rectTransform = transform.GetComponent<RectTransform>();
        normalColor = nameText.color;
    }

    /// <summary>
    /// 设置显示名称，宽度不小于所在下拉列表的宽度
    /// </summary>
    public void SetShowName(string name, RectTransform listRect)
    {
        InitData();
        nameText.text = name;
        // The row is never narrower than its list, and longer text widens the row past it.
        float width = Mathf.Max(listRect.rect.width, GetShowText());
        rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
    }

    //文字所需宽度
    public float GetShowText()
    {
        InitData();
        return nameText.preferredWidth + DropItemList.fontExtraWidth;
    }

    //禁用点击，文字变灰
    public void DisableButtonEvent()
    {
        InitData();
        button.interactable = false;
        nameText.color = disableColor;
    }

    //开启点击
    public void OpenButtonEvent()
    {
        InitData();
        button.interactable = true;
        nameText.color = normalColor;
    }
}
