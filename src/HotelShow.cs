/*
 * Keeps a show/hide Toggle in step with the shown flag held by a ConnectHotlePanle, in both
 * directions. Init must run before use: it finds the toggle and subscribes to the toggle and to
 * the panel's change event, removing first so repeated Init calls add no duplicate listeners.
 * While the toggle is being set from panel data, isListen is lowered so that change is not sent
 * back to the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 酒店显示和关闭按钮
/// </summary>
public class HotelShow : MonoBehaviour
{
    public ConnectHotlePanle connectHotle;
    private Toggle showToggle;
    private bool isListen = true;  //设置是否监听
    public void Init()
    {
        isListen = false;
        Transform tran = transform.Find("ShowText/Toggle");
        showToggle = tran.GetComponent<Toggle>();

        connectHotle.onChangeTranform.RemoveListener(OnHotelChangeEvent);
        showToggle.onValueChanged.RemoveListener(OnShowEvent);
        showToggle.onValueChanged.AddListener(OnShowEvent);
        connectHotle.onChangeTranform.AddListener(OnHotelChangeEvent);
        isListen = true;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        if (connectHotle)
        {
            connectHotle.onChangeTranform.RemoveListener(OnHotelChangeEvent);
        }
        if (showToggle)
        {
            showToggle.onValueChanged.RemoveListener(OnShowEvent);
        }
    }

    #region 相应函数
    private void OnHotelChangeEvent(ConnectHoteData data)
    {
        isListen = false;
        // Setting isOn raises onValueChanged, which OnShowEvent ignores because isListen is false
        // at this point.
        showToggle.isOn = data.isShow;
        isListen = true;
    }

    private void OnShowEvent(bool value)
    {
        if (isListen)
        {
            value = showToggle.isOn;
            connectHotle.AssignTranformValue(ConnectHotlePanle.Type.Show, value);
        }
    }
    #endregion
}
