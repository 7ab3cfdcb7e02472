/*
 * Shows a toggle that mirrors and stores the PlayerPrefs integer "KeyMouse". Show finds the toggle
 * and attaches its listener the first time only, then sets the toggle from the stored value with
 * isListen off so this does not write back. User changes store 1 or 0 and then call
 * FindUIObject.GetAllControllMode.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 属性显示隐藏管理
/// </summary>
public class UIPropertyShowHide: MonoBehaviour
{
    /// <summary>
    /// 属性显示类型
    /// </summary>
    public AttributeToggleType toggleType;
    /// <summary>
    /// 显示隐藏
    /// </summary>
    private Toggle toggle; 
    /// <summary>
    /// 是否监听
    /// </summary>
    private bool isListen = false;
    private bool isInit = false;

    private void InitData()
    {
        if (!isInit)
        {
            isInit = true;
            toggle = transform.Find("ShowNode/Toggle").GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnToggleChange);
        }
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        isInit = false;
    }


    public void Show()
    {
        isListen = false;
        gameObject.SetActive(true);
        InitData();
        int mouseState = PlayerPrefs.GetInt("KeyMouse");
        // Any stored value other than 0 turns the toggle on; a missing key reads as 0, so it
        // starts off.
        toggle.isOn = mouseState == 0 ? false : true;
        isListen = true;
    }

    public void OnToggleChange(bool value)
    {
        if (isListen)
        {
            // The preference is written before GetAllControllMode is called.
            PlayerPrefs.SetInt("KeyMouse", value ? 1 : 0);
            FindUIObject.GetAllControllMode();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public enum AttributeToggleType
    {
        MouseControll,
    };
}
