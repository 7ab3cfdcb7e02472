/*
 * Fetches the edited case's share link and sends the case to a phone number through the shared
 * AsyncThingUpload instance. Opening the panel clears both fields, disables the send button and
 * starts the link request. The send button is enabled only while the phone field holds exactly 11
 * characters. Sending disables the button for the duration of the request, then shows the returned
 * message and checks the field again. While the panel is open, FindUIObject.mouseControl is off,
 * and hiding the panel turns it back on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 同步到手机：取得当前方案的分享链接，或把方案发送到手机号
/// </summary>
public class ShareFuctionManage : MonoBehaviour
{
    public InputField urlField;      //分享链接
    public InputField phoneField;    //手机号
    public Button sendButton;
    public Button closeButton;

    void Awake()
    {
        sendButton.onClick.AddListener(OnSendClick);
        closeButton.onClick.AddListener(HidePlane);
        phoneField.onValueChanged.AddListener(OnPhoneInputChange);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        sendButton.onClick.RemoveListener(OnSendClick);
        closeButton.onClick.RemoveListener(HidePlane);
        phoneField.onValueChanged.RemoveListener(OnPhoneInputChange);
    }

    void OnPhoneInputChange(string phone)
    {
        // Checks the length only, not that every character is a digit.
        sendButton.interactable = phone.Length == 11;
    }

    public void ShowSharePanle()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        FindUIObject.mouseControl.enabled = false;
        urlField.text = string.Empty;
        phoneField.text = string.Empty;
        // Called directly so the button matches the cleared field whether or not the assignment
        // raised onValueChanged.
        OnPhoneInputChange(phoneField.text);
        StartCoroutine(RequestShareUrl(WeddingManager.Instance.EditCaseId));
    }

    IEnumerator RequestShareUrl(string caseId)
    {
        yield return AsyncThingUpload.Instance.CaseQRCode(caseId);
        if (AsyncThingUpload.Instance.IsDone() && !AsyncThingUpload.Instance.IsFailed())
        {
            urlField.text = AsyncThingUpload.Instance.GetReturnId();
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(AsyncThingUpload.Instance.GetErrorInfo());
        }
    }

    public void OnSendClick()
    {
        StartCoroutine(SendToPhone(WeddingManager.Instance.EditCaseId, phoneField.text));
    }

    IEnumerator SendToPhone(string caseId, string phone)
    {
        sendButton.interactable = false;
        yield return AsyncThingUpload.Instance.CaseShare(caseId, phone);
        AsyncThingUpload.Instance.IsDone();
        FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(AsyncThingUpload.Instance.GetErrorInfo());
        OnPhoneInputChange(phoneField.text);
    }

    public void HidePlane()
    {
        // Mouse control is turned back on only when the panel was open, so hiding an already
        // hidden panel leaves it as it was.
        if (gameObject.activeSelf)
        {
            FindUIObject.mouseControl.enabled = true;
        }
        gameObject.SetActive(false);
    }
}
