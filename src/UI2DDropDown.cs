/*
 * Keeps a dropdown in sync with the object selected in a property panel. When Show2DPropertyManage
 * raises onPropertyChange and type is Area, the options are refilled. A UIPlane fills them from
 * FindUIObject.areaList and a UILine from FindUIObject.wallList, and the entry matching the
 * object's name is selected. Picking an entry sends its text back through
 * propertyManage.AssignmentValue. isListen blocks that write-back while the list is refilled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI2DDropDown : MonoBehaviour
    {
        public Show2DPropertyManage propertyManage;
        private Dropdown areaType;
        private ShowValueType type;
        /// <summary>
        /// Starts false, so a selection made before the first property change is not sent.
        /// </summary>
        private bool isListen;
        // Use this for initialization
        void Start()
        {

        }
        /// <summary>
        /// propertyManage must already be assigned when Awake runs, or subscribing throws.
        /// </summary>
        private void Awake()
        {
            InitData();
            propertyManage.onPropertyChange.AddListener(OnPropertyManageChange);
        }


        void InitData()
        {
            areaType = transform.Find("Node/Dropdown").GetComponent<Dropdown>();
            // Clears the runtime listeners so OnDropDownClick is registered only once.
            areaType.onValueChanged.RemoveAllListeners();
            areaType.onValueChanged.AddListener(OnDropDownClick);
        }
        // Update is called once per frame
        void Update()
        {

        }
        private void OnDestroy()
        {
            areaType.onValueChanged.RemoveListener(OnDropDownClick);
            propertyManage.onPropertyChange.RemoveListener(OnPropertyManageChange);
        }
        public void OnPropertyManageChange(Transform trans)
        {
            isListen = false;
            switch (type)
            {
                case ShowValueType.Area:
                    UIPlane uIPlane = trans.GetComponent<UIPlane>();
                    if (uIPlane)
                    {
                        areaType.options.Clear();
                        for (int i = 0; i < FindUIObject.areaList.Count; i++)
                        {
                            Dropdown.OptionData op = new Dropdown.OptionData(FindUIObject.areaList[i]);
                            areaType.options.Add(op);
                        }
                        UIPlane uiPlane = trans.GetComponent<UIPlane>();
                        if (uiPlane)
                        {
                            // Falls back to the first entry when no option matches the plane's
                            // AreaName.
                            int selectIndex = 0;
                            for (int i = 0; i < areaType.options.Count; i++)
                            {
                                if (uiPlane.AreaName == areaType.options[i].text)
                                {
                                    selectIndex = i;
                                    break;
                                }
                            }
                            // isListen is false here, so this selection is not sent back as an
                            // assignment.
                            areaType.value = selectIndex;
                        }
                    }
                    else if (trans.GetComponent<UILine>())
                    {
                        areaType.options.Clear();
                        for (int i = 0; i < FindUIObject.wallList.Count; i++)
                        {
                            Dropdown.OptionData op = new Dropdown.OptionData(FindUIObject.wallList[i]);
                            areaType.options.Add(op);
                        }
                        UILine uILine = trans.GetComponent<UILine>();
                        if (uILine)
                        {
                            int selectIndex = 0;
                            for (int i = 0; i < areaType.options.Count; i++)
                            {
                                if (uILine.WallName == areaType.options[i].text)
                                {
                                    selectIndex = i;
                                    break;
                                }
                            }
                            areaType.value = selectIndex;
                        }
                    }
                    break;
                default:
                    break;
            }
            isListen = true;
        }
        /// <summary>
        /// 下拉框响应
        /// </summary>
        /// <param name="value"></param>
        public void OnDropDownClick(int value)
        {
            // value indexes options directly, and the option's text is what gets assigned.
            if (isListen)
                propertyManage.AssignmentValue(type, areaType.options[value].text);
        }
    }
