/*
 * Records edits for two separate layouts, the hall and the decorate view, and replays them
 * backwards or forwards. Callers bracket a transform or material edit with StartAction and
 * EndAction, which take the before value and then the after value into a slice, while SaveAction
 * stores a whole-layout region snapshot. Each slice goes into a fixed ring in CRUndoData, whose
 * three indexes mark the oldest undoable slot, the cursor and the end of redo. Undo and Redo on
 * the singleton pick a ring by isDecorateMode, pull a slice and apply it either through the slice
 * itself or, for region snapshots, by loading the layout. The mode must stay the same between a
 * StartAction and its EndAction, since each ring keeps its own pending slice.
 */
using UnityEngine;
using System.Collections.Generic;
using FenvoVan;

public class CRUndoManager
{
    /// <summary>
    /// Move, Rotate and Scale carry a transform value; Add and Delete carry none and are handled by
    /// the layout call in the manager's Undo and Redo.
    /// </summary>
    public enum ActionType
    {
        Move = 1,
        Rotate = 2,
        Scale = 3,
        Add = 4,
        Delete = 5,
    }

    /// <summary>
    /// Selects which payload a CRActionSlice uses: a CRAction list, a region layout snapshot, or
    /// one material change.
    /// </summary>
    public enum ActionSliceType
    {
        Thing = 1,
        Region = 2,
        Material = 3,
    }

    /// <summary>
    /// Holds the before and after transform value of one thing for one edit, both as Vector3, with
    /// rotation kept as Euler angles.
    /// </summary>
    public class CRAction
    {
        private ThingObject m_Thing;
        private ActionType m_Type;
        private Vector3 m_LastValue;
        private Vector3 m_Value;

        /// <summary>
        /// The before value is read from the live transform here, so this must run before the edit
        /// starts; Add and Delete leave both values at the zero vector. m_Value starts equal to it,
        /// so an action never passed to SetDone reads as unchanged.
        /// </summary>
        public CRAction(ThingObject to, ActionType type)
        {
            m_Thing = to;
            m_Type = type;
            if (type == ActionType.Move)
            {
                m_LastValue = m_Thing.gameObject.transform.position;
            }
            else if (type == ActionType.Rotate)
            {
                m_LastValue = m_Thing.gameObject.transform.rotation.eulerAngles;
            }
            else if (type == ActionType.Scale)
            {
                m_LastValue = m_Thing.gameObject.transform.localScale;
            }
            m_Value = m_LastValue;
        }

        public ThingObject thing { get { return m_Thing; } }
        public ActionType type { get { return m_Type; } }

        /// <summary>
        /// Reads the after value and reports whether the action is worth keeping: Add and Delete
        /// count whenever the thing exists, other types only when the value moved. Unity's Vector3
        /// inequality is approximate, so a drag ending within about 1e-5 of its start is dropped. A
        /// null thing leaves m_Value equal to m_LastValue and gives false.
        /// </summary>
        public bool SetDone()
        {
            bool valid = false;
            if (m_Thing != null)
            {
                if (m_Type == ActionType.Move)
                {
                    m_Value = m_Thing.gameObject.transform.position;
                }
                else if (m_Type == ActionType.Rotate)
                {
                    m_Value = m_Thing.gameObject.transform.rotation.eulerAngles;
                }
                else if (m_Type == ActionType.Scale)
                {
                    m_Value = m_Thing.gameObject.transform.localScale;
                }
                else if (m_Type == ActionType.Add || m_Type == ActionType.Delete)
                {
                    valid = true;
                }
            }
            return valid || m_Value != m_LastValue;
        }
        /// <summary>
        /// Writes the before value back; rotation is rebuilt from the stored Euler angles. Add and
        /// Delete change nothing here.
        /// </summary>
        public void Undo()
        {
            if (m_Thing != null)
            {
                if (m_Type == ActionType.Move)
                {
                    m_Thing.gameObject.transform.position = m_LastValue;
                }
                else if (m_Type == ActionType.Rotate)
                {
                    m_Thing.gameObject.transform.rotation = Quaternion.Euler(m_LastValue);
                }
                else if (m_Type == ActionType.Scale)
                {
                    m_Thing.gameObject.transform.localScale = m_LastValue;
                }
            }
        }
        /// <summary>
        /// Uses the after value, so it matches the edit only once SetDone has filled m_Value.
        /// </summary>
        public void Redo()
        {
            if (m_Thing != null)
            {
                if (m_Type == ActionType.Move)
                {
                    m_Thing.gameObject.transform.position = m_Value;
                }
                else if (m_Type == ActionType.Rotate)
                {
                    m_Thing.gameObject.transform.rotation = Quaternion.Euler(m_Value);
                }
                else if (m_Type == ActionType.Scale)
                {
                    m_Thing.gameObject.transform.localScale = m_Value;
                }
            }
        }
    }

