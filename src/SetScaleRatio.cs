/*
 * Rescales the tracing image so that a measured stretch matches a typed real length. ShowSetPanle
 * measures the first two points of PointLineManage.vectors in model millimetres and pre-fills the
 * field in metres. OnSureClick turns the typed length into a ratio, scales the image's position
 * and size about the first point, and stores the new size in the hall layout. Both buttons end in
 * Close, which drops the current point when allowed and cancels drawing.
 */
using UnityEngine;
using UnityEngine.UI;
using FenvoVan;

/// <summary>
/// 比例尺面板：用比例尺量出临摹图上一段墙，输入实际长度(米)后按比例缩放临摹图
/// </summary>
public class SetScaleRatio : MonoBehaviour
{
    public InputField lengthInputField;   //实际长度
    public Button sureButton;
    public Button canleButton;

    //量出的长度(模型单位，毫米)
    private float measureLength = 0;
    private Vector2 measureStart;

    /// <summary>
    /// Must run once before use; each call adds the button listeners again.
    /// </summary>
    public void InitData()
    {
        sureButton.onClick.AddListener(OnSureClick);
        canleButton.onClick.AddListener(OnCancleClick);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        sureButton.onClick.RemoveListener(OnSureClick);
        canleButton.onClick.RemoveListener(OnCancleClick);
    }

    public void ShowSetPanle()
    {
        measureStart = PointLineManage.vectors[0];
        Vector2 start = PointLineManage.PointToLinePoint(PointLineManage.vectors[0]);
        Vector2 end = PointLineManage.PointToLinePoint(PointLineManage.vectors[1]);
        // Needs at least two points in vectors; enlargeConversion turns the distance into
        // millimetres, so 4000 is shown as 4.0 metres.
        measureLength = Vector2.Distance(start, end) * PointLineManage.enlargeConversion;
        lengthInputField.text = (measureLength * 0.001f).ToString("f1");
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    public void OnSureClick()
    {
        float realLength;
        if (!float.TryParse(lengthInputField.text, out realLength) || realLength <= 0)
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("请输入正确的长度");
            return;
        }
        // A zero measurement skips scaling, which avoids a division by zero, but the panel still
        // closes.
        if (measureLength > 0)
        {
            // Example: 5 metres over a 4000 mm measurement gives 5000 / 4000 = 1.25.
            float ratio = realLength * 1000f / measureLength;
            //以量取的起点为中心缩放临摹图，起点在图上的位置不变
            RectTransform copyImage = FindUIObject.showCopyImageRect;
            Vector3 center = new Vector3(measureStart.x, measureStart.y, copyImage.position.z);
            copyImage.position = center + (copyImage.position - center) * ratio;
            copyImage.sizeDelta = copyImage.sizeDelta * ratio;
            CloseRegionManager.Instance.hallLayout.paintingImageSize = copyImage.sizeDelta;
        }
        Close();
    }

    public void OnCancleClick()
    {
        Close();
    }

    //去掉量取时加的起点，退出比例尺
    void Close()
    {
        UIPoint startPoint = PointLineManage.currPoint;
        if (startPoint != null && startPoint.crpoint.CanDelete())
        {
            CloseRegionManager.Instance.hallLayout.RemovePoint(startPoint.crpoint);
        }
        PointLineManage.CancleDrawControll();
        gameObject.SetActive(false);
    }
}
