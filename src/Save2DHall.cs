/*
 * Dialog for saving, or saving under a new name, the current 2D hall layout. ShowSaveCasePanel
 * disables mouse control, records the mode and prefills the fields from WeddingManager.
 * OnSaveClick starts SaveHall, which records tables, captures the cover and app images, and saves
 * through WeddingManager. SaveHall then reports the upload result and closes via OnHidePanelClick,
 * which re-enables mouse control. The static SetThingShow adjusts element visibility and sizes for
 * plan captures.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 2D宴会厅保存面板：保存或另存当前的宴会厅平面图
/// </summary>
public class Save2DHall : MonoBehaviour
{
    public Text topTitleText;
    public Button saveButton;
    public Button canleButton;
    public InputField nameInputField;     //宴会厅名称
    public InputField hotelInputField;    //酒店名称
    public InputField describeField;
    public GameObject errorNameTipObj;

    /// <summary>
    /// Set by ShowSaveCasePanel and read when SaveHall finishes; only SaveAs2DHall chooses save-as,
    /// and any other value saves in place.
    /// </summary>
    UpdataDataType updataType;

    void Awake()
    {
        saveButton.onClick.AddListener(OnSaveClick);
        canleButton.onClick.AddListener(OnHidePanelClick);
        nameInputField.onValueChanged.AddListener(OnNameInputChange);
    }

    void OnDestroy()
    {
        saveButton.onClick.RemoveListener(OnSaveClick);
        canleButton.onClick.RemoveListener(OnHidePanelClick);
        nameInputField.onValueChanged.RemoveListener(OnNameInputChange);
    }

    public void OnNameInputChange(string name)
    {
        // A whitespace-only name still enables the button, since only null or empty is checked.
        saveButton.interactable = !string.IsNullOrEmpty(name);
    }

    /// <summary>
    /// 保存时带出当前宴会厅的名称，另存时名称为空
    /// </summary>
    public void ShowSaveCasePanel(UpdataDataType type)
    {
        // Mouse control stays off until OnHidePanelClick turns it back on.
        FindUIObject.mouseControl.enabled = false;
        updataType = type;
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        errorNameTipObj.SetActive(false);
        if (type == UpdataDataType.SaveAs2DHall)
        {
            topTitleText.text = "另存宴会厅";
            nameInputField.text = string.Empty;
        }
        else
        {
            topTitleText.text = "保存宴会厅";
            nameInputField.text = WeddingManager.Instance.EditHallName;
        }
        hotelInputField.text = WeddingManager.Instance.EditHallHotelName;
        describeField.text = WeddingManager.Instance.EditHallDescription;
        // Syncs the button with the prefilled name, so Save As opens with the button disabled.
        OnNameInputChange(nameInputField.text);
    }

    public void OnSaveClick()
    {
        if (string.IsNullOrEmpty(nameInputField.text))
        {
            errorNameTipObj.SetActive(true);
            return;
        }
        // Blocks a second save coroutine; the button turns back on only through OnNameInputChange.
        saveButton.interactable = false;
        // Only the description is trimmed; the name and hotel are passed as typed.
        StartCoroutine(SaveHall(nameInputField.text, hotelInputField.text, describeField.text.Trim()));
    }

    IEnumerator SaveHall(string name, string hotelName, string description)
    {
        //保存前记录桌子位置
        OperationControll.CreateTableByStage();
        //封面截图
        yield return RTShowThing.SaveHall2DToPng(AsyncThingUpload.Instance.TempHall2DCoverFilePath());
        //App平面图截图，随户型一起上传
        yield return FindUIObject.GetAppImage(null);
        if (updataType == UpdataDataType.SaveAs2DHall)
        {
            yield return WeddingManager.Instance.SaveAsHallLayout(name, hotelName, description, true);
        }
        else
        {
            yield return WeddingManager.Instance.SaveHallLayout(name, hotelName, description, true);
        }
        // 上传完成后读取结果，IsDone同时清除上传中状态
        if (AsyncThingUpload.Instance.IsDone() && !AsyncThingUpload.Instance.IsFailed())
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("宴会厅保存完成");
        }
        else
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("宴会厅保存失败：" + AsyncThingUpload.Instance.GetErrorInfo());
        }
        // The panel closes on both success and failure.
        OnHidePanelClick();
    }

    public void OnHidePanelClick()
    {
        // The hotel field is left as is; ShowSaveCasePanel refills it on the next opening.
        nameInputField.text = string.Empty;
        describeField.text = string.Empty;
        FindUIObject.mouseControl.enabled = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 截取平面图时隐藏摆放的物体，并设置区域透明度、点大小和文字大小
    /// </summary>
    public static void SetThingShow(bool isShowThing, float planeAlpha, int pointWidth, int planeFontSize, float planeSpace, int lineFontSize)
    {
        // Only children carrying the matching component are changed; others are left untouched.
        // Nothing is restored here, so the values stay until the next call.
        for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
        {
            Transform child = FindUIObject.thingElement.GetChild(i);
            if (child.GetComponent<UIThingElement>())
            {
                child.gameObject.SetActive(isShowThing);
            }
        }
        for (int i = 0; i < FindUIObject.planeAreaRect.childCount; i++)
        {
            UIPlane plane = FindUIObject.planeAreaRect.GetChild(i).GetComponent<UIPlane>();
            if (plane)
            {
                plane.SetAlpha(planeAlpha);
                plane.SetFonSizeAndSpace(planeFontSize, planeSpace);
            }
        }
        for (int i = 0; i < FindUIObject.lineAreaRect.childCount; i++)
        {
            UILine line = FindUIObject.lineAreaRect.GetChild(i).GetComponent<UILine>();
            if (line)
            {
                line.UpdataScale(lineFontSize);
            }
        }
        for (int i = 0; i < FindUIObject.pointAreaRect.childCount; i++)
        {
            UIPoint point = FindUIObject.pointAreaRect.GetChild(i).GetComponent<UIPoint>();
            if (point)
            {
                point.SetWidth(pointWidth);
            }
        }
    }
}