    /// <summary>
    /// Keeps a before and an after copy of one material, plus the region and decorate passed in,
    /// which the manager uses for its refresh event.
    /// </summary>
    public class CRActionMat
    {
        private CRMaterial m_Mat;
        private CRRegion m_RelatedRegion;
        private CRDecorate m_RelatedDecorate;
        private CRMaterial m_lastValue;
        private CRMaterial m_Value;

        /// <summary>
        /// The before copy is a new CRMaterial filled from the live one, so later edits to m_Mat
        /// leave it as it was. m_Value first points at that same copy, so Redo before SetDone
        /// restores the before state.
        /// </summary>
        public CRActionMat(CRMaterial mat, CRRegion region = null, CRDecorate decorate = null)
        {
            m_Mat = mat;
            m_RelatedRegion = region;
            m_RelatedDecorate = decorate;
            m_lastValue = new CRMaterial();
            m_lastValue.Clone(m_Mat);
            m_Value = m_lastValue;
        }
        public CRRegion relatedRegion { get { return m_RelatedRegion; } }
        public CRDecorate relatedDecorate { get { return m_RelatedDecorate; } }

        /// <summary>
        /// Takes a second, separate copy as the after state. The result is false in every path;
        /// EndAction keeps a material slice on whether materialAction is set, not on this value.
        /// </summary>
        public bool SetDone()
        {
            bool valid = false;
            if (m_Mat != null)
            {
                m_Value = new CRMaterial();
                m_Value.Clone(m_Mat);
            }
            return valid;
        }
        /// <summary>
        /// Clone is called on the live material with the snapshot as argument, the reverse of how
        /// the snapshot was taken, so the live object keeps its identity.
        /// </summary>
        public void Undo()
        {
            if (m_Mat != null)
            {
                m_Mat.Clone(m_lastValue);
            }
        }
        public void Redo()
        {
            if (m_Mat != null)
            {
                m_Mat.Clone(m_Value);
            }
        }
    }

    /// <summary>
    /// One undo step, the unit stored in each ring slot. Only the payload matching m_DataType is
    /// used; region slices are applied by the manager through the layout, so Undo and Redo here do
    /// nothing for them.
    /// </summary>
    public class CRActionSlice
    {
        private ActionSliceType m_DataType;
        private CRUndoSlice m_RegionSlice;
        private CRActionMat m_MaterialAction;
        private List<CRAction> m_ActionList = new List<CRAction>();

        public CRActionSlice(ActionSliceType type, CRUndoSlice regSlice = null, CRActionMat matAction = null)
        {
            m_DataType = type;
            m_ActionList.Clear();
            m_RegionSlice = regSlice;
            m_MaterialAction = matAction;
        }
        public ActionSliceType dataType { get { return m_DataType; } }
        public bool isRegionSlice { get { return m_DataType == ActionSliceType.Region; } }
        public bool isThingSlice { get { return m_DataType == ActionSliceType.Thing; } }
        public bool isMaterialSlice { get { return m_DataType == ActionSliceType.Material; } }
        public List<CRAction> actionList { get { return m_ActionList; } }
        public CRUndoSlice regionSlice { get { return m_RegionSlice; } }
        public CRActionMat materialAction { get { return m_MaterialAction; } set { m_MaterialAction = value; } }

