/*
 * Binds a slider and an input field to one numeric property of the selected object, chosen by
 * type. onPropertyChange loads the value into both controls, scaling lengths by
 * PointLineManage.enlargeConversion. The slider and end-of-edit handlers clamp the value and send
 * it back, scaled by narrowConversion, through propertyManage.AssignmentValue. TableNum, DoorNum
 * and TableId use an integer input field. TableNum is never assigned; it is read through
 * GetSliderValue, as TableGenerateManage does.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI2DRange : MonoBehaviour
    {
        public Show2DPropertyManage propertyManage;
        public ShowValueType type = ShowValueType.Length;
        private Slider slider;
        private InputField inputField;
        /// <summary>
        /// Starts false, so changes made before the first property load are ignored.
        /// </summary>
        private bool isListen;
        /// <summary>
        /// Bounds set in the inspector. They are copied to the slider in InitData and again on
        /// every load.
        /// </summary>
        public float minValue;
        public float maxValue;

        private GameObject maskObj;

        private Text showText;

        private void Awake()
        {
            InitData();
            propertyManage.onPropertyChange.AddListener(OnPropertyManageChange);
        }

        void InitData()
        {
            slider = transform.Find("Node/Slider").GetComponent<Slider>();
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(OnSliderChangeClick);
            slider.value = 0;
            inputField = transform.Find("Node/InputField").GetComponent<InputField>();
            if (type == ShowValueType.TableNum || type == ShowValueType.DoorNum || type == ShowValueType.TableId)
            {
                inputField.contentType = InputField.ContentType.IntegerNumber;
            }
            else
            {
                inputField.contentType = InputField.ContentType.DecimalNumber;
            }
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onEndEdit.AddListener(OnInputFieldChangeClick);
            inputField.text = "0";
            // The bounds are applied after the value is set to 0, and the slider clamps its value
            // to them.
            slider.minValue = minValue;
            slider.maxValue = maxValue;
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
            slider.onValueChanged.RemoveListener(OnSliderChangeClick);
            inputField.onEndEdit.RemoveListener(OnInputFieldChangeClick);
            propertyManage.onPropertyChange.RemoveListener(OnPropertyManageChange);
        }


        /// <summary>
        /// Looks up the Mask child on every call. It is shown when disable is true and hidden
        /// otherwise.
        /// </summary>
        public void IsDisable(bool disable = false)
        {
            maskObj = transform.Find("Node/Mask").gameObject;
            if (disable)
            {
                maskObj.SetActive(true);
            }
            else
            {

                maskObj.SetActive(false);
            }
        }

        /// <summary>
        /// With isNormalShow false, the length and width labels are swapped. Other types keep their
        /// current name.
        /// </summary>
        public void SetChangeUIName(bool isNormalShow = true)
        {
            showText = transform.Find("Node/Name").GetComponent<Text>();
            if (isNormalShow)
            {
                if (type == ShowValueType.Length)
                {
                    showText.text = "长度(mm)";
                }
                else if (type == ShowValueType.Width)
                {
                    showText.text = "宽度(mm)";
                }
            }
            else
            {
                if (type == ShowValueType.Length)
                {
                    showText.text = "宽度(mm)";
                }
                else if (type == ShowValueType.Width)
                {
                    showText.text = "长度(mm)";
                }
            }
        }
        public void OnPropertyManageChange(Transform trans)
        {
            isListen = false;
            // Bounds are reset on every load because the door branch below raises slider.maxValue
            // for one particular door.
            slider.minValue = minValue;
            slider.maxValue = maxValue;
            switch (type)
            {
                case ShowValueType.Length:
                    if (trans.GetComponent<UIThingElement>())
                    {
                        UIThingElement thing = trans.GetComponent<UIThingElement>();
                        // The slider clamps the value to its bounds, so the text shows the clamped
                        // value.
                        slider.value = thing.Length * PointLineManage.enlargeConversion;
                        inputField.text = slider.value.ToString("f2");
                    }
                    else if (trans.GetComponent<UIPlane>())
                    {
                        UIPlane plane = trans.GetComponent<UIPlane>();
                        slider.value = plane.TableHSpace * PointLineManage.enlargeConversion;
                        inputField.text = slider.value.ToString("f2");
                    }
                    break;
                case ShowValueType.Width:
                    if (trans.GetComponent<UIThingElement>())
                    {
                        UIThingElement thing = trans.GetComponent<UIThingElement>();
                        slider.value = thing.Width * PointLineManage.enlargeConversion;
                        inputField.text = slider.value.ToString("f2");
                    }
                    else if (trans.GetComponent<UIPlane>())
                    {
                        UIPlane plane = trans.GetComponent<UIPlane>();
                        slider.value = plane.TableVSpace * PointLineManage.enlargeConversion;
                        inputField.text = slider.value.ToString("f2");
                    }
                    break;
                case ShowValueType.Height:
                    if (trans.GetComponent<UIPlane>())
                    {
                        UIPlane plane = trans.GetComponent<UIPlane>();
                        if (plane)
                        {
                            slider.value = plane.Height * PointLineManage.enlargeConversion;
                            inputField.text = slider.value.ToString("f2");
                        }
                    }
                    else if (trans.GetComponent<UIThingElement>())
                    {
                        UIThingElement element = trans.GetComponent<UIThingElement>();
                        if (element.elementType == UIThingElement.ElementType.DoorWay || element.elementType == UIThingElement.ElementType.DoubleDoor
                            || element.elementType == UIThingElement.ElementType.SingDoor || element.elementType == UIThingElement.ElementType.MultiDoor)
                        {
                            slider.minValue = minValue;
                            // The maximum height depends on each door's CrThing. Other elements
                            // keep maxValue.
                            slider.maxValue = HotelGeneraterManage.instance.GetDoorMaxHeight(element.CrThing);
                        }
                        slider.value = element.Height * PointLineManage.enlargeConversion;
                        inputField.text = slider.value.ToString("f2");
                    }
                    break;
                case ShowValueType.DoorNum:
                    UIThingElement door = trans.GetComponent<UIThingElement>();
                    if (door)
                    {
                        // The door count is the length divided by one door length, truncated. For
                        // example, a length of 2.5 with a unit of 1.0 gives 2.
                        slider.value = (int)(door.Length / (Show2DPropertyManage.doorLength * PointLineManage.narrowConversion));
                        inputField.text = slider.value.ToString();
                    }
                    break;
                case ShowValueType.TableNum:
                    UIPlane plan = trans.GetComponent<UIPlane>();
                    if (plan)
                    {
                        // For a plane, the table count is always reset to 0 rather than read from
                        // the plane.
                        slider.value = 0;
                        inputField.text = slider.value.ToString();

                    }
                    break;
                case ShowValueType.TableId:
                    UIThingElement elem = trans.GetComponent<UIThingElement>();
                    // Only guest desks load an id. Any other object leaves the slider unchanged.
                    if (elem && elem.elementType == UIThingElement.ElementType.GuestDesk)
                    {
                        slider.value = elem.CrThing.number;
                        inputField.text = slider.value.ToString();
                    }
                    break;
                default:
                    break;
            }
            isListen = true;
        }

        public void OnSliderChangeClick(float value)
        {
            if (isListen)
            {
                // For the integer kinds, the value is mirrored to the text. TableNum stops there
                // without an assignment.
                if (type == ShowValueType.DoorNum || type == ShowValueType.TableNum || type == ShowValueType.TableId)
                {
                    inputField.text = value.ToString();
                    if (type == ShowValueType.DoorNum || type == ShowValueType.TableId)
                    {
                        propertyManage.AssignmentValue(type, (int)value);
                    }
                }
                else
                {
                    value = slider.value;
                    // This reverses the load scaling: the displayed value times narrowConversion
                    // is assigned.
                    float cal = value * PointLineManage.narrowConversion;
                    propertyManage.AssignmentValue(type, cal);
                }
            }

        }
        public void OnInputFieldChangeClick(string value)
        {
            if (isListen)
            {
                // Clamps against the slider's current bounds, which may include a door's maximum
                // height. The value is formatted to two decimals and that text is parsed again, so
                // the assigned value matches the display. For example, 12.347 becomes "12.35", and
                // 12.35 times narrowConversion is assigned.
                if (type == ShowValueType.Length
                    || type == ShowValueType.Width
                    || type == ShowValueType.Height
                    )
                {
                    float inputValue = 0f;
                    // On a parse failure inputValue stays 0 and is clamped like any other entry.
                    float.TryParse(inputField.text, out inputValue);
                    if (inputValue <= slider.minValue)
                    {
                        inputValue = slider.minValue;
                    }
                    else if (inputValue >= slider.maxValue)
                    {
                        inputValue = slider.maxValue;
                    }
                    inputField.text = inputValue.ToString("f2");
                    float cal = float.Parse(inputField.text) * PointLineManage.narrowConversion;
                    propertyManage.AssignmentValue(type, cal);
                }
                else
                {
                    // Integer kinds clamp against the minValue and maxValue fields, not the slider
                    // bounds. For example, with min 1 and max 20, an entry of 25 becomes 20.
                    int inputValue = 0;
                    int.TryParse(inputField.text, out inputValue);
                    if (inputValue <= minValue)
                    {
                        inputValue = (int)minValue;
                    }
                    else if (inputValue >= maxValue)
                    {
                        inputValue = (int)maxValue;
                    }
                    inputField.text = inputValue.ToString();
                    // TableNum is only reformatted here, not assigned.
                    if (type == ShowValueType.DoorNum || type == ShowValueType.TableId)
                    {
                        propertyManage.AssignmentValue(type, inputValue);
                    }
                }
            }

        }
        /// <summary>
        /// Reads the input text, not slider.value. float.Parse throws if the text is not a number.
        /// </summary>
        public float GetSliderValue()
        {
            return float.Parse(inputField.text);
        }

    }
