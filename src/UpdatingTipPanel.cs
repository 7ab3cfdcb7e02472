/*
 * Shows a blocking tip while a wedding case is saved, then reports the result.
 * ShowUpdatingCasePanel sets the text, brings the panel to the front and turns off mouse control.
 * It then starts a coroutine that waits for WeddingManager's save. Afterwards the coroutine reads
 * success or the error from AsyncThingUpload, shows it in the top bubble tip, and hides the panel,
 * which turns mouse control back on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 上传提示面板：保存婚礼方案时显示进度提示，上传结束后提示结果并关闭
/// </summary>
public class UpdatingTipPanel : MonoBehaviour
{
    public Text tipText;

    public void ShowUpdatingCasePanel(string tip, string name, string description, int cateId, UpdataDataType type)
    {
        tipText.text = tip;
        gameObject.SetActive(true);
        // As the last sibling, the panel draws above the other UI under the same parent.
        transform.SetAsLastSibling();
        FindUIObject.mouseControl.enabled = false;
        // The object is activated first because a coroutine cannot start on an inactive object.
        StartCoroutine(SaveCase(name, description, cateId, type));
    }

    IEnumerator SaveCase(string name, string description, int cateId, UpdataDataType type)
    {
        if (type == UpdataDataType.SaveCase)
        {
            yield return WeddingManager.Instance.SaveCase(name, description, cateId);
        }
        else
        {
            // Every type other than SaveCase, including the hall and thing values, takes the
            // save-as path.
            yield return WeddingManager.Instance.SaveAsCase(name, description, cateId);
        }
        // 上传完成后读取结果，IsDone同时清除上传中状态
        if (AsyncThingUpload.Instance.IsDone() && !AsyncThingUpload.Instance.IsFailed())
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("婚礼方案保存成功");
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("婚礼方案保存失败：" + AsyncThingUpload.Instance.GetErrorInfo());
        }
        HidePanel();
    }

    public void HidePanel()
    {
        FindUIObject.mouseControl.enabled = true;
        gameObject.SetActive(false);
    }
}