        /// <summary>
        /// Nulling materialAction here keeps a material edit from an earlier StartAction out of the
        /// next thing edit; otherwise a thing edit with no changes would still be stored, carrying
        /// that old material change.
        /// </summary>
        public void Clear()
        {
            m_ActionList.Clear();
            m_RegionSlice = null;
            m_MaterialAction = null;
        }
        public void Add(CRAction action)
        {
            m_ActionList.Add(action);
        }
        /// <summary>
        /// Each CRAction restores its own stored value, so list order does not affect the result
        /// unless one thing appears twice.
        /// </summary>
        public void Undo()
        {
            if (isThingSlice)
            {
                foreach (CRAction action in m_ActionList)
                {
                    action.Undo();
                }
            }
            else if (isMaterialSlice)
            {
                if (m_MaterialAction != null)
                {
                    m_MaterialAction.Undo();
                }
            }
        }
        public void Redo()
        {
            if (isThingSlice)
            {
                foreach (CRAction action in m_ActionList)
                {
                    action.Redo();
                }
            }
            else if (isMaterialSlice)
            {
                if (m_MaterialAction != null)
                {
                    m_MaterialAction.Redo();
                }
            }
        }
    }

    /// <summary>
    /// This is the ring capacity of CRUndoData's buffer.
    /// </summary>
    private const int m_MaxCount = 20;

