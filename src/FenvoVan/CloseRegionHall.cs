/*
 * Holds an editable hall plan on top of CloseRegionBase: free-standing things such as stages,
 * pillars, doors and decorations, several alternative table layouts, and the placement of an
 * optional 3D hall model. The anchor add and delete methods fire the thing event to registered
 * listeners and mark the plan edited. SaveToXml and LoadFromXml write and rebuild the whole plan,
 * including per-wall and per-region decorations. SaveTableToJson and LoadTableFromJson move the
 * table layouts through a separate JSON file. SaveToSlice and LoadFromSlice capture and restore
 * state for undo, and SplitRegionToRectangles breaks an axis-aligned region into covering
 * rectangles. Single-table edits go through one working list chosen by the working mode: 0 for the
 * best list, 1 for the max list, 2 for an extra group picked by index.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.IO;
using System.Xml;

using LitJson;

namespace FenvoVan
{
	/// <summary>
	/// Field initialisers create every list up front. The only reassignments of m_TableList and
	/// m_TableMaxList happen in LoadTableFromJson, so any reference to those lists taken earlier
	/// stops tracking them after that call.
	/// </summary>
	public class CloseRegionHall : CloseRegionBase
	{
        //
        // define
        //

        public delegate void CRThingEventHandler(CRThing thing, CREventType type);
        
        public CloseRegionHall() : base(false) { }

        ////////////////////////////// basic functions ////////////////////////////////////////////
        //
        // basic functions
        //

        //
        // thing
        //

        List<CRThing> m_ThingList = new List<CRThing>();
        /// <summary>
        /// Returns the live list rather than a copy. Callers that add or remove through it bypass
        /// the thing event and the edited flag that AddThingAnchor and DeleteThing apply.
        /// </summary>
        public List<CRThing> thingList {
            get { return m_ThingList; }
        }

        //
        // data version
        //

        int m_Version;
        public int DataVersion {
            get { return m_Version; }
            set { this.m_Version = value; }
        }
        /// <summary>
        /// True only when the version read from the Version element by LoadFromXml is strictly
        /// above MyGlobal.DATA_Version; an equal version returns false.
        /// </summary>
        public bool IsHigherVersion()
        {
            if (m_Version > MyGlobal.DATA_Version)
                return true;
            return false;
        }

        //
        // table
        //

        int m_TableWorkingMode;
        /// <summary>
        /// Changed only by SwitchWorkingTable, ClearAllTables and LoadFromSlice. Value 1 selects
        /// m_TableMaxList, 2 selects the extra group at m_TableExWorkingIdx, and any other value
        /// selects m_TableList.
        /// </summary>
        public int tableWorkingMode {
            get { return m_TableWorkingMode; }
        }

        /// <summary>
        /// Index into m_TableExListGroup, read only in mode 2. AddTableExGroup moves it to the new
        /// group and DeleteAllTableExGroup resets it to 0. DeleteTableExGroup leaves it unchanged,
        /// so after a removal it may name the following group or lie past the end.
        /// </summary>
        int m_TableExWorkingIdx;
        public int tableExWorkingIndex {
            get { return m_TableExWorkingIdx; }
        }
        public int tableExGroupCount {
            get { return m_TableExListGroup.Count; }
        }
        
        /// <summary>
        /// Three homes for table layouts: m_TableList is the best layout, m_TableMaxList the
        /// largest, and m_TableExListGroup any number of extra layouts. Only the first two are
        /// written to XML; all of them go into the JSON table file, and LoadTableFromJson can
        /// promote an extra group into the best or max slot.
        /// </summary>
        List<CRThing> m_TableList = new List<CRThing>();
        List<CRThing> m_TableMaxList = new List<CRThing>();
        List<List<CRThing>> m_TableExListGroup = new List<List<CRThing>>();

        /// <summary>
        /// Resolved again on each read, so switching mode takes effect immediately. In mode 2 the
        /// getter itself adds an empty group when none exists, which means a first read with index
        /// 0 returns that new group. When groups exist but the index is at or past Count, it
        /// returns null.
        /// </summary>
        public List<CRThing> tableWorkingList {
            get {
                List<CRThing> retList = (m_TableWorkingMode == 1) ? m_TableMaxList : m_TableList;
                if (m_TableWorkingMode == 2) {
                    if (m_TableExListGroup.Count == 0) {
                        m_TableExListGroup.Add(new List<CRThing>());
                    }
                    // Callers in mode 2 may receive null, so each caller here checks it.
                    retList = (m_TableExListGroup.Count > m_TableExWorkingIdx) ? m_TableExListGroup [m_TableExWorkingIdx] : null;
                }
                return retList;
            }
        }

        /// <summary>
        /// Clears the best and max lists in place and drops every extra group. Mode and extra index
        /// go back to 0, so the next tableWorkingList read returns the now empty best list.
        /// </summary>
        public void ClearAllTables() {
            DeleteAllTableExGroup ();

            m_TableList.Clear ();
            m_TableMaxList.Clear ();
            m_TableWorkingMode = 0;
        }

        //
        // house style list
        //

        List<string> m_houseStyleList = new List<string>();
        /// <summary>
        /// Rebuilt from scratch by each SaveToXml call, so it holds the styles of the last save.
        /// Each entry carries a prefix telling where it came from: LW_, RT_, RF_, TP_ or TD_.
        /// </summary>
        public List<string> houseStyleList {
            get { return m_houseStyleList; }
        }

        //
        // painting image size
        //

        public Vector2 paintingImageSize = Vector2.zero;

        //
        // decorate area
        //

        WeddingArea m_decorateArea = null;
        public WeddingArea decorateArea {
            get { return m_decorateArea; }
            set { m_decorateArea = value; }
        }
        /// <summary>
        /// Null when no decorate area is set; otherwise the decorate area's parent thing, cast to
        /// WeddingArea.
        /// </summary>
        public WeddingArea caseRootArea {
            get { return m_decorateArea == null ? null : (WeddingArea)m_decorateArea.ParentThing; }
        }

        //
        // hall model
        //
        public RDHallItem hallItem;

        string m_hallModelId = string.Empty;

        public string usingHallModelId {
            get { return m_hallModelId; }
            set { m_hallModelId = value; }
        }
        /// <summary>
        /// Any non-empty model id counts as using a hall model. This single test decides whether
        /// LayoutHall is saved, whether the final layout transform applies the user offset and
        /// rotation, and the default of isShowLayout3D.
        /// </summary>
        public bool IsUsingHallModel() {
            return !string.IsNullOrEmpty (m_hallModelId);
        }

        float m_layoutRotateY = 0.0f;

        public float layoutRotateY {
            get { return m_layoutRotateY;  }
            set { m_layoutRotateY = value; }
        }

        Vector3 m_layoutOffsetPos = Vector3.zero;

        public Vector3 layoutOffsetPosition {
            get { return m_layoutOffsetPos; }
            set { m_layoutOffsetPos = value; }
        }

        /// <summary>
        /// Scales the stored offset by 0.001 and subtracts the base layoutCenter3D. Example: offset
        /// (2000, 0, -500) with centre (1, 0, 1) gives (2 - 1, 0, -0.5 - 1) = (1, 0, -1.5).
        /// </summary>
        public Vector3 layoutPosition3D {
            get { return m_layoutOffsetPos * 0.001f - layoutCenter3D; }
        }

        bool m_showLayoutWithHallModel = false;
        /// <summary>
        /// With no hall model the layout always counts as shown and the stored flag is ignored;
        /// with a model it follows the flag, which ClearAll resets to false. The setter stores the
        /// flag even without a model, so it takes effect once a model id is assigned.
        /// </summary>
        public bool isShowLayout3D {
            get {
                // default setting is true
                return string.IsNullOrEmpty (m_hallModelId) || m_showLayoutWithHallModel;
            }
            set {
                m_showLayoutWithHallModel = value;
            }
        }

        /// <summary>
        /// In preview mode, or without a hall model, the layout is only recentred by
        /// -layoutCenter3D. Otherwise the scaled offset from layoutPosition3D is used. Example:
        /// centre (5, 0, 3), offset (2000, 0, 0), model set, not previewing: (2, 0, 0) - (5, 0, 3)
        /// = (-3, 0, -3).
        /// </summary>
        public Vector3 GetLayoutFinalPosition() {
            Vector3 finalPosition = -layoutCenter3D;
            if (IsUsingHallModel () && !isPreviewMode) {
                finalPosition = layoutPosition3D;
            }
            return finalPosition;
        }
        /// <summary>
        /// Follows the same rule as the position: the stored rotation applies only with a hall
        /// model outside preview, and is 0 otherwise.
        /// </summary>
        public float GetLayoutFinalRotateY() {
            float finalRotateY = 0.0f;
            if (IsUsingHallModel () && !isPreviewMode) {
                finalRotateY = layoutRotateY;
            }
            return finalRotateY;
        }
        /// <summary>
        /// Public flag read by both GetLayoutFinal methods and by PrepareFor3DHall; ClearAll resets
        /// it to false.
        /// </summary>
        public bool isPreviewMode = false;

        string m_hallModelName = string.Empty;
        public string hallModelName {
            get { return m_hallModelName; }
            set { m_hallModelName = value; }
        }

        string m_hallModelCover = string.Empty;
        public string hallModelCover {
            get { return m_hallModelCover; }
            set { m_hallModelCover = value; }
        }

        string m_hallModelAssetFile = string.Empty;
        public string hallModelAssetFile {
            get { return m_hallModelAssetFile; }
            set { m_hallModelAssetFile = value; }
        }

        string m_hallModelAssetFileLm = string.Empty;
        public string hallModelAssetFileLm {
            get { return m_hallModelAssetFileLm; }
            set { m_hallModelAssetFileLm = value; }
        }

        //
        // ThingEvent function
        //

        event CRThingEventHandler m_ThingEvent;
        /// <summary>
        /// Every event raised from this class uses CREventType.Add, for anchors created here when
        /// an event is requested. The name argument is used only in the log line.
        /// </summary>
        public void RegisterThingEvent(CRThingEventHandler handler, string name)
        {
            m_ThingEvent += handler;
            Debug.Log("[+] Hall Thing Event: " + name);
        }
        /// <summary>
        /// Removing a handler that was never added leaves the event unchanged, as with any C#
        /// event.
        /// </summary>
        public void UnregisterThingEvent(CRThingEventHandler handler, string name)
        {
            m_ThingEvent -= handler;
            Debug.Log("[-] Hall Thing Event: " + name);
        }
        /// <summary>
        /// The null test is needed because invoking an event with no subscribers would throw.
        /// </summary>
        void DoThingEvent(CRThing thing, CREventType type)
        {
            if (m_ThingEvent != null) {
                m_ThingEvent (thing, type);
            }
        }
        
        //
        // load and save file
        //

        // clear all
        public void ClearAll(bool bClearDecorate = true)
        {
            // Resets the base geometry, the things, all table lists, the style list and the hall
            // model id, name, cover and placement. The hall model asset file fields and hallItem
            // are left as they are. LoadFromSlice passes false, so an undo step keeps the decorate
            // area's things.
            ClearBase();

            m_ThingList.Clear();

            ClearAllTables();

            m_houseStyleList.Clear();

            paintingImageSize = Vector2.zero;
            m_hallModelId = string.Empty;
            m_hallModelName = string.Empty;
            m_hallModelCover = string.Empty;
            m_layoutOffsetPos = Vector3.zero;
            m_layoutRotateY = 0.0f;
            m_showLayoutWithHallModel = false;
            isPreviewMode = false;

            if (bClearDecorate && m_decorateArea != null)
            {
                m_decorateArea.ClearThings (true);
            }
        }

        // from edit
        public bool PrepareFor3DHall()
        {
            // get hall bound
            CalculateHallBound ();

            // The hall bound is recalculated in every case. Only when the layout is to appear in
            // 3D, or in preview, does it reset each thing's tempNum to 2 and drawNum to 0 and
            // return true. Otherwise it returns false and leaves the things untouched.
            if (isShowLayout3D || isPreviewMode) {
                ThingObject doorRootObj = Hall3D.door3DRoot.GetComponent<ThingObject> ();
                foreach (CRThing thing in m_ThingList) {
                    thing.tempNum = 2;
                    thing.drawNum = 0;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads the door under parent. On success it records the door once in hallItem.thingList
        /// under the door item's id, copying name, file, raw and category fields into a new
        /// RDThingAsset; a later load of the same id keeps the first record. hallItem is
        /// dereferenced whenever the load succeeds.
        /// </summary>
        public ThingObject LoadDoor3DThing(RDThingItem doorItem, ThingObject parent)
        {
            ThingObject doorThingObj = ThingManager.LoadThing (doorItem, parent);
            if (doorThingObj != null &&! hallItem.thingList.ContainsKey (doorItem.id)) {
                RDThingAsset theAsset = new RDThingAsset (false);
                theAsset.name = doorItem.name;
                theAsset.xml_file = doorItem.xml_file;
                theAsset.raw_id = doorItem.raw_id;
                theAsset.raw_name = doorItem.raw_name;
                theAsset.asset_file = doorItem.asset_file;
                theAsset.category_id = doorItem.category_id;
                hallItem.thingList.Add(doorItem.id, theAsset);
            }
            return doorThingObj;
        }

        // get wall style
        public string GetWallDecoStyle(CRPoint p1, CRPoint p2, out int wallType)
        {
            // Uses the first wall whose endpoints include both p1 and p2, then picks which face's
            // style to return. If either style is empty the other is returned as is, possibly
            // empty. With both set, direction decides: a horizontal wall walked from x=3000 to x=0
            // (p1.x > p2.x) yields decoStyle, and from 0 to 3000 yields decoStyle2. Vertical walls
            // compare y the same way. When no wall matches, wallType stays 0 and the result is
            // empty.
            string wallStyle = string.Empty;
            wallType = 0;
            CRLine theLine = null;
            foreach (CRLine line in this.m_LineList) {
                if (line.HasPoint (p1) && line.HasPoint (p2)) {
                    theLine = line;
                    break;
                }
            }
            if (theLine != null) {
                if (string.IsNullOrEmpty (theLine.decoStyle) || string.IsNullOrEmpty (theLine.decoStyle2)) {
                    wallStyle = string.IsNullOrEmpty (theLine.decoStyle) ? theLine.decoStyle2 : theLine.decoStyle;
                } else {
                    if (theLine.IsHorizontal ()) {
                        if (p1.x > p2.x) 
                            wallStyle = theLine.decoStyle;
                        else
                            wallStyle = theLine.decoStyle2;
                    } else {
                        if (p1.y > p2.y) 
                            wallStyle = theLine.decoStyle;
                        else
                            wallStyle = theLine.decoStyle2;
                    }
                }
                wallType = theLine.wallType;
            }
            return wallStyle;
        }
        public CRDecorate GetWallDecorate(CRPoint p1, CRPoint p2) {
            CRDecorate decorateMat = null;
            return decorateMat;
        }

        // add a anchor thing
        public CRThing AddThingAnchor(CRThingType type, float x, float y, float rotateAngle, Vector2 scale, float size = 0.0f, bool doEvent = false, bool setEdit = true)
		{
			// Appends to the end of the list, so list order is creation order and becomes the T_1,
			// T_2 ... numbering in SaveToXml. LoadFromXml and LoadFromSlice pass doEvent and
			// setEdit as false, fill in the remaining fields, and then raise the Add event
			// themselves.
			CRThing t = new CRThing (type, x, y, rotateAngle, scale, size);
            m_ThingList.Add(t);
            if (doEvent)
                DoThingEvent(t, CREventType.Add);
            if (setEdit)
                SetEdited(true);
            return t;
        }
        // delete a thing
        public bool DeleteThing(CRThing thing, bool setEdit = true)
        {
            // The 3D object is destroyed before the thing is removed. thingId is read before
            // DestroyThing and written back afterwards, so the id kept on the thing survives
            // whatever the destroy call does. The edited flag is raised only when the thing was in
            // the list, and deletions raise no thing event.
            if (thing.thing3d != null)
            {
                string tid = thing.thingId;
				ThingManager.DestroyThing(thing.thing3d);
                thing.thing3d = null;
                thing.thingId = tid;
            }
            bool ret = m_ThingList.Remove(thing);
            if (ret && setEdit)
                SetEdited(true);
            return ret;
        }
        // clear all things
        public void ClearAllThings(bool setEdit = true)
        {
            // Tables are cleared every time, but the edited flag is raised only when there were
            // non-table things to remove. A hall holding only tables is therefore left unedited.
            ClearAllTables();
            if (m_ThingList.Count > 0)
            {
                m_ThingList.Clear();
                if (setEdit)
                    SetEdited(true);
            }
        }

        // add a TableEx group
        public int AddTableExGroup()
        {
            // Appends an empty group, makes it the working index and returns that index. The
            // working mode is unchanged, so unless it is already 2, SwitchWorkingTable(false,
            // false, idx) is still needed before tableWorkingList returns the new group.
            List<CRThing> lt = new List<CRThing>();
            m_TableExListGroup.Add(lt);
            this.m_TableExWorkingIdx = m_TableExListGroup.Count - 1;
            return this.m_TableExWorkingIdx;
        }
        // delete a TableEx group
        public bool DeleteTableExGroup(int idx)
        {
            // An out-of-range index returns false and changes nothing; a valid one shifts the
            // later groups down by one.
            if (idx >= 0 && idx < m_TableExListGroup.Count) {
                m_TableExListGroup.RemoveAt (idx);
                return true;
            }
            return false;
        }
        // delete all TableEx group
        public void DeleteAllTableExGroup()
        {
            // The index returns to 0 so that a later mode-2 read of tableWorkingList creates and
            // returns a fresh first group.
            m_TableExListGroup.Clear ();
            this.m_TableExWorkingIdx = 0;
        }
        
        // get TableEx num for mutil-group
        public List<int> GetTableExGroupNum(bool includeBestMax = true)
        {
            // With includeBestMax, the first two entries are the best and max counts and extra
            // groups start at index 2; without it, entry k is the count of group k. Example: best
            // 20, max 30 and groups of 25 and 18 give [20, 30, 25, 18], or [25, 18].
            List<int> retList = new List<int> ();
            if (includeBestMax) {
                retList.Add (m_TableList.Count);
                retList.Add (m_TableMaxList.Count);
            }
            foreach (List<CRThing> ltr in m_TableExListGroup) {
                retList.Add (ltr.Count);
            }
            return retList;
        }
        // switch working list
        public bool SwitchWorkingTable(bool bBestMode, bool bMaxMode, int tableExIdx = 0)
        {
            // bBestMode takes priority over bMaxMode. An out-of-range extra index returns false
            // and leaves both mode and index untouched, so the previous working list stays in
            // effect.
            bool ret = true;
            if (bBestMode) {
                m_TableWorkingMode = 0;
            } else if (bMaxMode) {
                m_TableWorkingMode = 1;
            } else {
                if (tableExIdx >= 0 && tableExIdx < m_TableExListGroup.Count) {
                    m_TableWorkingMode = 2;
                    m_TableExWorkingIdx = tableExIdx;
                } else {
                    ret = false;
                }
            }
            return ret;
        }

        // add a WorkingTable anchor
        public CRThing AddWorkingTableAnchor(float x, float y, bool bMainTable, int number = 0, bool doEvent = false, bool setEdit = true)
        {
            // Goes through tableWorkingList, so in mode 2 with no groups this call also creates
            // the first group.
            List<CRThing> workingTableList = tableWorkingList;
            CRThing doorT = AddTableAnchor (workingTableList, x, y, bMainTable, number, doEvent, setEdit);
            return doorT;
        }
        private CRThing AddTableAnchor(List<CRThing> theTableList, float x, float y, bool bMainTable, int number = 0, bool doEvent = false, bool setEdit = true)
        {
            if (theTableList == null)
                return null;
            // Main tables go to the front with no number assigned here. A guest with number <= 0
            // gets Count + 1 and is appended, and a main table in the list counts too: [Main, G1,
            // G2] gives the new guest number 4. A positive number places the guest before the
            // first entry with a larger number: numbers [1, 2, 5] and number 3 put it at index 2.
            // Entries with an equal number stay ahead of it.
            CRThing t = new CRThing (bMainTable ? CRThingType.MainTable : CRThingType.GuestTable, x, y, 0, Vector2.one, 0);
            if (bMainTable)
                theTableList.Insert(0, t);
            else {
                if (number <= 0) {
                    t.number = theTableList.Count + 1;
                    theTableList.Add (t);
                } else {
                    t.number = number;
                    int idx = theTableList.Count;
                    for (int i = 0; i < theTableList.Count; i++) {
                        if ( theTableList[i].number > number ) {
                            idx = i;
                            break;
                        }
                    }
                    theTableList.Insert(idx, t);
                }
            }
            if (doEvent)
                DoThingEvent(t, CREventType.Add);
            if (setEdit)
                SetEdited(true);
            return t;
        }
        // delete a WorkingTable anchor
        public bool DeleteWorkingTable(CRThing thing, bool setEdit = true)
        {
            // Removes only from the current working list; a table held in another layout is not
            // found, and false is returned. Unlike DeleteThing, it neither destroys a 3D object
            // nor raises an event.
            List<CRThing> workingTableList = tableWorkingList;
            bool ret = workingTableList != null && workingTableList.Remove(thing);
            if (ret && setEdit)
                SetEdited(true);
            return ret;
        }
        // clear a WorkingTable
        public void ClearWorkingTableGroup()
        {
            // Empties the working list in place without raising the edited flag or any event.
            List<CRThing> workingTableList = tableWorkingList;
            if (workingTableList != null)
                workingTableList.Clear();
        }
        // get match table group
        public List<CRThing> GetMatchTableGroup(int tableNum = 0)
        {
            // Picks the layout for a wanted table count. It starts from the best list and moves to
            // the max list when that list is longer and the best list is empty or shorter than
            // tableNum. If the pick is empty, or tableNum > 0 and its count differs, it scans the
            // extra groups in stored order. With tableNum 0 it takes the first non-empty group;
            // otherwise it takes the first group whose count is at least tableNum and below
            // bestNum.
            List<CRThing> retlt = m_TableList;
            if (m_TableMaxList.Count > retlt.Count) {
                if (retlt.Count == 0 || retlt.Count < tableNum) {
                    retlt = m_TableMaxList;
                }
            }
            if (retlt.Count == 0 || (tableNum > 0 && retlt.Count != tableNum)) {
                // bestNum bounds the scan. When the current pick already has at least tableNum
                // tables, only strictly smaller groups can replace it; otherwise the +1000 lets
                // almost any large-enough group win. Example: best 20, max 30, tableNum 25 picks
                // max (20 < 25), sets bestNum to 30, and the first group with 25 to 29 tables
                // wins. With no such group the 30-table list is returned. When nothing fits, the
                // current pick is returned even if it is short of tableNum.
                int bestNum = (retlt.Count >= tableNum) ? retlt.Count : tableNum + 1000;
                foreach (List<CRThing> ltr in m_TableExListGroup) {
                    if (tableNum == 0) {
                        if (ltr.Count > 0) {
                            retlt = ltr;
                            break;
                        }
                    } else if (ltr.Count < bestNum && ltr.Count >= tableNum) {
                        retlt = ltr;
                        break;
                    }
                }
            }
            return retlt;
        }
        // get max table num
        public int GetMaxTableNum()
        {
            // Returns the largest table count across the best list, the max list and every extra
            // group; 0 when all are empty.
            int retNum = m_TableList.Count;
            if (m_TableMaxList.Count > retNum) {
                retNum = m_TableMaxList.Count;
            }
            foreach (List<CRThing> ltr in m_TableExListGroup) {
                if (ltr.Count > retNum) {
                    retNum = ltr.Count;
                }
            }
            return retNum;
        }

        // find anchor by type
        public CRThing GetThingAnchor(CRThingType thingType)
        {
            CRThing findT = null;
            // Table types are searched only in the current working list, and every other type in
            // the thing list. The first match in list order is returned, which for MainTable is
            // the one most recently inserted at the front by AddTableAnchor.
            if (thingType == CRThingType.MainTable || thingType == CRThingType.GuestTable) {
                List<CRThing> workingTableList = tableWorkingList;
                if (workingTableList == null)
                    return null;
                foreach (CRThing thing in workingTableList) {
                    if (thing.type == thingType) {
                        findT = thing;
                        break;
                    }
                }
            } else {
                foreach (CRThing thing in thingList) {
                    if (thing.type == thingType) {
                        findT = thing;
                        break;
                    }
                }
            }
            return findT;
        }

        //
        /////////////////////////////// xml data functions  /////////////////////////////////////

        //
        // save file
        //
        
        // save hall layout data
        public bool SaveToXml(XmlDocument xmlDoc, XmlElement root)
        {
            // The style list is emptied first because this save rebuilds it from the walls,
            // regions and things written below. Elements go into root in the order HallPlan,
            // HallDeco, ThingPlan. LoadFromXml resolves HallDeco indices against the lines and
            // regions that HallPlan loads, so the geometry has to come first in the file.
            m_houseStyleList.Clear();

            // add hall element
            XmlElement xmlEle = xmlDoc.CreateElement ("HallPlan");

            // add for layout hall
            if (IsUsingHallModel()) {
                // LayoutHall is written only when a hall model id is set. Offset and rotation use
                // the "0.###" format, so digits beyond three decimals are rounded away on save.
                XmlElement layoutEle = xmlDoc.CreateElement ("LayoutHall");

                XmlElement modelEle = xmlDoc.CreateElement ("HallModel");
                modelEle.SetAttribute ("id", m_hallModelId);
                modelEle.SetAttribute ("name", hallModelName);
                modelEle.SetAttribute ("cover", hallModelCover);
                layoutEle.AppendChild (modelEle);

                XmlElement locationEle = xmlDoc.CreateElement ("Location");
                locationEle.SetAttribute ("x", m_layoutOffsetPos.x.ToString("0.###"));
                locationEle.SetAttribute ("y", m_layoutOffsetPos.y.ToString("0.###"));
                locationEle.SetAttribute ("z", m_layoutOffsetPos.z.ToString("0.###"));
                layoutEle.AppendChild (locationEle);

                XmlElement rotateEle = xmlDoc.CreateElement ("Rotation");
                rotateEle.SetAttribute ("y", m_layoutRotateY.ToString("0.###"));
                layoutEle.AppendChild (rotateEle);

                xmlEle.AppendChild (layoutEle);
            }

            // Painting size is kept only when both sides exceed 100. Otherwise the element is
            // omitted and a later load leaves paintingImageSize at zero.
            if (this.paintingImageSize.x > 100 && this.paintingImageSize.y > 100) {
                XmlElement paintingEle = xmlDoc.CreateElement ("PaintingImage");
                paintingEle.SetAttribute ("w", this.paintingImageSize.x.ToString ());
                paintingEle.SetAttribute ("h", this.paintingImageSize.y.ToString ());
                xmlEle.AppendChild (paintingEle);
            }

            // The idx values written to HallDeco below are 1-based positions in m_LineList and
            // m_RegionList. They match on load only if the base geometry is read back in that same
            // order.
            SaveDataToXml (xmlDoc, xmlEle);
            root.AppendChild (xmlEle);

            // Each distinct wall style is listed with LW_, decoStyleTop with RT_ and floorStyle
            // with RF_. SaveHouseStyle drops duplicates, so a style used on many walls appears
            // once.
            for (int i = 0; i < m_LineList.Count; i++) {
                CRLine theLine = m_LineList [i];
                if (!string.IsNullOrEmpty (theLine.decoStyle)) {
                    SaveHouseStyle ("LW_" + theLine.decoStyle);
                }
                if (!string.IsNullOrEmpty (theLine.decoStyle2)) {
                    SaveHouseStyle ("LW_" + theLine.decoStyle2);
                }
            }
            for (int i = 0; i < m_RegionList.Count; i++) {
                CRRegion theRegion = m_RegionList[i];
                if (!string.IsNullOrEmpty (theRegion.decoStyleTop)) {
                    SaveHouseStyle ("RT_" + theRegion.decoStyleTop);
                }
                if (!string.IsNullOrEmpty (theRegion.floorStyle)) {
                    SaveHouseStyle ("RF_" + theRegion.floorStyle);
                }
            }

            // add decorations: wall sides (sub 0 from p1, 1 from p2), floors (sub 0) and ceilings (sub 1)
            XmlElement decoListEle = xmlDoc.CreateElement ("HallDeco");
            // Each wall and each region can produce up to two Deco entries. SaveHallDeco skips
            // undecorated ones, so neither idx nor sub values in the file need be contiguous.
            for (int i = 0; i < m_LineList.Count; i++) {
                SaveHallDeco (xmlDoc, decoListEle, "line", i + 1, 0, m_LineList [i].GetDecorate (m_LineList [i].p1));
                SaveHallDeco (xmlDoc, decoListEle, "line", i + 1, 1, m_LineList [i].GetDecorate (m_LineList [i].p2));
            }
            for (int i = 0; i < m_RegionList.Count; i++) {
                SaveHallDeco (xmlDoc, decoListEle, "region", i + 1, 0, m_RegionList [i].GetDecorate (false));
                SaveHallDeco (xmlDoc, decoListEle, "region", i + 1, 1, m_RegionList [i].GetDecorate (true));
            }
            root.AppendChild (decoListEle);

            // add thing list
            XmlElement thingListEle = xmlDoc.CreateElement ("ThingPlan");
            XmlElement ele2 = xmlDoc.CreateElement ("ThingList");
            // Things are named T_1, T_2 ... by list position. The loader accepts any element name
            // starting with T_, so the number itself is never read back.
            for (int i = 0; i < thingList.Count; i++) {
                CRThing t = thingList [i];

                string attrName = "T_" + (i + 1);
                XmlElement thingEle = xmlDoc.CreateElement (attrName);

                thingEle.SetAttribute ("type", t.type.ToString ());
                thingEle.SetAttribute ("x", t.x.ToString());
                thingEle.SetAttribute ("y", t.y.ToString());
                thingEle.SetAttribute ("rot", t.rotateAngle.ToString());
                thingEle.SetAttribute ("size", t.sizeX.ToString());
                // Only stages store sizey and tsize; other things keep sizeX alone. On load, a
                // door with no sizey gets a height of 3000.
                if(t.type == CRThingType.Stage)
                    thingEle.SetAttribute ("sizey", t.sizeY.ToString());
                // Vector2.ToString writes the scale as "(x, y)". LoadFromXml strips the brackets
                // from that form and splits it on the comma.
                thingEle.SetAttribute ("scale", t.scale.ToString());
                if(t.type == CRThingType.Stage)
                    thingEle.SetAttribute ("tsize", t.tStageSize.ToString());
                
                if (!string.IsNullOrEmpty (t.thingId)) {
                    thingEle.SetAttribute ("tid", t.thingId);
                }
                // A thing's deco style is also listed as a house style: with TP_ for pillars and
                // TD_ for types whose enum value lies from WallDecoFrame to FloorDecoCarpet.
                // Styles on other types are saved on the element but not listed.
                if (!string.IsNullOrEmpty (t.decoStyle)) {
                    thingEle.SetAttribute ("deco", t.decoStyle);
                    if (t.type == CRThingType.Pillar) {
                        SaveHouseStyle ("TP_" + t.decoStyle);
                    } else if (t.type >= CRThingType.WallDecoFrame
                               && t.type <= CRThingType.FloorDecoCarpet) {
                        SaveHouseStyle ("TD_" + t.decoStyle);
                    }
                }
                // The base material is written only when it has a material or a texture, so
                // undecorated things carry no material data.
                CRMaterial thingMat = t.GetDecorate ().baseMaterial;
                if (thingMat.hasMaterial () || thingMat.texture.hasTexture ()) {
                    thingMat.SaveToXml (xmlDoc, thingEle);
                }

                ele2.AppendChild (thingEle);
            }
            thingListEle.AppendChild (ele2);
            // Table lists keep only type, position and number; both are reloaded through
            // AddTableAnchor, which re-sorts guests by number. Extra groups are not part of this
            // XML and travel through SaveTableToJson instead.
            XmlElement ele3 = xmlDoc.CreateElement ("TableList");
            for (int i = 0; i < this.m_TableList.Count; i++) {
                CRThing t = this.m_TableList[i];
                string attrName = "T_" + (i + 1);
                XmlElement thingEle = xmlDoc.CreateElement (attrName);
                thingEle.SetAttribute ("type", t.type.ToString ());
                thingEle.SetAttribute ("x", t.x.ToString ());
                thingEle.SetAttribute ("y", t.y.ToString ());
                thingEle.SetAttribute ("no", t.number.ToString ());
                ele3.AppendChild (thingEle);
            }
            thingListEle.AppendChild (ele3);
            XmlElement ele4 = xmlDoc.CreateElement ("TableMaxList");
            for (int i = 0; i < this.m_TableMaxList.Count; i++) {
                CRThing t = this.m_TableMaxList[i];
                string attrName = "T_" + (i + 1);
                XmlElement thingEle = xmlDoc.CreateElement (attrName);
                thingEle.SetAttribute ("type", t.type.ToString ());
                thingEle.SetAttribute ("x", t.x.ToString ());
                thingEle.SetAttribute ("y", t.y.ToString ());
                thingEle.SetAttribute ("no", t.number.ToString ());
                ele4.AppendChild (thingEle);
            }
            thingListEle.AppendChild (ele4);
            root.AppendChild (thingListEle);

            Debug.Log (">>> close region num: " + m_RegionList.Count 
                         + "  pc: " + m_PointList.Count + "  lc: " + m_LineList.Count);

            // Reaching here marks the plan unedited; every path through the method returns true.
            m_IsEdited = false;
            return true;
        }
        
        /// <summary>
        /// Writes one Deco element per decorated face, carrying the owner type (line or region),
        /// the 1-based index and the sub number. The decorate adds its own content; faces for which
        /// HasDecorated is false are skipped.
        /// </summary>
        void SaveHallDeco(XmlDocument xmlDoc, XmlElement decoListEle, string decType, int decNum, int decSub, CRDecorate decorate) {
            if (decorate.HasDecorated ()) {
                XmlElement decoEle = xmlDoc.CreateElement ("Deco");
                decoEle.SetAttribute ("type", decType);
                decoEle.SetAttribute ("idx", decNum.ToString ());
                decoEle.SetAttribute ("sub", decSub.ToString ());
                decorate.SaveToXml (xmlDoc, decoEle);
                decoListEle.AppendChild (decoEle);
            }
        }

        /// <summary>
        /// The linear Contains check keeps entries unique and in first-seen order.
        /// </summary>
        void SaveHouseStyle(string styleName) {
            if (!m_houseStyleList.Contains (styleName)) {
                m_houseStyleList.Add (styleName);
            }
        }

        //
        // load file
        //

        public bool LoadFromXml(XmlNodeList rootList)
        {
            // Starts from a fully cleared plan, including the decorate area's things, and resets
            // the undo manager out of decorate mode, so loading discards undo history. Top-level
            // elements are handled in document order, and unknown names are ignored.
            ClearAll(true);

			CRUndoManager.Instance.isDecorateMode = false;
			CRUndoManager.Instance.Reset();
			
            foreach (XmlElement node in rootList)
            {
                if(node.Name == "HallPlan") {
                    
                    // HallDeco entries later in the list look up lines and regions by position, so
                    // they depend on this base read having run first.
                    LoadDataFromXml(node);

                    foreach (XmlElement node2 in node){
                        if (node2.Name == "PaintingImage") {
                            paintingImageSize.x = float.Parse (node2.GetAttribute("w"));
                            paintingImageSize.y = float.Parse (node2.GetAttribute("h"));
                        } else if (node2.Name == "LayoutHall") {
                            foreach (XmlElement node3 in node2){
                                if (node3.Name == "HallModel") {
                                    m_hallModelId = node3.GetAttribute("id");
                                    hallModelName = node3.GetAttribute("name");
                                    hallModelCover = node3.GetAttribute("cover");
                                } else if (node3.Name == "Location") {
                                    m_layoutOffsetPos.x = float.Parse(node3.GetAttribute("x"));
                                    m_layoutOffsetPos.y = float.Parse(node3.GetAttribute("y"));
                                    m_layoutOffsetPos.z = float.Parse(node3.GetAttribute("z"));
                                } else if (node3.Name == "Rotation") {
                                    m_layoutRotateY = float.Parse(node3.GetAttribute("y"));
                                }
                            }
                        }
                    }
                } else if (node.Name == "HallDeco") {
                    		
                    foreach (XmlElement node2 in node){
                        if (node2.Name == "Deco") {
                            string decType = node2.GetAttribute("type");
                            // idx is 1-based and checked against the current counts. Entries
                            // pointing past the loaded lines or regions, or with an unknown type,
                            // are skipped silently. For lines, sub 0 picks the p1 side and any
                            // other value the p2 side; for regions, only sub 1 picks the true
                            // side.
                            int decNum= int.Parse(node2.GetAttribute("idx"));
                            int decSub = int.Parse(node2.GetAttribute("sub"));
                            CRDecorate decorate = null;
                            if (decType == "line") {
                                if (decNum > 0 && decNum <= this.m_LineList.Count) {
                                    CRLine theLine = this.m_LineList[decNum - 1];
                                    decorate = theLine.GetDecorate(decSub == 0 ? theLine.p1 : theLine.p2);
                                }
                            } else if (decType == "region") {
                                if (decNum > 0 && decNum <= this.m_RegionList.Count) {
                                    CRRegion theRegion = this.m_RegionList[decNum - 1];
                                    decorate = theRegion.GetDecorate(decSub == 1 ? true : false);
                                }
                            }
                            if (decorate != null) {
                                decorate.LoadFromXml (node2);
                            }
                        }
                    }
                } else if (node.Name == "ThingPlan") {
    
                    foreach(XmlElement node2 in node) {
                        if (node2.Name == "ThingList") {
                            
                            char[] separator = new char[]{','};
                            foreach(XmlElement attr in node2) {

                                // Only T_ elements whose type names a valid non-table type become
                                // things here. Table types are ignored in ThingList because tables
                                // are read from TableList and TableMaxList.
                                if(attr.Name.IndexOf("T_") == 0) {
                                    
                                    CRThingType theType = CRThing.GetTypeWithName(attr.GetAttribute("type"));
                                    if (theType != CRThingType.Invalid && theType != CRThingType.MainTable &&  theType != CRThingType.GuestTable) {
                                        
                                        float theX = 0f;
                                        float theY = 0f;
                                        float theRote = 0f;
                                        Vector2 theSize = Vector2.zero;
                                        Vector2 theStageSize = Vector2.zero;
                                        Vector2 theScale = Vector2.one;
                                        string decoStyle = string.Empty;
                                        string theThingId = string.Empty;
                                        
                                        // Attributes missing from the element keep the defaults
                                        // above: position and rotation 0, scale (1, 1), no size,
                                        // and an empty style and id.
                                        foreach(XmlAttribute att1 in attr.Attributes) {
                                            if (att1.Name == "x")
                                                theX = float.Parse(att1.Value);
                                            else if (att1.Name == "y")
                                                theY = float.Parse(att1.Value);
                                            else if (att1.Name == "rot")
                                                theRote = float.Parse(att1.Value);
                                            else if (att1.Name == "size") {
												// size is either one number, used as sizeX, or a
												// bracketed pair such as "(2000, 500)". Substring(1,
												// Length-2) drops the brackets, and the split gives
												// "2000" and " 500", which float.Parse accepts
												// despite the leading space. A pair without exactly
												// two parts is ignored. scale and tsize are always
												// stripped this way.
												if (att1.Value.IndexOf(',') > 0) {
                                                    string sizeVal = att1.Value.Substring(1,att1.Value.Length-2);
                                                    string[] sizeStrs = sizeVal.Split(separator);
                                                    if (sizeStrs.Length == 2) {
														theSize.x = float.Parse(sizeStrs[0]);
														theSize.y = float.Parse(sizeStrs[1]);
                                                    }
                                                } else
                                                    theSize.x = float.Parse(att1.Value);
                                            } else if (att1.Name == "sizey") {
                                                theSize.y = float.Parse(att1.Value);
                                            } else if (att1.Name == "scale") {
                                                string sizeVal = att1.Value.Substring(1,att1.Value.Length-2);
                                                string[] sizeStrs = sizeVal.Split(separator);
                                                if (sizeStrs.Length == 2) {
                                                    theScale.x = float.Parse(sizeStrs[0]);
                                                    theScale.y = float.Parse(sizeStrs[1]);
                                                }
                                            } else if (att1.Name == "tsize") {
                                                string sizeVal = att1.Value.Substring(1,att1.Value.Length-2);
                                                string[] sizeStrs = sizeVal.Split(separator);
                                                if (sizeStrs.Length == 2) {
                                                    theStageSize.x = float.Parse(sizeStrs[0]);
                                                    theStageSize.y = float.Parse(sizeStrs[1]);
                                                }
                                            } else if (att1.Name == "deco") {
                                                decoStyle = att1.Value;
                                            } else if (att1.Name == "tid") {
                                                theThingId = att1.Value;
                                            }
                                        }
                                        
                                        // The thing is created with sizeX only. sizeY is set
                                        // afterwards when above 0.01, a door without a height gets
                                        // 3000, and a stage keeps tStageSize only when its x
                                        // exceeds 1000. The Add event fires after these fields are
                                        // set but before any Mat child is applied.
                                        CRThing t = AddThingAnchor (theType, theX, theY, theRote, theScale, theSize.x, false, false);
                                        if (t.isDoor() && theSize.y < 0.01f) {
                                            theSize.y = 3000f;
                                        }
                                        if (theSize.y > 0.01f) {
                                            t.sizeY = theSize.y;
                                        }
                                        if (t.type == CRThingType.Stage && theStageSize.x > 1000) {
                                            t.tStageSize = theStageSize;
                                        }
                                        t.decoStyle = decoStyle;
                                        t.thingId = theThingId;
                                        DoThingEvent(t, CREventType.Add);
                                        
                                        // Each Mat child is loaded into the thing's base material
                                        // when the thing has a decorate.
                                        foreach(XmlElement matNode in attr) {
                                            if (matNode.Name == "Mat") {
                                                CRDecorate decorate = t.GetDecorate();
                                                if (decorate != null) {
                                                    decorate.baseMaterial.LoadFromXml(matNode);
                                                }
                                            }
                                        }
                                        
                                    } else {
                                        Debug.LogWarning("Warnning: unknown thing type " + attr.GetAttribute("type"));
                                    }
                                }
                            }
                        } else if (node2.Name == "TableList") {
                            // Best-list tables raise the Add event, while max-list tables below
                            // are added silently; after ClearAll the best list is the working
                            // list. A missing no attribute becomes 0, so that table is numbered
                            // Count + 1 in arrival order.
                            foreach (XmlElement attr in node2) {
                                if(attr.Name.IndexOf("T_") == 0) {
                                    CRThingType theType = CRThing.GetTypeWithName(attr.GetAttribute("type"));
                                    if (theType == CRThingType.MainTable ||  theType == CRThingType.GuestTable) {
                                        float theX = float.Parse(attr.GetAttribute("x"));
                                        float theY = float.Parse(attr.GetAttribute("y"));
                                        int theNum = ( attr.Attributes["no"] != null) ? int.Parse(attr.GetAttribute("no")) : 0;
                                        AddTableAnchor(m_TableList, theX, theY, theType == CRThingType.MainTable, theNum, true, false);
                                    }
                                }
                            }
                        } else if (node2.Name == "TableMaxList") {
                            foreach (XmlElement attr in node2) {
                                if(attr.Name.IndexOf("T_") == 0) {
                                    CRThingType theType = CRThing.GetTypeWithName(attr.GetAttribute("type"));
                                    if (theType == CRThingType.MainTable ||  theType == CRThingType.GuestTable) {
                                        float theX = float.Parse(attr.GetAttribute("x"));
                                        float theY = float.Parse(attr.GetAttribute("y"));
                                        int theNum = ( attr.Attributes["no"] != null) ? int.Parse(attr.GetAttribute("no")) : 0;
                                        AddTableAnchor(m_TableMaxList, theX, theY, theType == CRThingType.MainTable, theNum, false, false);
                                    }
                                }
                            }
                        }
                    }
                } else if (node.Name == "Version") {
                    // Version may appear anywhere among the top-level elements; int.Parse throws
                    // on non-numeric text.
                    DataVersion = int.Parse(node.InnerText);
                }
            }

            //
            // loaded, do event
            //
            foreach (CRPoint p in m_PointList)
            {
                // After everything is read, the base add events are replayed for each point, line
                // and region, followed by one Finish line event, so listeners see the complete
                // plan.
                DoPointEvent(p, CREventType.Add, true);
            }
            foreach (CRLine line in m_LineList)
            {
                DoLineEvent(line, CREventType.Add, true);
            }
            foreach (CRRegion region in m_RegionList)
            {
                DoRegionEvent(region, CREventType.Add, true);
            }
            DoLineEvent(null, CREventType.Finish, true);

            Debug.Log("<<< close region num: " + m_RegionList.Count
                        + "  pc: " + m_PointList.Count + "  lc: " + m_LineList.Count);

			// Records the loaded plan with the undo manager that was reset at the start.
			CRUndoManager.Instance.SaveAction(true);
			return true;
        }

        // save best table file
        public int SaveTableToJson(string filePath, string hallId = "")
        {
            // Writes every distinct table layout: hid, the fixed unit value 50, a start point, the
            // stage position, and the layouts with their tables. The start point takes the
            // smallest x and largest y over all points and moves each 400 outward. Points with x
            // in [1000, 9000] and y in [-5000, 2000] give sx 600 and sy 2400; with no points the
            // start point is (-400, 400).
            JsonData json = new JsonData();
            
            json ["hid"] = hallId;
            json ["unit"] = 50;
            
            Vector2 leftTop = (m_PointList.Count > 0) ? this.m_PointList[0].point : Vector2.zero;
            foreach (CRPoint p in m_PointList) {
                if (p.x < leftTop.x) {
                    leftTop.x = p.x;
                }
                if (p.y > leftTop.y) {
                    leftTop.y = p.y;
                }
            }

            int horzOffset = 400;
            json ["sx"] = (int)leftTop.x - horzOffset;
            json ["sy"] = (int)leftTop.y + horzOffset;
            // The stage object stays empty when there is no Stage thing. All coordinates are cut
            // to int here and in the table entries.
            CRThing stageT = GetThingAnchor(CRThingType.Stage);
            JsonData jsonStage = new JsonData();
            jsonStage.SetJsonType(JsonType.Object);
            if (stageT != null) {
                jsonStage ["x"] = (int)stageT.x;
                jsonStage ["y"] = (int)stageT.y;
            }
            json ["stage"] = jsonStage;
            
            List<List<CRThing>> TLList = new List<List<CRThing>> ();
            List<int> TLNumList = new List<int> ();
            // Orders the layouts: the max list first, then each extra group that is non-empty,
            // differs from the best count and has a count not yet present, inserted in ascending
            // count. The best list then goes to the front. Example: best 20, max 30, groups [25,
            // 30, 20, 0, 18] give counts [20, 18, 25, 30] and total 4.
            int bestNum = m_TableList.Count;
            if (m_TableMaxList.Count > 0) {
                TLList.Add (m_TableMaxList);
                TLNumList.Add (m_TableMaxList.Count);
            }
            foreach (List<CRThing> ltr in m_TableExListGroup) {
                if (ltr.Count > 0 && ltr.Count != bestNum) {
                    int addNum = ltr.Count;
                    int idx = TLNumList.Count;
                    for (int i = 0; i < TLNumList.Count; i++) {
                        if (TLNumList[i] == addNum) {
                            idx = -1;
                            break;
                        } else if (TLNumList[i] > addNum) {
                            idx = i;
                            break;
                        }
                    }
                    if (idx >= 0) {
                        TLList.Insert (idx, ltr);
                        TLNumList.Insert (idx, addNum);
                    }
                }
            }
            if (m_TableList.Count > 0) {
                TLList.Insert (0, m_TableList);
                TLNumList.Insert (0, m_TableList.Count);
            }

            json ["total"] = TLList.Count;
            JsonData jsonList = new JsonData();
            json ["list"] = jsonList;

            foreach (List<CRThing> list in TLList) {
                JsonData jsonItem1 = new JsonData();
                jsonItem1 ["num"] = list.Count;
                JsonData jsonData = new JsonData();
                jsonItem1 ["data"] = jsonData;
                foreach (CRThing t in list) {
                    JsonData jsonItem2 = new JsonData();
                    // Type code 1 marks a main table and 0 a guest; LoadTableFromJson reads back
                    // the same codes.
                    jsonItem2 ["type"] = (t.type == CRThingType.MainTable) ? 1 : 0;
                    jsonItem2 ["x"] = (int)t.x;
                    jsonItem2 ["y"] = (int)t.y;
                    jsonItem2 ["no"] = t.number;
                    jsonData.Add (jsonItem2);
                }
                jsonList.Add (jsonItem1);
            }

            string JsonStr = json.ToJson ();
            StreamWriter writer = new StreamWriter (filePath);
            if (writer != null) {
                writer.Write (JsonStr);
                writer.Close ();
                writer.Dispose();
            }
            // Returns the number of layouts written; bestNum is reused only so the log line shows
            // the first layout's count.
            bestNum = (TLList.Count > 0) ? TLList[0].Count : 0;
            HBLog.Debug(">> save hall tables: " + TLList.Count + " | best num: " + bestNum + " | hall:" + hallId);
            return TLList.Count;
        }
        // load best table file
        public bool LoadTableFromJson(string filePath)
        {
            // Replaces all extra groups with layouts from the file while keeping the best and max
            // lists as they are. Each table is re-added through AddTableAnchor with its saved
            // number, which re-sorts guests by number.
            bool ret = false;

			DeleteAllTableExGroup();

            int bestNum = m_TableList.Count;
            int maxNum = m_TableMaxList.Count;
            if (System.IO.File.Exists (filePath)) {
                StreamReader reader = File.OpenText (filePath);
                string JsonStr = reader.ReadToEnd ();
                reader.Close ();
                reader.Dispose();

                try {
                    JsonData json = JsonMapper.ToObject (JsonStr);
                    // A total of 0 or less still counts as a successful read, with no groups
                    // loaded.
                    if ((int)json["total"] > 0) {
                        JsonData jsonList = json["list"];
                        if (jsonList != null) {
                            for (int i = 0; i < jsonList.Count; i++) {
                                int tNum = (int)jsonList[i]["num"];
                                // A layout whose num equals the current best or max count is
                                // skipped, so layouts that SaveTableToJson wrote from those same
                                // lists do not come back as duplicate groups.
                                if (tNum > 0 && tNum != bestNum && tNum != maxNum) {
                                    JsonData jsonData = jsonList[i]["data"];
                                    if (jsonData != null) {
                                        List<CRThing> ltable = new List<CRThing> ();
                                        CRThingType type;
                                        int number = 0;
                                        float x;
                                        float y = 0.0f;
                                        for (int j = 0; j < jsonData.Count; j++) {
                                            type = ((int)jsonData[j]["type"] == 1) ? CRThingType.MainTable : CRThingType.GuestTable;
                                            x = (int)jsonData[j]["x"];
                                            y = (int)jsonData[j]["y"];
                                            number = (int)jsonData[j]["no"];
                                            AddTableAnchor(ltable, x, y, type == CRThingType.MainTable, number, false, false);
                                        }
                                        m_TableExListGroup.Add (ltable);
                                    }
                                }
                            }
                        }
                    }
                    // ret is set only after the whole parse completes. A missing file or a caught
                    // exception leaves it false, any groups added before an exception stay, and
                    // the promotion steps below run in every case.
                    ret = true;
                }
                catch (Exception e) {
                    Debug.Log (e.Message);
                }
            }
								
            // When there was no best list before the load, the first loaded group is promoted to
            // best unless its count equals the max count. Add events then fire for its tables,
            // matching LoadFromXml, which raises events for best-list tables.
            if (this.m_TableExListGroup.Count > 0 ) {
                if (bestNum == 0) {
                    List<CRThing> ltable = m_TableExListGroup [0];
                    int tLevelNum = ltable.Count;
                    if (tLevelNum != maxNum) {
                        m_TableList = ltable;
                        m_TableExListGroup.RemoveAt (0);
                        bestNum = tLevelNum;

                        foreach (CRThing t in m_TableList) {
                            DoThingEvent(t, CREventType.Add);
                        }
                    }
                }
                // Next, the last group becomes the max list when its count differs from best and
                // exceeds the old max count. The old max list is first inserted before the first
                // group longer than it, unless a group of equal count exists. Example: max 30 and
                // groups of [25, 40] give [25, 30, 40], then 40 becomes max and the groups end as
                // [25, 30].
                if (m_TableExListGroup.Count > 0) {
                    List<CRThing> ltable = m_TableExListGroup [m_TableExListGroup.Count - 1];
                    int tLevelNum = ltable.Count;
                    if (tLevelNum != bestNum && tLevelNum > maxNum) {
                        int idx = m_TableExListGroup.Count;
                        for (int i = 0; i < m_TableExListGroup.Count; i++) {
                            int itemNum = m_TableExListGroup [i].Count;
                            if ( itemNum == maxNum ) {
                                idx = -1;
                                break;
                            }
                            else if (itemNum > maxNum) {
                                idx = i;
                                break;
                            }
                        }
                        // The insert position is never after the last group, so the group being
                        // promoted stays at the end and the RemoveAt below removes exactly that
                        // group.
                        if (idx >= 0 && idx < m_TableExListGroup.Count) {
                            m_TableExListGroup.Insert (idx, m_TableMaxList);
                        }
                        m_TableMaxList = ltable;
                        m_TableExListGroup.RemoveAt (m_TableExListGroup.Count - 1);
                    }
                }
            }

            HBLog.Debug("<< load hall table: " + m_TableExListGroup.Count + " | best num: " + bestNum);

            // true when the file was read
            return ret;
        }

        // init material and texture asset
        public void InitTextureFile(Dictionary<string, RDThingAsset> texAssetList, Dictionary <string, RDThingAsset> matAssetList)
        {
            // Walks both faces of each wall and both decorates of each region, plus the base
            // material of pillars only; other thing types are not initialised here.
            // GetMaterialAllIds below uses the same walk.
            foreach (CRLine theLine in lineList) {
                for (int i = 0; i < 2; i++) {
                    CRDecorate decorate = theLine.GetDecorate (i == 0 ? theLine.p1 : theLine.p2);
                    if (decorate != null) {
                        decorate.InitTextureFiles (texAssetList, matAssetList);
                    }
                }
            }
            foreach (CRRegion theRegion in regionList) {
                for (int i = 0; i < 2; i++) {
                    CRDecorate decorate = theRegion.GetDecorate (i == 1 ? true : false);
                    if (decorate != null) {
                        decorate.InitTextureFiles (texAssetList, matAssetList);
                    }
                }
            }
            foreach (CRThing theThing in m_ThingList) {
                if (theThing.type == CRThingType.Pillar) {
                    CRDecorate decorate = theThing.GetDecorate ();
                    decorate.InitTextureFile (decorate.baseMaterial, texAssetList, matAssetList);
                }
            }
        }
        
        // get material ids
        public void GetMaterialAllIds(List<string> allMatIds, List<string> allTexIds)
        {
            // Passes the caller's two lists to each wall face, each region decorate and each
            // pillar, using the same walk as InitTextureFile.
            foreach (CRLine theLine in lineList) {
                for (int i = 0; i < 2; i++) {
                    CRDecorate decorate = theLine.GetDecorate (i == 0 ? theLine.p1 : theLine.p2);
                    if (decorate != null) {
                        decorate.GetMaterialAllIds (allMatIds, allTexIds);
                    }
                }
            }
            foreach (CRRegion theRegion in regionList) {
                for (int i = 0; i < 2; i++) {
                    CRDecorate decorate = theRegion.GetDecorate (i == 1 ? true : false);
                    if (decorate != null) {
                        decorate.GetMaterialAllIds (allMatIds, allTexIds);
                    }
                }
            }
            foreach (CRThing theThing in m_ThingList) {
                if (theThing.type == CRThingType.Pillar) {
                    CRDecorate decorate = theThing.GetDecorate ();
                    decorate.GetMaterialId (decorate.baseMaterial, allMatIds, allTexIds);
                }
            }
        }

        // undo functions - save to slice
        public CRUndoSlice SaveToSlice()
        {
            // Captures the plan for undo. Each point's tempIdx is set to its index first, so lines
            // and regions can store endpoint indices that LoadFromSlice maps back onto the rebuilt
            // point list. Things, tables and decorates are placed in the slice as the same object
            // references the lists hold; LoadFromSlice only reads fields from them.
            List<CRPoint> pointDataList = this.pointList;
            List<CRLine> lineDataList = this.lineList;
            List<CRRegion> regionDataList = this.regionList;
            List<CRThing> thingDataList = this.thingList;
            List<CRThing> tableDataList = this.m_TableList;
            List<CRThing> tableMaxDataList = this.m_TableMaxList;


            CRUndoSlice ret = new CRUndoSlice ();

            ret.m_points = new Vector2[pointDataList.Count];
            for (int i = 0; i < pointDataList.Count; i++) {
                CRPoint p = pointDataList [i];
                p.tempIdx = i;
                ret.m_points [i] = p.point;
            }

            ret.m_lines = new CRUndoLine[lineDataList.Count];
            for (int i = 0; i < lineDataList.Count; i++) {
                CRLine theLine = lineDataList [i];
                CRUndoLine newLine = new CRUndoLine();
                newLine.m_p1 = theLine.p1.tempIdx;
                newLine.m_p2 = theLine.p2.tempIdx;
                newLine.m_WallType = theLine.wallType;
                newLine.m_DecoStyle = theLine.decoStyle;
                newLine.m_DecoStyle2 = theLine.decoStyle2;
                newLine.m_decorate = theLine.GetDecorate (theLine.p1);
                newLine.m_decorate2 = theLine.GetDecorate (theLine.p2);
                ret.m_lines [i] = newLine;
            }
            
            ret.m_regions = new CRUndoRegion[regionDataList.Count];
            for (int i = 0; i < regionDataList.Count; i++) {
                CRRegion theRegion = regionDataList [i];
                CRUndoRegion newRegion = new CRUndoRegion ();
                newRegion.m_points = new int[theRegion.withPoints.Count];
                for (int j = 0; j < theRegion.withPoints.Count; j++) {
                    newRegion.m_points [j] = theRegion.withPoints [j].tempIdx;
                    // A region point that is not in the point list keeps whatever tempIdx it last
                    // had, so this check catches only indices outside the list. The index is
                    // stored anyway, after logging, and LoadFromSlice skips it.
                    if (newRegion.m_points [j] < 0 || newRegion.m_points [j] >= pointDataList.Count) {
                        Debug.LogWarning("Warnning: invalid point index " + newRegion.m_points [j] + " " + theRegion.withPoints[j].ToString());
                    }
                }
                newRegion.m_HallClass = theRegion.hallClass;
                newRegion.m_HallHeight = theRegion.hallHeight;
                newRegion.m_DecoStyleTop = theRegion.decoStyleTop;
                newRegion.m_FloorStyle = theRegion.floorStyle;
                newRegion.m_decorate = theRegion.GetDecorate (false);
                newRegion.m_decorate2 = theRegion.GetDecorate (true);
                ret.m_regions [i] = newRegion;
            }
            
            ret.m_things = new CRThing[thingDataList.Count];
            for (int i = 0; i < thingDataList.Count; i++) {
                ret.m_things [i] = thingDataList [i];
            }
            
            // Mode and extra index are stored so the same working list is selected after undo; the
            // extra groups are kept as one array per group, in their current order.
            ret.m_tableMode = this.m_TableWorkingMode;
            ret.m_tableExIdx = this.m_TableExWorkingIdx;
            ret.m_tables = new CRThing[tableDataList.Count];
            for (int i = 0; i < tableDataList.Count; i++) {
                ret.m_tables [i] = tableDataList [i];
            }
            ret.m_maxTables = new CRThing[tableMaxDataList.Count];
            for (int i = 0; i < tableMaxDataList.Count; i++) {
                ret.m_maxTables [i] = tableMaxDataList [i];
            }
            ret.m_tableExList = new CRThing[m_TableExListGroup.Count][];
            for (int i = 0; i < m_TableExListGroup.Count; i++) {
                List<CRThing> ttls = m_TableExListGroup[i];
                ret.m_tableExList [i] = new CRThing[ttls.Count];
                for (int j = 0; j < ttls.Count; j++) {
                    ret.m_tableExList [i] [j] = ttls [j];
                }
            }
            
            return ret;
        }

        // undo functions - load from slice
        public void LoadFromSlice(CRUndoSlice slice)
        {
            // Hall model placement, painting size and the show-layout flag are not part of a
            // slice. They are saved around ClearAll(false) and put back, and the decorate area's
            // things are kept as well. A null slice leaves just this cleared plan.
            string keepHallId = m_hallModelId;
            string keepHallName = m_hallModelName;
            string keepHallCover = m_hallModelCover;
            Vector3 keepOffsetPos = m_layoutOffsetPos;
            float keepRotateY = m_layoutRotateY;
            Vector2 keepPaintingSize = paintingImageSize;
            bool keepShowLayout = m_showLayoutWithHallModel;
            ClearAll(false);
            m_hallModelId = keepHallId;
            m_hallModelName = keepHallName;
            m_hallModelCover = keepHallCover;
            m_layoutOffsetPos = keepOffsetPos;
            m_layoutRotateY = keepRotateY;
            paintingImageSize = keepPaintingSize;
            m_showLayoutWithHallModel = keepShowLayout;

            if (slice != null) {
                Vector2[] points = slice.m_points;
                for (int i = 0; i < points.Length; i++) {
                    // Points are added without snapping and in slice order; the line and region
                    // indices below are looked up in pointList by those same positions.
                    AddPointNoAdsorption (points [i].x, points[i].y, string.Empty, true);
                }
                
                foreach (CRUndoLine theLine in slice.m_lines) {
                    if (theLine.m_p1 >= 0 && theLine.m_p1 < pointList.Count
                        && theLine.m_p2 >= 0 && theLine.m_p2 < pointList.Count) {
                        
                        // Lines with an out-of-range endpoint are logged and dropped. The first
                        // decorate was read from p1 in SaveToSlice and is set with true; the
                        // second came from p2 and is set with false.
                        CRLine newLine = AddLine (pointList [theLine.m_p1], pointList [theLine.m_p2], string.Empty, true);
                        newLine.isNewLine = false;
                        newLine.wallType = theLine.m_WallType;
                        newLine.decoStyle = theLine.m_DecoStyle;
                        newLine.decoStyle2 = theLine.m_DecoStyle2;
                        newLine.SetDecorate (theLine.m_decorate, true);
                        newLine.SetDecorate (theLine.m_decorate2, false);
                    } else {
                        Debug.LogWarning ("Warnning: invalid point index for line "
                                            + theLine.m_p1 + "/" + theLine.m_p2);
                    }
                }

                foreach (CRUndoRegion theRegion in slice.m_regions) {
                    CRRegion newRegion = new CRRegion(isDecorate, string.Empty);
                    for (int i = 0; i < theRegion.m_points.Length; i++) {
                        int idx = theRegion.m_points [i];
                        if (idx >= 0 && idx < pointList.Count) {
                            newRegion.AddPoint (pointList [idx]);
                        } else {
                            Debug.LogWarning ("Warnning: invalid point index for region " + idx);
                        }
                    }
                    newRegion.hallClass = theRegion.m_HallClass;
                    newRegion.hallHeight = theRegion.m_HallHeight;
                    newRegion.decoStyleTop = theRegion.m_DecoStyleTop;
                    newRegion.floorStyle = theRegion.m_FloorStyle;
                    newRegion.SetDecorate (theRegion.m_decorate, false);
                    newRegion.SetDecorate (theRegion.m_decorate2, true);
                    // Regions left with fewer than three valid points are not added.
                    if (newRegion.withPoints.Count >= 3) {
                        AddRegion(newRegion, true);
                    }
                }

                foreach (CRThing theThing in slice.m_things) {
                    // Things are recreated from the stored things' fields, with size and
                    // tStageSize restored after construction. Each raises an Add event once filled
                    // in.
                    CRThing t = AddThingAnchor(theThing.type, theThing.x, theThing.y, theThing.rotateAngle, 
                                  theThing.scale, theThing.sizeX, false, false);
                    t.size = theThing.size;
                    if (t.type == CRThingType.Stage)
                        t.tStageSize = theThing.tStageSize;
                    t.decoStyle = theThing.decoStyle;
                    t.thingId = theThing.thingId;
                    DoThingEvent(t, CREventType.Add);
                }
                
                // work table
                this.m_TableWorkingMode = slice.m_tableMode;
                this.m_TableExWorkingIdx = slice.m_tableExIdx;

                CRThing [] tableDataList = slice.m_tables;
                bool bdoEvent = (m_TableWorkingMode == 0);
                for (int i = 0; i < tableDataList.Length; i++) {
                    CRThing tItem = tableDataList [i];
                    AddTableAnchor (this.m_TableList, tItem.x, tItem.y, tItem.type == CRThingType.MainTable, tItem.number, bdoEvent, false);
                }

                CRThing [] tableMaxDataList = slice.m_maxTables;
                bdoEvent = (m_TableWorkingMode == 1);
                for (int i = 0; i < tableMaxDataList.Length; i++) {
                    CRThing tItem = tableMaxDataList [i];
                    AddTableAnchor (this.m_TableMaxList, tItem.x, tItem.y, tItem.type == CRThingType.MainTable, tItem.number, bdoEvent, false);
                }

                for (int i = 0; i < slice.m_tableExList.Length; i++) {
                    CRThing[] ttls = slice.m_tableExList [i];
                    bdoEvent = (m_TableWorkingMode == 2 && m_TableExWorkingIdx == i);
                    // ClearAll emptied the group list, so each slice group gets a new list
                    // appended in order, keeping group indices aligned with the restored working
                    // index.
                    List<CRThing> destls = (i < this.m_TableExListGroup.Count) ? this.m_TableExListGroup [i] : null;
                    if (destls == null) {
                        destls = new List<CRThing> ();
                        this.m_TableExListGroup.Add (destls);
                    }
                    for (int j = 0; j < ttls.Length; j++) {
                        CRThing tItem = ttls [j];
                        AddTableAnchor (destls, tItem.x, tItem.y, tItem.type == CRThingType.MainTable, tItem.number, bdoEvent, false);
                    }
                }

                // One Finish line event follows the rebuild, and the plan is marked edited by
                // setting the field.
                DoLineEvent(null, CREventType.Finish, true);
                this.m_IsEdited = true;
                
                Debug.Log("<<< close region num: " + m_RegionList.Count
                          + "  pc: " + m_PointList.Count + "  lc: " + m_LineList.Count);
            }
        }
        
        // split rectangles
        public List<Rect> SplitRegionToRectangles(CRRegion r1)
        {
            List<Rect> retList = new List<Rect> ();
            
            List<Vector2> logicPointList = new List<Vector2> ();
            // Keeps only true corners. A point is dropped when its previous and next neighbours
            // share an x or a y under CRUtility.LikeEqual, as with a point in the middle of a
            // straight axis-aligned edge.
            for (int i = 0; i < r1.withPoints.Count; i++) {
                CRPoint p = r1.withPoints[i];
                CRPoint fp = (i > 0) ? r1.withPoints [i - 1] : r1.withPoints [r1.withPoints.Count - 1];
                CRPoint hp = (i < r1.withPoints.Count - 1) ? r1.withPoints[i+1] : r1.withPoints[0];
                if(! CRUtility.LikeEqual(fp.x, hp.x) && ! CRUtility.LikeEqual(fp.y, hp.y)) {
                    logicPointList.Add (p.point);
                }
            }
            List<float> xList = new List<float>();
            List<float> yList = new List<float>();
            
            // Collects distinct corner x and y values in ascending order. A value within 100 of
            // one already kept is merged into it, so nearly aligned walls share one grid line.
            // Example: x values 0, 2000, 1000, 2040 give [0, 1000, 2000].
            float like = 100;
            for (int i = 0; i < logicPointList.Count; i++) {
                float x = logicPointList [i].x;
                float y = logicPointList [i].y;
                int idx = xList.Count;
                for (int j = 0; j < xList.Count; j++) {
                    if (Mathf.Abs(xList [j] - x) < like) {
                        idx = -1;
                        break;
                    } else if (x < xList [j]) {
                        idx = j;
                        break;
                    }
                }
                if (idx >= 0)
                    xList.Insert (idx, x);
                idx = yList.Count;
                for (int j = 0; j < yList.Count; j++) {
                    if (Mathf.Abs(yList [j] - y) < like) {
                        idx = -1;
                        break;
                    } else if (y < yList [j]) {
                        idx = j;
                        break;
                    }
                }
                if (idx >= 0)
                    yList.Insert (idx, y);
            }
            
            // The grid lines form n by m cells, indexed j*n+i for row j and column i. A cell whose
            // centre lies inside the region gets state 1 and its area; others get state 0. State 2
            // later marks cells already used by a rectangle. With fewer than two distinct x or y
            // values, no rectangle is produced.
            int n = xList.Count - 1;
            int m = yList.Count - 1;
            int[] maxList = new int[n * m];
            float[] maxArea = new float[n * m];
            Vector2 piv = Vector2.zero;
            int theIndex = 0;
            for (int j = 0; j < m; j++) {
                piv.y = (yList [j] + yList [j+1]) * 0.5f;
                theIndex = j * n;
                for (int i = 0; i < n; i++) {
                    piv.x = (xList [i] + xList [i+1]) * 0.5f;
                    if (r1.IsInRegion (piv, false)) {
                        maxList [theIndex] = 1;
                        maxArea [theIndex] = (yList [j + 1] - yList [j]) * (xList [i + 1] - xList [i]);
                    } else {
                        maxList [theIndex] = 0;
                    }
                    theIndex++;
                }
            }
            
            int nc = 0;
            // Greedy cover: each pass takes the largest unused inside cell, the first in row order
            // on ties, marks it used, grows it and adds the rectangle. It stops when no inside
            // cell is left, or after 100 rectangles. Example: the L with corners (0,0), (2000,0),
            // (2000,1000), (1000,1000), (1000,2000), (0,2000) has a 2 by 2 grid with three inside
            // cells. It yields Rect(0, 0, 1000, 2000), then Rect(1000, 0, 1000, 1000).
            while (nc++ < 100) {
                // get max position
                float maxval = 0;
                int maxidx = -1;
                int maxi = 0, maxj = 0;
                for (int j = 0; j < m; j++) {
                    theIndex = j * n;
                    for (int i = 0; i < n; i++) {
                        if (maxList [theIndex] == 1 && maxArea [theIndex] > maxval) {
                            maxidx = theIndex;
                            maxval = maxArea [theIndex];
                            maxj = j;
                            maxi = i;
                        }
                        theIndex++;
                    }
                }
                if (maxidx < 0) {
                    nc = 100;
                    break;
                }
                maxj = maxidx / n;
                maxi = maxidx - maxj * n;
                maxList [maxidx] = 2;
                
                // get max rect
                float minX = xList [maxi];
                float maxX = xList [maxi + 1];
                float minY = yList [maxj];
                float maxY = yList [maxj + 1];
                int cntX = 1;
                int cntY = 1;
                // cntX counts the rows and cntY the columns the rectangle spans; maxj and maxi
                // hold its first row and column. Each pass tests eight directions: 1 is the row
                // before the span and 6 the row after, across all cntY columns. 3 and 4 are the
                // columns before and after, across all cntX rows. 0, 2, 5 and 7 are the diagonal
                // cells at the corners. A direction is free (1) only if every cell in it is in the
                // grid and still in state 1; its summed area goes to addValList.
                int exp = 0;
                while (exp++ < 100) {
                    // expand direction
                    int[] addDirList = new int[8];
                    float[] addValList = new float[8];
                    for (int j = 0; j < 8; j++) {
                        bool bHorzAdd = (j == 1 || j == 6);
                        bool bVertAdd = (j == 3 || j == 4);
                        int iCount = bHorzAdd ? cntY : (bVertAdd ? cntX : 1);
                        int maxJ = (j < 3) ? maxj - 1 : ((j > 4) ? maxj + cntX : maxj);
                        int maxI = (j == 0 || j == 3 || j == 5) ? maxi - 1 : ((j == 2 || j == 4 || j == 7) ? maxi + cntY : maxi);
                        bool testRet = true;
                        float theAdd = 0;
                        for (int k = 0; k < iCount; k++) {
                            if (bHorzAdd)
                                maxI = maxi + k;
                            else if (bVertAdd)
                                maxJ = maxj + k;
                            if (maxJ >= 0 && maxJ < m && maxI >= 0 && maxI < n) {
                                theIndex = maxJ * n + maxI;
                                if (maxList [theIndex] != 1) {
                                    testRet = false;
                                    break;
                                } else
                                    theAdd += maxArea [theIndex];
                            } else {
                                testRet = false;
                                break;
                            }
                        }
                        if (testRet) {
                            addDirList [j] = 1;
                            addValList [j] = theAdd;
                        }
                    }
                    
                    // A corner cell may be taken only together with both sides it touches. Corner
                    // 1 needs 1, 0 and 3, and corner 2 needs 1, 2 and 4. Corners 3 and 4 need 6
                    // with 5 and 3, and 6 with 7 and 4. Chosen directions are set to 2, so growth
                    // always keeps a rectangle.
                    if (addDirList [1] + addDirList [6] + addDirList [3] + addDirList [4] > 0) {
                        bool bCorner1 = false;
                        bool bCorner2 = false;
                        bool bCorner3 = false;
                        bool bCorner4 = false;
                        if (addDirList [1] > 0) {
                            if (addDirList [0] + addDirList [3] > 1)
                                bCorner1 = true;
                            if (addDirList [2] + addDirList [4] > 1)
                                bCorner2 = true;
                        }
                        if (addDirList [6] > 0) {
                            if (addDirList [5] + addDirList [3] > 1)
                                bCorner3 = true;
                            if (addDirList [7] + addDirList [4] > 1)
                                bCorner4 = true;
                        }
                        if (bCorner1 || bCorner2 || bCorner3 || bCorner4) {
                            if (bCorner1 && bCorner2) {
                                if (bCorner3 && bCorner4) {
                                    for (int j = 0; j < 8; j++)
                                        addDirList [j] = 2;
                                } else {
                                    addDirList [0] = 2;
                                    addDirList [1] = 2;
                                    addDirList [2] = 2;
                                    addDirList [3] = 2;
                                    addDirList [4] = 2;
                                }
                            } else if (bCorner3 && bCorner4) {
                                addDirList [3] = 2;
                                addDirList [4] = 2;
                                addDirList [5] = 2;
                                addDirList [6] = 2;
                                addDirList [7] = 2;
                            } else if (bCorner1 && bCorner3) {
                                addDirList [0] = 2;
                                addDirList [3] = 2;
                                addDirList [5] = 2;
                                addDirList [1] = 2;
                                addDirList [6] = 2;
                            } else if (bCorner2 && bCorner4) {
                                addDirList [2] = 2;
                                addDirList [4] = 2;
                                addDirList [7] = 2;
                                addDirList [1] = 2;
                                addDirList [6] = 2;
                            } else if (bCorner1) {
                                addDirList [0] = 2;
                                addDirList [1] = 2;
                                addDirList [3] = 2;
                            } else if (bCorner2) {
                                addDirList [1] = 2;
                                addDirList [2] = 2;
                                addDirList [4] = 2;
                            } else if (bCorner3) {
                                addDirList [3] = 2;
                                addDirList [5] = 2;
                                addDirList [6] = 2;
                            } else if (bCorner4) {
                                addDirList [4] = 2;
                                addDirList [6] = 2;
                                addDirList [7] = 2;
                            }
                        } else {
                            // With no usable corner, two opposite free sides are taken together.
                            // Otherwise the single free side with the largest added area wins,
                            // checked in the order 1, 6, 3, 4, with ties going to the earlier one;
                            // in the L example, 6 and 4 both add 1,000,000 and 6 wins. If none
                            // adds area, the break ends growth. When no side is free, the block is
                            // skipped and the loop runs until exp reaches 100 without change.
                            if (addDirList [1] + addDirList [6] > 1) {
                                addDirList [1] = 2;
                                addDirList [6] = 2;
                            } else if (addDirList [3] + addDirList [4] > 1) {
                                addDirList [3] = 2;
                                addDirList [4] = 2;
                            } else {
                                int maxDirIdx = 0;
                                float maxDirVal = 0;
                                int[] idxList = { 1, 6, 3, 4 };
                                for (int xI = 0; xI < 4; xI++) {
                                    int idx = idxList [xI];
                                    if (addDirList [idx] == 1 && addValList [idx] > maxDirVal) {
                                        maxDirIdx = idx;
                                        maxDirVal = addValList [idx];
                                    }
                                }
                                if (maxDirIdx > 0) {
                                    addDirList [maxDirIdx] = 2;
                                } else {
                                    exp = 100;
                                    break;
                                }
                            }
                        }
                        
                        // do expand
                        theIndex = maxj * n + maxi;
                        for (int j = 0; j < 8; j++) {
                            if (addDirList [j] == 2) {
                                int maxJ = maxj;
                                int maxI = maxi;
                                bool bHorzAdd = (j == 1 || j == 6);
                                bool bVertAdd = (j == 3 || j == 4);
                                int iCount = bHorzAdd ? cntY : (bVertAdd ? cntX : 1);
                                maxJ = (j < 3) ? maxj - 1 : ((j > 4) ? maxj + cntX : maxj);
                                maxI = (j == 0 || j == 3 || j == 5) ? maxi - 1 : ((j == 2 || j == 4 || j == 7) ? maxi + cntY : maxi);
                                for (int k = 0; k < iCount; k++) {
                                    if (bHorzAdd)
                                        maxI = maxi + k;
                                    else if (bVertAdd)
                                        maxJ = maxj + k;
                                    if (maxJ >= 0 && maxJ < m && maxI >= 0 && maxI < n) {
                                        theIndex = maxJ * n + maxI;
                                        maxList [theIndex] = 2;
                                    }
                                }
                            }
                        }
                        // Order matters when both opposite rows grow. maxj and cntX are adjusted
                        // for the row before first, and the row after is then read at maxj + cntX
                        // + 1, which still lands one row past the old span. Example: rows 2..3
                        // (maxj 2, cntX 2) growing both ways give maxj 1, cntX 4 and maxY =
                        // yList[5]. Columns follow the same pattern with maxi and cntY.
                        if (addDirList [0] == 2 || addDirList [1] == 2 || addDirList [2] == 2) {
                            minY = yList [maxj - 1];
                            cntX++;
                            maxj--;
                        }
                        if (addDirList [5] == 2 || addDirList [6] == 2 || addDirList [7] == 2) {
                            maxY = yList [maxj + cntX + 1];
                            cntX++;
                        }
                        if (addDirList [0] == 2 || addDirList [3] == 2 || addDirList [5] == 2) {
                            minX = xList [maxi - 1];
                            cntY++;
                            maxi--;
                        }
                        if (addDirList [2] == 2 || addDirList [4] == 2 || addDirList [7] == 2) {
                            maxX = xList [maxi + cntY + 1];
                            cntY++;
                        }
                    }
                }
                
                // The lists are ascending, so minX and minY are the smaller grid values and the
                // width and height come out non-negative, in the same units as the region points.
                Rect testRT = new Rect (minX, minY, (maxX - minX), (maxY - minY));
                retList.Add (testRT);
            }
            
            return retList;
        }
    }
}
