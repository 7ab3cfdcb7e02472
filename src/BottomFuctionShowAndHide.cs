/*
 * Keeps a bottom panel's toggle and its ShowBackGround child in step, and closes the open
 * background when the user clicks somewhere else. Awake finds both children by name, hides the
 * background and wires the toggle, so all of this is ready before Update first runs.
 * OnToggleChange sets the background's active state to match the toggle value. Update turns the
 * toggle off on a left or middle click that lands outside both this panel and the open background.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.EventSystems;
/// <summary>
/// 底部功能显示隐藏方式脚本
/// </summary>
public class BottomFuctionShowAndHide : MonoBehaviour
{
    Toggle showToggle;
    GameObject showBackObj;
    RectTransform rectTrans;
    private void Awake()
    {
        rectTrans = transform.GetComponent<RectTransform>();
        showToggle = transform.Find("Toggle").GetComponent<Toggle>();
        showBackObj = transform.Find("ShowBackGround").gameObject;
        showBackObj.SetActive(false);
        showToggle.onValueChanged.AddListener(OnToggleChange);
        showToggle.isOn = false;       
    }
    private void Start()
    {

    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(2))
        {
            // Clicks inside this panel's own rect are ignored, so only clicks outside it can close
            // the background.
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTrans, Input.mousePosition))
            {
                if (!showBackObj.activeSelf)
                {
                    showBackObj.SetActive(false);
                }
                else if (!RectTransformUtility.RectangleContainsScreenPoint(showBackObj.GetComponent<RectTransform>(), Input.mousePosition))
                {
                    showToggle.isOn = false;
                    showBackObj.SetActive(false);
                }

            }
        }

    }

    private void OnDestroy()
    {
        showToggle.onValueChanged.RemoveListener(OnToggleChange);
    }

    private void OnToggleChange(bool value)
    {
        if (value)
        {
            showBackObj.SetActive(true);
        }
        else
        {
            showBackObj.SetActive(false);      
        }
    }
}