    private static CRUndoManager _instance = null;
    /// <summary>
    /// Created on first read; the public constructor still allows separate instances, each with its
    /// own two rings.
    /// </summary>
    public static CRUndoManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CRUndoManager();
            }
            return _instance;
        }
    }
    public CRUndoManager() { }

    //*-- private variables
    private bool m_IsDecorateMode = false;
    /// <summary>
    /// Hall and decorate edits keep separate histories; every public call below picks one by
    /// m_IsDecorateMode at the moment of the call.
    /// </summary>
    private CRUndoData m_hallData = new CRUndoData();
    private CRUndoData m_decorateData = new CRUndoData();

    //*-- class CRUndoData
    private class CRUndoData
    {
        // 撤销队列
        private CRActionSlice[] m_ActionBuffer = new CRActionSlice[m_MaxCount];
        /// <summary>
        /// Scratch slice filled by StartAction and read by EndAction; because it is reused,
        /// EndAction copies its content into a new slice before storing it.
        /// </summary>
        private CRActionSlice m_CurrentAction = new CRActionSlice(ActionSliceType.Thing);
        /// <summary>
        /// m_Index is the cursor: the slot the next record is written to. m_UndoIndex is the oldest
        /// undoable slot and m_RedoIndex is one past the newest redoable slot; the cursor equal to
        /// either bound means nothing to undo or redo.
        /// </summary>
        private int m_Index;
        private int m_RedoIndex;
        private int m_UndoIndex;

        public bool canUndo { get { return !(m_Index == m_UndoIndex); } }
        public bool canRedo { get { return !(m_Index == m_RedoIndex); } }
        public int RecordCount()
        {
            // Counts the records between the undo start and the redo end, wrapping around the ring.
            return (m_RedoIndex - m_UndoIndex + m_MaxCount) % m_MaxCount;
        }

        /// <summary>
        /// Moves all three indexes to slot 0 without clearing slots, so old slices stay in the
        /// array but fall outside both ranges.
        /// </summary>
        public void Reset()
        {
            m_Index = 0;
            m_RedoIndex = 0;
            m_UndoIndex = 0;
        }

        /// <summary>
        /// The before value is taken now, so call this before moving the thing.
        /// </summary>
        public void StartAction(ThingObject to, ActionType type)
        {
            m_CurrentAction.Clear();
            m_CurrentAction.Add(new CRAction(to, type));
        }
        /// <summary>
        /// An empty list leaves the scratch slice empty, and the matching EndAction then records
        /// nothing.
        /// </summary>
        public void StartAction(List<ThingObject> toList, ActionType type)
        {
            m_CurrentAction.Clear();
            foreach (var thing in toList)
            {
                m_CurrentAction.Add(new CRAction(thing, type));
            }
        }
        /// <summary>
        /// Example: three things moved as a group where one ended where it started gives a
        /// two-action slice; if none moved and no material action is pending, no slot is used.
        /// </summary>
        public void EndAction()
        {
            // Any pending CRAction makes this a thing edit; an empty list means the scratch holds
            // a material edit or nothing.
            ActionSliceType type = m_CurrentAction.actionList.Count > 0 ? ActionSliceType.Thing : ActionSliceType.Material;
            CRActionMat matAction = m_CurrentAction.materialAction;
            CRActionSlice action = new CRActionSlice(type, null, matAction);
            if (type == ActionSliceType.Thing)
            {
                foreach (var ac in m_CurrentAction.actionList)
                {
                    if (ac.SetDone())
                    {
                        action.actionList.Add(ac);
                    }
                }
            }
            else if (matAction != null)
            {
                matAction.SetDone();
            }
            // Storing overwrites the cursor slot and moves m_RedoIndex to the new cursor, which
            // discards any redo steps.
            if (action.actionList.Count > 0 || action.materialAction != null)
            {
                m_ActionBuffer[m_Index] = action;
                if (++m_Index >= m_MaxCount)
                    m_Index = 0;
                m_RedoIndex = m_Index;
                // When the cursor meets the undo start the oldest step is dropped, so at most 19
                // steps stay undoable. Example: undo start 0 and cursor 19; the next store writes
                // slot 19, wraps the cursor to 0 and pushes the undo start to 1.
                if (m_Index == m_UndoIndex)
                {
                    if (++m_UndoIndex >= m_MaxCount)
                        m_UndoIndex = 0;
                }
            }
        }
        /// <summary>
        /// Starts a material edit: the before copy is taken now and the scratch list stays empty,
        /// so EndAction records a Material slice.
        /// </summary>
        public void StartAction(CRMaterial mat, CRRegion region, CRDecorate decorate)
        {
            m_CurrentAction.Clear();
            m_CurrentAction.materialAction = new CRActionMat(mat, region, decorate);
        }

        /// <summary>
        /// Stores a layout snapshot taken after a change. With setUndoWith it is stored even when
        /// not valid and m_UndoIndex moves to the new cursor, so the snapshot sits just before the
        /// undo range as a baseline that cannot itself be undone. Example after Reset: writing slot
        /// 0 leaves all three indexes at 1, so canUndo is false.
        /// </summary>
        public void SaveAction(CRUndoSlice slice, bool setUndoWith = false)
        {
            if (slice.isValid || setUndoWith)
            {
                CRActionSlice action = new CRActionSlice(ActionSliceType.Region, slice);
                m_ActionBuffer[m_Index] = action;
                if (++m_Index >= m_MaxCount)
                    m_Index = 0;
                m_RedoIndex = m_Index;
                if (setUndoWith)
                {
                    m_UndoIndex = m_Index;
                }
                else if (m_Index == m_UndoIndex)
                {
                    if (++m_UndoIndex >= m_MaxCount)
                        m_UndoIndex = 0;
                }
            }
        }
        /// <summary>
        /// Steps the cursor back one slot and returns what to apply. A thing or material slice is
        /// returned for reversal; a region slice holds the layout after its change, so the previous
        /// region snapshot is searched for instead, going back no further than the slot before
        /// m_UndoIndex.
        /// </summary>
        public CRActionSlice UndoAction()
        {
            CRActionSlice action = null;
            if (m_Index != m_UndoIndex)
            {
                if (--m_Index < 0)
                    m_Index = m_MaxCount - 1;
                // Example: baseline region in slot 0, undo start 1, a thing slice in 1 and a
                // region slice in 2, cursor 3. Undo moves the cursor to 2, finds no region in slot
                // 1, and returns the baseline in slot 0.
                if (m_ActionBuffer[m_Index].isRegionSlice)
                {
                    int ind = m_Index;
                    while (ind != m_UndoIndex)
                    {
                        ind = ind > 0 ? ind - 1 : m_MaxCount - 1;
                        if (m_ActionBuffer[ind].isRegionSlice)
                            break;
                    }
                    // This happens when no earlier undoable record is a region slice. The slot
                    // before the undo start then holds the baseline written by SaveAction with
                    // setUndoWith.
                    if (ind == m_Index || !m_ActionBuffer[ind].isRegionSlice)
                        ind = ind > 0 ? ind - 1 : m_MaxCount - 1;
                    // The null check covers an undo start at slot 0 with no baseline saved: the
                    // slot before it, 19, may never have been written.
                    if (m_ActionBuffer[ind] != null && m_ActionBuffer[ind].isRegionSlice)
                        action = m_ActionBuffer[ind];
                }
                else
                {
                    action = m_ActionBuffer[m_Index];
                }
            }
            return action;
        }
        /// <summary>
        /// Returns the slot at the cursor and advances; a region slice there already holds the
        /// after state, so no search is needed as in UndoAction.
        /// </summary>
        public CRActionSlice RedoAction()
        {
            CRActionSlice action = null;
            if (m_Index != m_RedoIndex)
            {
                action = m_ActionBuffer[m_Index];
                if (++m_Index >= m_MaxCount)
                    m_Index = 0;
            }
            return action;
        }
        /// <summary>
        /// Looks at the slot the next UndoAction will step to, without moving the cursor.
        /// </summary>
        public bool IsRegionUndo()
        {
            bool isRegionSlice = false;
            if (m_Index != m_UndoIndex)
            {
                int ind = m_Index > 0 ? m_Index - 1 : m_MaxCount - 1;
                isRegionSlice = m_ActionBuffer[ind].isRegionSlice;
            }
            return isRegionSlice;
        }
        /// <summary>
        /// Looks at the slot the next RedoAction will return, without moving the cursor.
        /// </summary>
        public bool IsRegionRedo()
        {
            bool isRegionSlice = false;
            if (m_Index != m_RedoIndex)
            {
                isRegionSlice = m_ActionBuffer[m_Index].isRegionSlice;
            }
            return isRegionSlice;
        }
    }

    //*-- public variables
    /// <summary>
    /// is in decorate mode?
    /// </summary>
    public bool isDecorateMode { get { return m_IsDecorateMode; } set { m_IsDecorateMode = value; } }
    /// <summary>
    /// can do undo?
    /// </summary>
    public bool canUndo { get { return m_IsDecorateMode ? m_decorateData.canUndo : m_hallData.canUndo; } }
    /// <summary>
    /// can do redo?
    /// </summary>
    public bool canRedo { get { return m_IsDecorateMode ? m_decorateData.canRedo : m_hallData.canRedo; } }
    /// <summary>
    /// is current undo a region undo with follow undo(only in decorate mode)?
    /// </summary>
    public bool isRegionUndo()
    {
        // Asks the ring chosen by the current mode.
        return m_IsDecorateMode ? m_decorateData.IsRegionUndo() : m_hallData.IsRegionUndo();
    }
    public bool isRegionRedo()
    {
        return m_IsDecorateMode ? m_decorateData.IsRegionRedo() : m_hallData.IsRegionRedo();
    }
    /// <summary>
    /// get actions' count.
    /// </summary>
    /// <returns>count.</returns>
    public int RecordCount()
    {
        // Counts from the undo start to the redo end, so steps already undone but still redoable
        // are included.
        return m_IsDecorateMode ? m_decorateData.RecordCount() : m_hallData.RecordCount();
    }
    /// <summary>
    /// reset queue's index to zero.
    /// </summary>
    public void Reset()
    {
        // In decorate mode only the decorate history is reset; in hall mode both are.
        if (m_IsDecorateMode)
        {
            m_decorateData.Reset();
        }
        else
        {
            m_decorateData.Reset();
            m_hallData.Reset();
        }
    }
    /// <summary>
    /// start a thing action
    /// </summary>
    /// <param name="to">thing</param>
    /// <param name="type">type</param>
    public void StartAction(ThingObject to, ActionType type)
    {
        if (m_IsDecorateMode)
        {
            m_decorateData.StartAction(to, type);
        }
        else
        {
            m_hallData.StartAction(to, type);
        }
    }
    /// <summary>
    /// start a thing action with thing list
    /// </summary>
    /// <param name="toList">thing list</param>
    /// <param name="type">type</param>
    public void StartAction(List<ThingObject> toList, ActionType type)
    {
        if (m_IsDecorateMode)
        {
            m_decorateData.StartAction(toList, type);
        }
        else
        {
            m_hallData.StartAction(toList, type);
        }
    }
    /// <summary>
    /// mark the action was complete.
    /// </summary>
    public void EndAction()
    {
        if (m_IsDecorateMode)
        {
            m_decorateData.EndAction();
        }
        else
        {
            m_hallData.EndAction();
        }
    }
    /// <summary>
    /// start a material action
    /// </summary>
    /// <param name="mat">material</param>
    /// <param name="region">region related to the material</param>
    /// <param name="decorate">decorate related to the material</param>
    public void StartAction(CRMaterial mat, CRRegion region, CRDecorate decorate = null)
    {
        if (m_IsDecorateMode)
        {
            m_decorateData.StartAction(mat, region, decorate);
        }
        else
        {
            m_hallData.StartAction(mat, region, decorate);
        }
    }
    /// <summary>
    /// save a region action.
    /// </summary>
    /// <param name="setUndoWith">is need set the operation to undo actions?</param>
    public void SaveAction(bool setUndoWith = false)
    {
        // In MyGlobal's Game mode no snapshot is taken or stored.
        if (MyGlobal.gameMode == MyGlobal.GameMode.Game)
        {
            return;
        }
        if (m_IsDecorateMode)
        {
            // The snapshot comes from the current mode's layout; UndoAction restores the region
            // snapshot before it and RedoAction restores this one.
            CRUndoSlice slice = CloseRegionManager.Instance.decorateLayout.SaveToSlice();
            m_decorateData.SaveAction(slice, setUndoWith);
        }
        else
        {
            CRUndoSlice slice = CloseRegionManager.Instance.hallLayout.SaveToSlice();
            m_hallData.SaveAction(slice, setUndoWith);
        }
    }

    /// <summary>
    /// to undo a action.
    /// </summary>
    /// <returns>true if an action was undone.</returns>
    public bool Undo()
    {
        // UndoAction has already moved the cursor when this returns; a null result means nothing
        // was applied.
        CRActionSlice action = m_IsDecorateMode ? m_decorateData.UndoAction() : m_hallData.UndoAction();
        if (action != null)
        {
            // A region snapshot replaces the whole layout of the current mode.
            if (action.isRegionSlice)
            {
                CRUndoSlice slice = action.regionSlice;
                if (m_IsDecorateMode)
                {
                    CloseRegionManager.Instance.decorateLayout.LoadFromSlice(slice);
                }
                else
                {
                    CloseRegionManager.Instance.hallLayout.LoadFromSlice(slice);
                }
            }
            else
            {
                action.Undo();
                // Transform values are restored first; in decorate mode the layout is then told
                // about each thing, which is the only handling Add and Delete receive. Outside
                // decorate mode only CRAction.Undo runs.
                if (action.isThingSlice)
                {
                    if (m_IsDecorateMode)
                    {
                        foreach (var ac in action.actionList)
                        {
                            // The flags are passed as (is Delete, is Add), the reverse of Redo, so
                            // undoing a Delete sends the same pair as redoing an Add.
                            CloseRegionManager.Instance.decorateLayout.LoadThingFromSlice(ac.thing,
                                ac.type == ActionType.Delete, ac.type == ActionType.Add);
                        }
                    }
                }
                else if (action.isMaterialSlice)
                {
                    if (m_IsDecorateMode)
                    {
                        // EndAction stores a material slice only when its materialAction is set;
                        // the Modify event is sent only in decorate mode.
                        CRActionMat acMat = action.materialAction;
                        CloseRegionManager.Instance.decorateLayout.DoMatEvent(acMat.relatedRegion, CREventType.Modify);
                    }
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// to redo a action.
    /// </summary>
    /// <returns>true if an action was redone.</returns>
    public bool Redo()
    {
        CRActionSlice action = m_IsDecorateMode ? m_decorateData.RedoAction() : m_hallData.RedoAction();
        if (action != null)
        {
            if (action.isRegionSlice)
            {
                CRUndoSlice slice = action.regionSlice;
                if (m_IsDecorateMode)
                {
                    CloseRegionManager.Instance.decorateLayout.LoadFromSlice(slice);
                }
                else
                {
                    CloseRegionManager.Instance.hallLayout.LoadFromSlice(slice);
                }
            }
            else
            {
                // Applies the after values; as in Undo, the layout is refreshed only in decorate
                // mode.
                action.Redo();
                if (action.isThingSlice)
                {
                    if (m_IsDecorateMode)
                    {
                        foreach (var ac in action.actionList)
                        {
                            // Flags in (is Add, is Delete) order, mirroring the undo call.
                            CloseRegionManager.Instance.decorateLayout.LoadThingFromSlice(ac.thing,
                                ac.type == ActionType.Add, ac.type == ActionType.Delete);
                        }
                    }
                }
                else if (action.isMaterialSlice)
                {
                    if (m_IsDecorateMode)
                    {
                        CRActionMat acMat = action.materialAction;
                        CloseRegionManager.Instance.decorateLayout.DoMatEvent(acMat.relatedRegion, CREventType.Modify);
                    }
                }
            }
            return true;
        }
        return false;
    }
}
