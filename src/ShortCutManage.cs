/*
 * Shows and hides the shortcut help panel, finding its background and close button on first use.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 客户端快捷键说明面板
/// </summary>
public class ShortCutManage : MonoBehaviour
{
    GameObject backObj;
    Button closeBut;

    void InitData()
    {
        // backObj doubles as the done flag, so the close listener is added once however often show
        // or hide runs.
        if (backObj != null)
            return;
        backObj = transform.Find("BackGround").gameObject;
        closeBut = transform.Find("BackGround/TopArea/CloseButton").GetComponent<Button>();
        closeBut.onClick.AddListener(HidePlane);
    }

    private void OnDestroy()
    {
        if (closeBut != null)
            closeBut.onClick.RemoveListener(HidePlane);
    }

    public void ShowShortCutPlane()
    {
        InitData();
        transform.SetAsLastSibling();
        backObj.SetActive(true);
    }

    public void HidePlane()
    {
        InitData();
        backObj.SetActive(false);
    }
}
