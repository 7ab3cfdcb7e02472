/*
 * Paged help panel: each child of pagesRoot is one page, and only the current one is active. The
 * previous and next buttons are disabled at the ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手帮助面板（体验版）：Pages下每个子节点为一页，上一页、下一页翻看
/// </summary>
public class HelpPanelManange : MonoBehaviour
{
    public Transform pagesRoot;
    public Button preButton;
    public Button nextButton;
    public Button closeButton;

    int currPage = 0;

    public void InitData()
    {
        // Removing before adding keeps repeated InitData calls from stacking duplicate listeners.
        preButton.onClick.RemoveListener(OnPreClick);
        nextButton.onClick.RemoveListener(OnNextClick);
        closeButton.onClick.RemoveListener(HidePanel);
        preButton.onClick.AddListener(OnPreClick);
        nextButton.onClick.AddListener(OnNextClick);
        closeButton.onClick.AddListener(HidePanel);
        gameObject.SetActive(false);
    }

    public void ShowPanel()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        ShowPage(0);
    }

    void ShowPage(int page)
    {
        // Out-of-range requests are clamped. With 3 pages, page 3 becomes 2 and -1 becomes 0. With
        // no pages, currPage stays 0 and both buttons are disabled.
        currPage = Mathf.Clamp(page, 0, Mathf.Max(0, pagesRoot.childCount - 1));
        for (int i = 0; i < pagesRoot.childCount; i++)
        {
            pagesRoot.GetChild(i).gameObject.SetActive(i == currPage);
        }
        preButton.interactable = currPage > 0;
        nextButton.interactable = currPage < pagesRoot.childCount - 1;
    }

    public void OnPreClick()
    {
        ShowPage(currPage - 1);
    }

    public void OnNextClick()
    {
        ShowPage(currPage + 1);
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }
}
