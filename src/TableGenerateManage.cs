/*
 * Lays out and switches between sets of tables for a hall plane. InitData finds the child controls
 * and wires their listeners. ShowHallTableManage binds a UIPlane and refreshes the count. Most
 * toggle and dropdown handlers follow one sequence: save the table data, destroy the desk items
 * under FindUIObject.thingElement, change the working set on
 * CloseRegionManager.Instance.hallLayout, then add a UI item for each CRThing in tableWorkingList
 * and show how many there are. The generate button places tables inside the bound plane through
 * AutoCalculationPos. isListen mutes the handlers while SetInitBestToggle rebuilds the dropdown.
 */
using DG.Tweening;
using FenvoVan;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TableGenerateManage : MonoBehaviour
    {
        private Toggle caseToggle1;
        private Toggle caseToggle2;
        private Text tableNumText;
        private UI2DRange tableNumRange;
        private UI2DRange hSpaceRange;
        private UI2DRange vSpaceRange;
        private Button generateBut;
        private UIPlane currPlane;


        private Dropdown tableDrop;
        /// <summary>
        /// Holds the same entries as tableDrop.options, in the same order. Entries 0 and 1 are the
        /// fixed best and max modes, and the last entry is the add action. Any entries between them
        /// are extra groups, and an entry's position minus 2 gives its group index.
        /// </summary>
        List<string> dropList = new List<string>();
        /// <summary>
        /// Starts false and stays false until SetInitBestToggle has run once. Until then, toggle
        /// and dropdown events do nothing.
        /// </summary>
        private bool isListen;


        private Button deleteTableBut;


        /// <summary>
        /// Each control is found by a fixed hierarchy path. If a path is missing, Find returns null
        /// and the chained GetComponent call throws.
        /// </summary>
        public void InitData()
        {
            caseToggle1 = transform.Find("Case/Node/Case1").GetComponent<Toggle>();
            caseToggle2 = transform.Find("Case/Node/Case2").GetComponent<Toggle>();
            tableNumText = transform.Find("Num/Node/Num").GetComponent<Text>();
            tableNumRange = transform.Find("TableNum").GetComponent<UI2DRange>();
            hSpaceRange = transform.Find("XLength").GetComponent<UI2DRange>();
            vSpaceRange = transform.Find("YWidth").GetComponent<UI2DRange>();
            generateBut = transform.Find("Generate/Node/Generate").GetComponent<Button>();

            caseToggle1.onValueChanged.AddListener(OnCase1Change);
            caseToggle2.onValueChanged.AddListener(OnCase2Change);
            generateBut.onClick.AddListener(OnButtonClick);


            tableDrop = transform.Find("TableType/Dropdown").GetComponent<Dropdown>();
            dropList.Add("最优桌数 ");
            dropList.Add("最大桌数 ");
            dropList.Add("添加");

            for (int i = 0; i < dropList.Count; i++)
            {
                tableDrop.options.Add(new Dropdown.OptionData(dropList[i]));
            }
            tableDrop.onValueChanged.AddListener(OnDropDownEvent);
            // isListen is still false here, so this selection does not switch any tables.
            tableDrop.value = 0;
            tableDrop.captionText.text = tableDrop.options[tableDrop.value].text;


            deleteTableBut = transform.Find("Generate/Node/Delete").GetComponent<Button>();
            deleteTableBut.onClick.AddListener(OnDeleteTableEvent);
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
            generateBut.onClick.RemoveListener(OnButtonClick);
            tableDrop.onValueChanged.RemoveListener(OnDropDownEvent);
            deleteTableBut.onClick.RemoveListener(OnDeleteTableEvent);
        }
        /// <summary>
        /// Counts the direct children of thingElement whose UIThingElement is a guest desk or a
        /// main desk. For example, two guest desks, one main desk and one wall give 3. It then
        /// rebuilds the dropdown with isInit false, so the selection follows the layout's current
        /// mode.
        /// </summary>
        public void GetCurrentTableNum()
        {
            #region 获取生成桌子个数
            int count = 0;
            for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
            {
                Transform trans = FindUIObject.thingElement.GetChild(i);
                UIThingElement element = trans.GetComponent<UIThingElement>();
                if (element)
                {
                    if (element.elementType == UIThingElement.ElementType.GuestDesk || element.elementType == UIThingElement.ElementType.MainDesk)
                    {
                        count++;
                    }
                }
            }
            tableNumText.text = count.ToString();
            SetInitBestToggle(false);
            #endregion

        }

        public void ShowHallTableManage(UIPlane uIPlane)
        {
            this.currPlane = uIPlane;
            GetCurrentTableNum();

        }

        /// <summary>
        /// Rebuilds both lists from GetTableExGroupNum. The first two counts are appended to the
        /// fixed labels, and each further count becomes an entry inserted before the add entry. For
        /// example, counts 12, 15 and 9 give four options: the two fixed labels ending in 12 and
        /// 15, a "9桌" entry, then the add entry.
        /// </summary>
        public void SetInitBestToggle(bool isInit = true)
        {
            // Mutes the handlers so the options rebuild and the value change below do not trigger
            // a table switch.
            isListen = false;
          
            tableDrop.options.Clear();
            dropList.Clear();
            dropList.Add("最优桌数 ");
            dropList.Add("最大桌数 ");
            dropList.Add("添加");
            // If fewer than two counts come back, the fixed entries keep their bare labels.
            List<int> infolist = CloseRegionManager.Instance.hallLayout.GetTableExGroupNum();
            for (int i = 0; i < infolist.Count; i++)
            {
                if (i == 0 || i == 1)
                {
                    dropList[i] += infolist[i] + "桌";
                }
                else
                {
                    dropList.Insert(dropList.Count - 1, infolist[i] + "桌");
                }
            }
            for (int i = 0; i < dropList.Count; i++)
            {
                tableDrop.options.Add(new Dropdown.OptionData(dropList[i]));
            }

            if (isInit)
            {
                tableDrop.value = 0;
            }
            else if (CloseRegionManager.Instance.hallLayout.tableWorkingMode == 0 || CloseRegionManager.Instance.hallLayout.tableWorkingMode == 1)
            {

                if (CloseRegionManager.Instance.hallLayout.tableWorkingMode == 0)
                {
                    tableDrop.value = 0;
                }
                else
                {
                    tableDrop.value = 1;
                }
            }
            else
            {
                // Any mode other than 0 or 1 maps to an extra group. For example,
                // tableExWorkingIndex 1 selects option 3.
                tableDrop.value = CloseRegionManager.Instance.hallLayout.tableExWorkingIndex + 2;
            }
            tableDrop.captionText.text = tableDrop.options[tableDrop.value].text;
            OperationControll.SortBestTable();
            
            isListen = true;


        }


        #region textToogleEvent
        /// <summary>
        /// When the toggle turns on, runs the same best-set switch as ChangeBestTable. Turning it
        /// off does nothing.
        /// </summary>
        public void OnCase1Change(bool value)
        {
            if (!isListen)
                return;

            if (value)
            {
                {
                    CloseRegionManager.Instance.hallLayout.SwitchWorkingTable(true, false);

                    OperationControll.SaveTableData();
                    AutoCalculationPos.DestroyDeskItem(FindUIObject.thingElement);

                    List<CRThing> tableList = CloseRegionManager.Instance.hallLayout.tableWorkingList;
                    for (int i = 0; i < tableList.Count; i++)
                    {
                        PointLineManage.UIThingEvent(tableList[i], CREventType.Add);
                    }
                    tableNumText.text = tableList.Count.ToString();
                }
            }
        }

        /// <summary>
        /// Switches to the best set with SwitchWorkingTable(true, false). The UI items are cleared
        /// and then rebuilt, so the panel shows only the newly active set.
        /// </summary>
        private void ChangeBestTable()
        {
            CloseRegionManager.Instance.hallLayout.SwitchWorkingTable(true, false);

            OperationControll.SaveTableData();
            AutoCalculationPos.DestroyDeskItem(FindUIObject.thingElement);

            List<CRThing> tableList = CloseRegionManager.Instance.hallLayout.tableWorkingList;
            for (int i = 0; i < tableList.Count; i++)
            {
                PointLineManage.UIThingEvent(tableList[i], CREventType.Add);
            }
            tableNumText.text = tableList.Count.ToString();
        }
        /// <summary>
        /// Same sequence as ChangeBestTable, but switches to the max set with
        /// SwitchWorkingTable(false, true).
        /// </summary>
        private void ChangeMaxTable()
        {
            CloseRegionManager.Instance.hallLayout.SwitchWorkingTable(false, true);

            OperationControll.SaveTableData();
            AutoCalculationPos.DestroyDeskItem(FindUIObject.thingElement);

            List<CRThing> tableList = CloseRegionManager.Instance.hallLayout.tableWorkingList;
            for (int i = 0; i < tableList.Count; i++)
            {
                PointLineManage.UIThingEvent(tableList[i], CREventType.Add);
            }
            tableNumText.text = tableList.Count.ToString();
        }


        /// <summary>
        /// When the toggle turns on, runs the same switch as ChangeMaxTable. Turning it off does
        /// nothing.
        /// </summary>
        public void OnCase2Change(bool value)
        {
            if (!isListen)
                return;

            if (value)
            {
                {
                    CloseRegionManager.Instance.hallLayout.SwitchWorkingTable(false, true);

                    OperationControll.SaveTableData();
                    AutoCalculationPos.DestroyDeskItem(FindUIObject.thingElement);

                    List<CRThing> tableList = CloseRegionManager.Instance.hallLayout.tableWorkingList;
                    for (int i = 0; i < tableList.Count; i++)
                    {
                        PointLineManage.UIThingEvent(tableList[i], CREventType.Add);
                    }
                    tableNumText.text = tableList.Count.ToString();
                }
            }
        }

        /// <summary>
        /// Does nothing until ShowHallTableManage has bound a plane. It uses the first thingElement
        /// child whose elementType has integer value 0 as the parent. If no such child exists,
        /// parentTrans is passed on as null.
        /// </summary>
        public void OnButtonClick()
        {
            #region 生成桌子
            if (currPlane != null)
            {
                RectTransform parentTrans = null;

                for (int i = 0; i < FindUIObject.thingElement.childCount; i++)
                {
                    UIThingElement element = FindUIObject.thingElement.GetChild(i).GetComponent<UIThingElement>();
                    if (element)
                    {
                        if ((int)element.elementType == 0)//否则是根据背景墙
                        {
                            parentTrans = element.GetComponent<RectTransform>();
                            break;
                        }
                    }
                }

                Vector2 minPos = currPlane.GetMinPosOfPolgonBox();
                Vector2 maxPos = currPlane.GetMaxPosOfPolgonBox();
                List<Vector2> pointList = currPlane.GetVectorWithUIPlane();
                AutoCalculationPos calculationPos = FindUIObject.uiRoot.GetComponent<AutoCalculationPos>();
                // itemWidth and itemHeight are static fields, so they are set on the type rather
                // than on calculationPos. The spacing inputs are scaled by narrowConversion.
                AutoCalculationPos.itemWidth = this.hSpaceRange.GetSliderValue() * PointLineManage.narrowConversion;
                AutoCalculationPos.itemHeight = this.vSpaceRange.GetSliderValue() * PointLineManage.narrowConversion;
                // GetSliderValue parses the input text, and the cast truncates it. For example,
                // 7.9 gives 7 tables.
                int tableNum = (int)tableNumRange.GetSliderValue();

                calculationPos.CalculatePos(FindUIObject.thingElement, minPos, maxPos, pointList, tableNum, parentTrans, true);

                GetCurrentTableNum();
            }
            #endregion
        }

        /// <summary>
        /// Value 0 selects the best set, value 1 the max set, and the last value adds a group. Any
        /// value in between selects group value minus 2; for example, with five options, value 3
        /// selects group 1. Out-of-range values are only logged. SortBestTable runs after every
        /// in-range branch, including the add branch.
        /// </summary>
        public void OnDropDownEvent(int value)
        {
            if (!isListen)
                return;

            if (value >= 0 && value < dropList.Count)
            {
                if (value == 0)
                {
                    ChangeBestTable();
                }
                else if (value == 1)
                {
                    ChangeMaxTable();
                }
                else if (value == dropList.Count - 1)
                {
                    AddTableEvent();
                }
                else
                {
                    OperationControll.SaveTableData();
                    AutoCalculationPos.DestroyDeskItem(FindUIObject.thingElement);
                    CloseRegionManager.Instance.hallLayout.SwitchWorkingTable(false, false, value - 2);
                    List<CRThing> tableList = CloseRegionManager.Instance.hallLayout.tableWorkingList;
                    for (int i = 0; i < tableList.Count; i++)
                    {
                        PointLineManage.UIThingEvent(tableList[i], CREventType.Add);
                    }
                    tableNumText.text = tableList.Count.ToString();
                }
                OperationControll.SortBestTable();
            }
            else
            {
                Debug.Log("drop index is out. value = " + value);
            }
        }

        /// <summary>
        /// In modes 0 and 1, shows a tip saying those entries cannot be deleted. In mode 2, removes
        /// the active extra group. Any other mode does nothing. The option position is
        /// tableExWorkingIndex + 2; for example, working index 0 removes group 0 and option 2 from
        /// both lists.
        /// </summary>
        public void OnDeleteTableEvent()
        {
            if (CloseRegionManager.Instance.hallLayout.tableWorkingMode == 0 || CloseRegionManager.Instance.hallLayout.tableWorkingMode == 1)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("最优桌数、最多桌数、添加是不能被删除的");
            }
            else if (CloseRegionManager.Instance.hallLayout.tableWorkingMode == 2)
            {
                int index = CloseRegionManager.Instance.hallLayout.tableExWorkingIndex + 2;
                // Positions 0, 1 and the last one are not extra groups, so nothing is removed for
                // them.
                if (index == 0 || index == 1 || index == dropList.Count - 1)
                {

                }
                else
                {
                    index -= 2;
                    CloseRegionManager.Instance.hallLayout.DeleteTableExGroup(index);
                    dropList.RemoveAt(index + 2);
                    tableDrop.options.RemoveAt(index + 2);
                    FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("删除成功");
                    // With isListen true, a changed value fires OnDropDownEvent(0), which switches
                    // back to the best set.
                    tableDrop.value = 0;

                }

            }
        }

        /// <summary>
        /// Creates a group with AddTableEvent, makes it the working set and shows its table count.
        /// The new option takes the position where the add entry was before the insert; for
        /// example, four options become five and index 3 is the new group.
        /// </summary>
        private void AddTableEvent()
        {
            OperationControll.SaveTableData();
            AutoCalculationPos.DestroyDeskItem(FindUIObject.thingElement);
            int index = CloseRegionManager.Instance.hallLayout.AddTableExGroup();
            CloseRegionManager.Instance.hallLayout.SwitchWorkingTable(false, false, index);
            // The new entry goes into both lists at the same position so they stay aligned.
            dropList.Insert(dropList.Count - 1, "0桌");
            tableDrop.options.Insert(tableDrop.options.Count - 1, new Dropdown.OptionData("0桌"));

            List<CRThing> tableList = CloseRegionManager.Instance.hallLayout.tableWorkingList;
            tableNumText.text = tableList.Count.ToString();
            tableDrop.value = tableDrop.options.Count - 2;
            tableDrop.captionText.text = tableDrop.options[tableDrop.value].text;
        }

        #endregion

    }
