/*
 * Rotates the selected element in 90-degree steps using a left and a right button. Each
 * onPropertyChange caches the element's Angle in currAngle. Each click sends the cached angle plus
 * or minus 90 through AssignmentValue with type Angle. currAngle changes only in onPropertyChange,
 * so a click builds on the angle that event last reported.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI2DRotate : MonoBehaviour
    {
        public Show2DPropertyManage propertyManage;

        private Button leftButton;
        private Button rightButton;
        private float currAngle;
        /// <summary>
        /// Starts false, so clicks before the first property change are ignored.
        /// </summary>
        private bool isListen;
        private ShowValueType type = ShowValueType.Angle;
        private void Awake()
        {
            InitData();
            propertyManage.onPropertyChange.AddListener(OnPropertyManageChange);
        }
        void InitData()
        {
            currAngle = 0f;
            leftButton = transform.Find("left").GetComponent<Button>();
            rightButton = transform.Find("right").GetComponent<Button>();
            leftButton.onClick.RemoveAllListeners();
            rightButton.onClick.RemoveAllListeners();
            leftButton.onClick.AddListener(OnLeftRotate);
            rightButton.onClick.AddListener(OnRightRotate);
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
            leftButton.onClick.RemoveListener(OnLeftRotate);
            rightButton.onClick.RemoveListener(OnRightRotate);
            propertyManage.onPropertyChange.RemoveListener(OnPropertyManageChange);
            currAngle = 0f;
        }

        public void OnPropertyManageChange(Transform trans)
        {
            isListen = false;
            switch (type)
            {
                case ShowValueType.Angle:
                    UIThingElement element = trans.GetComponent<UIThingElement>();
                    // For objects without a UIThingElement, currAngle keeps its previous value.
                    if (element)
                    {
                        currAngle = element.Angle;
                    }
                    break;
                default:
                    break;
            }
            isListen = true;
        }

        public void OnLeftRotate()
        {
            if (isListen)
            {
                // Wraps results beyond ±360 once. For example, 300 + 90 = 390 becomes 30. Exactly
                // 360 is kept.
                float angle = currAngle + 90.0f;
                if (angle < -360f)
                {
                    angle += 360f;
                }
                else if (angle > 360f)
                {
                    angle -= 360f;
                }
                propertyManage.AssignmentValue(type, angle);
            }
        }

        public void OnRightRotate()
        {
            if (isListen)
            {
                // Wraps the same way. For example, -300 - 90 = -390 becomes -30.
                float angle = currAngle - 90.0f;
                if (angle < -360f)
                {
                    angle += 360f;
                }
                else if (angle > 360f)
                {
                    angle -= 360f;
                }
                propertyManage.AssignmentValue(type, angle);
            }
        }
    }
