/*
 * Binds one transform quantity of the current selection, chosen by transformType, to a slider and
 * an input field. When InputSliderManage raises onChangeTranform, the handler copies the value
 * into both controls with isListen off, so the slider's own change event does not send it back.
 * User input flows the other way: slider moves go straight to AssignTranformValue, while typed
 * text is parsed, clamped and rounded first. Pressing on the control opens an undo action for the
 * selection, and finishing a text edit closes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InputInteractiveSlider : MonoBehaviour, IPointerDownHandler {
    public InputSliderManage inputSliderManage;
    public TransformTypeValue transformType;
    private InputField inputField;
    private Slider slider;

    /// <summary>
    /// Copied to the slider only in Awake; the input field clamp reads these values again on every
    /// edit.
    /// </summary>
    public float minValue;
    public float maxValue;

    private Text showlabel;
    private Color showLableColor;
    private Text inputLable;
    private Color inputLableColor;
    private GameObject dragChange;
    private bool isListen = true;           //滑动变化监听
    /// <summary>
    /// Grey used for the name label and input text while disabled; the original colors are captured
    /// in Awake so they can be restored.
    /// </summary>
    private Color disableColor = new Color(100f / 255, 100f / 255, 100f / 255, 1);

    void Awake() {
        inputField = transform.Find("ShowText/InputField").GetComponent<InputField>();
        slider = transform.Find("ShowText/Slider").GetComponent<Slider>();

        // Every listener registered here is removed again in OnDestroy.
        inputSliderManage.onChangeTranform.AddListener(OnTransformChangeValue);
        inputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        slider.onValueChanged.AddListener(OnSliderChangeValue);
        slider.minValue = minValue;
        slider.maxValue = maxValue;

        dragChange = transform.Find("dragChange").gameObject;
        showlabel = transform.Find("Name").GetComponent<Text>();
        showLableColor = showlabel.color;
        inputLable = inputField.textComponent;
        inputLableColor = inputLable.color;
    }

    /// <summary>
    /// 不可操作
    /// </summary>
    public void DisableComponent(bool isDisabl = true) {
        // Disabling greys the labels, locks the input field and hides the dragChange object; the
        // slider itself is left untouched.
        if (isDisabl) {
            showlabel.color = disableColor;
            inputLable.color = disableColor;
            inputField.interactable = false;
            dragChange.SetActive(false);
        } else {
            showlabel.color = showLableColor;
            inputLable.color = inputLableColor;
            inputField.interactable = true;
            dragChange.SetActive(true);
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnDestroy() {
        inputSliderManage.onChangeTranform.RemoveListener(OnTransformChangeValue);
        inputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
        slider.onValueChanged.RemoveListener(OnSliderChangeValue);
    }

    /// <summary>
    /// 选择物件组件级别检测
    /// </summary>
    /// <param name="thingList"></param>
    private void CheckThingComponentState(List<Transform> thingList) {
        // An empty selection leaves the current enabled state as it was.
        if (thingList.Count <= 0) {
            return;
        }
        //移动等则当选中包含区域时隐藏（区域为模拟空气不能操作大小）
        if (transformType == TransformTypeValue.XScale || transformType == TransformTypeValue.YScale || transformType == TransformTypeValue.ZScale 
            || transformType == TransformTypeValue.Length || transformType == TransformTypeValue.Width || transformType == TransformTypeValue.height) {
            // Only the scale and size types react here: the control is disabled if any selected
            // object is of type Area, and enabled again when none is.
            bool isDisable = false;
            for (int i = 0; i < thingList.Count; i++) {
                ThingObject thing = thingList[i].GetComponent<ThingObject>();
                if (thing != null && thing.ObjectType == ThingObjectType.Area) {
                    isDisable = true;
                    break;
                }
            }
            if (isDisable) {
                DisableComponent();
            } else {
                DisableComponent(false);
            }
        }
    }

    void OnTransformChangeValue(Transform trans) {
        // Kept off for the whole update because assigning slider.value raises onValueChanged,
        // which would otherwise send the value back through AssignTranformValue.
        isListen = false;
        CheckThingComponentState(SelectThing.GetCurrSelectList());
        switch (transformType) {
            case TransformTypeValue.X:
                // Positions are shown scaled by 100, so a localPosition.x of 1.234 shows as 123.4.
                // The text is read from slider.value, so it shows the value after the slider
                // clamps it to its range.
                slider.value = trans.localPosition.x * 100;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.Y:
                slider.value = trans.localPosition.y * 100;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.Z:
                slider.value = trans.localPosition.z * 100;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.XScale:
                slider.value = trans.localScale.x;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.YScale:
                slider.value = trans.localScale.y;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.ZScale:
                slider.value = trans.localScale.z;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.Length:
                // Size is scale times the stored bounds size times 100; a scale of 2 with a bounds
                // size of 0.5 shows 100.
                slider.value = trans.localScale.x * InputSliderManage.currentBounds.size.x * 100;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.height:
                slider.value = trans.localScale.y * InputSliderManage.currentBounds.size.y * 100;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.Width:
                slider.value = trans.localScale.z * InputSliderManage.currentBounds.size.z * 100;
                inputField.text = slider.value.ToString("f1");
                break;
            case TransformTypeValue.XAngle:
                // When the stored XAngle lies in (90, 270) or (-270, -90), X shows that stored
                // angle and Y and Z show the euler angle minus 180. Otherwise a negative stored
                // angle turns the euler value into a signed one, so euler 350 with stored -10
                // shows -10.
                if ((inputSliderManage.XAngle < -90 && inputSliderManage.XAngle > -270) || (inputSliderManage.XAngle > 90 && inputSliderManage.XAngle < 270)) {
                    slider.value = inputSliderManage.XAngle;
                    inputField.text = slider.value.ToString("f1");
                } else {
                    if (inputSliderManage.XAngle < 0) {
                        slider.value = trans.eulerAngles.x - 360;
                        inputField.text = slider.value.ToString("f1");
                    } else {
                        slider.value = trans.eulerAngles.x;
                        inputField.text = slider.value.ToString("f1");
                    }
                }
                break;
            case TransformTypeValue.YAngle:
                if ((inputSliderManage.XAngle < -90 && inputSliderManage.XAngle > -270) || (inputSliderManage.XAngle > 90 && inputSliderManage.XAngle < 270)) {
                    slider.value = trans.eulerAngles.y - 180;
                    inputField.text = slider.value.ToString("f1");
                } else {
                    if (inputSliderManage.YAngle < 0) {
                        slider.value = trans.eulerAngles.y - 360;
                        inputField.text = slider.value.ToString("f1");
                    } else {
                        slider.value = trans.eulerAngles.y;
                        inputField.text = slider.value.ToString("f1");
                    }
                }
                break;
            case TransformTypeValue.ZAngle:
                if ((inputSliderManage.XAngle < -90 && inputSliderManage.XAngle > -270) || (inputSliderManage.XAngle > 90 && inputSliderManage.XAngle < 270)) {
                    slider.value = trans.eulerAngles.z - 180;
                    inputField.text = slider.value.ToString("f1");
                } else {
                    if (inputSliderManage.ZAngle < 0) {
                        slider.value = trans.eulerAngles.z - 360;
                        inputField.text = slider.value.ToString("f1");
                    } else {
                        slider.value = trans.eulerAngles.z;
                        inputField.text = slider.value.ToString("f1");
                    }
                }
                break;
            default:
                break;
        }
        isListen = true;
    }

    void OnInputFieldEndEdit(string strValue) {
        if (isListen) {
            float value = 0;
            if (!float.TryParse(inputField.text, out value)) {
                inputField.text = 0.ToString();
            }
            // Entered values are clamped inclusively to [minValue, maxValue]. Unparsable text
            // becomes 0, which is clamped too.
            if (value <= minValue) {
                inputField.text = minValue.ToString("f1");
                value = minValue;
            } else {
                if (value >= maxValue) {
                    inputField.text = maxValue.ToString("f1");
                    value = maxValue;
                }
            }
            // Formatting with f1 and parsing back rounds the value to one decimal, so 12.34 is
            // applied as 12.3.
            strValue = value.ToString("f1");
            inputSliderManage.AssignTranformValue(transformType, float.Parse(strValue));
        }

        // Runs whether or not isListen is set, closing the undo action that OnPointerDown started.
        UndoManager.Instance.EndAction();
    }

    void OnSliderChangeValue(float value) {
        if (isListen) {
            // The argument is replaced by slider.value, and every move is applied at once with no
            // clamping or rounding beyond the slider's own.
            value = slider.value;
            inputSliderManage.AssignTranformValue(transformType, value);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        // Each selected entry is read as a SceneObjectRecordUIItem to reach its ThingObject for
        // the undo record.
        List<ThingObject> things = new List<ThingObject>();
        for (int i = 0; i < SelectThing.GetCurrSelectList().Count; i++) {
            SceneObjectRecordUIItem recordUI = SelectThing.GetCurrSelectList()[i].GetComponent<SceneObjectRecordUIItem>();
            things.Add(recordUI.objectListItem.GetThingObject());
        }

        // The undo action kind follows transformType: position types record Move, scale and size
        // types record Scale, and angle types record Rotate. Any other type starts no action.
        switch (transformType) {
            case TransformTypeValue.X:
            case TransformTypeValue.Y:
            case TransformTypeValue.Z:
                UndoManager.Instance.StartAction(things, UndoManager.ActionType.Move);
                break;
            case TransformTypeValue.XScale:
            case TransformTypeValue.YScale:
            case TransformTypeValue.ZScale:
            case TransformTypeValue.Length:
            case TransformTypeValue.Width:
            case TransformTypeValue.height:
                UndoManager.Instance.StartAction(things, UndoManager.ActionType.Scale);
                break;
            case TransformTypeValue.XAngle:
            case TransformTypeValue.YAngle:
            case TransformTypeValue.ZAngle:
                UndoManager.Instance.StartAction(things, UndoManager.ActionType.Rotate);
                break;
        }
    }
}
