/*
 * Help panel that hides itself in Awake after wiring the close button. ShowQuickOperatorPanel
 * activates it in front of its siblings, and HidePanel or the close button deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 快速帮助面板（体验版）
/// </summary>
public class QuickOperatorManage : MonoBehaviour
{
    public Button closeButton;

    void Awake()
    {
        closeButton.onClick.AddListener(HidePanel);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        closeButton.onClick.RemoveListener(HidePanel);
    }

    public void ShowQuickOperatorPanel()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
