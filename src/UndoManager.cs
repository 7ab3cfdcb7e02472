/*
 * Records edits to ThingObjects so they can be undone and redone, keeping the history in a 20-slot
 * ring of ActionSlices behind a lazily created singleton. StartAction snapshots each thing's
 * transform value and parent; EndAction snapshots them again, keeps only the actions that changed,
 * stores them as one slice at m_Index and marks the wedding as edited. Undo steps m_Index back and
 * restores the earlier values, Redo applies the later values and steps forward, and both then hand
 * every thing to WeddingManager.LoadThingFromSlice with a parent and type flags. A new record
 * drops any slices waiting to be redone.
 */
using UnityEngine;
using System.Collections.Generic;

public class UndoManager
{
    // singleton module
    private static UndoManager _instance = null;
    public static UndoManager Instance
    {
        get {
            if (_instance == null)
            {
                _instance = new UndoManager();
            }
            
            return _instance;
        }
    }

    public enum ActionType
    {
        Move = 1,
        Rotate = 2,
        Scale = 3,
        Add = 4,
        Delete = 5,
        MoveTo = 6
    }

    public class Action {
        private ThingObject m_Thing = null;
        private ActionType m_Type;
        private Vector3 m_LastValue;
        private Vector3 m_Value;
        private ThingObject m_LastParent = null;
        private ThingObject m_Parent = null;

        /// <summary>
        /// Only Move, Rotate and Scale read a transform value; for Add, Delete and MoveTo both
        /// values stay zero and only the parent is recorded.
        /// </summary>
        public Action(ThingObject to, ActionType type)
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
            m_LastParent = m_Thing.ParentThing;
            m_Parent = m_LastParent;
        }

        public ThingObject thing
        {
            get { return m_Thing; }
        }

        public ActionType type
        {
            get { return m_Type; }
        }

        public ThingObject parent
        {
            get { return m_Parent; }
        }

        public ThingObject lastParent
        {
            get { return m_LastParent; }
        }

        /// <summary>
        /// Returns whether the action is worth keeping: Add, Delete and MoveTo always count, the
        /// others only if the value changed; with a null thing nothing is read and false comes
        /// back.
        /// </summary>
        public bool SetDone()
        {
            bool chunkForce = false;
            if (m_Thing != null)
            {
                if (m_Type == ActionType.Move)
                {
                    m_Value = m_Thing.gameObject.transform.position;
                }
                else if (m_Type == ActionType.Rotate)
                {
                    // Rotation is stored as Euler angles and rebuilt with Quaternion.Euler on undo
                    // and redo.
                    m_Value = m_Thing.gameObject.transform.rotation.eulerAngles;
                }
                else if (m_Type == ActionType.Scale)
                {
                    m_Value = m_Thing.gameObject.transform.localScale;
                }
                else
                {
                    chunkForce = true;
                }

                m_Parent = m_Thing.ParentThing;
            }

            return chunkForce || (m_Value != m_LastValue);
        }

        public void Undo()
        {
            // Add, Delete and MoveTo leave the transform unchanged here; only Move, Rotate and
            // Scale write a value back.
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

    public class ActionSlice {
        private List<Action> m_ActionList = new List<Action>();
        public ActionSlice() {
        }

        public List<Action> actionList {
            get { return m_ActionList; }
        }

        public void Clear() {
            m_ActionList.Clear();
        }

        public void Add(Action action)
        {
            m_ActionList.Add(action);
        }

        public void Undo()
        {
            foreach (Action act in m_ActionList)
            {
                act.Undo();
            }
        }

        public void Redo()
        {
            foreach (Action act in m_ActionList)
            {
                act.Redo();
            }
        }
    }

    /// <summary>
    /// The ring has 20 slots, but at most 19 slices can be undone, because the oldest is dropped
    /// when recording reaches m_UndoIndex.
    /// </summary>
    private const int m_MaxCount = 20;
    private ActionSlice[] m_ActionBuffer = new ActionSlice[m_MaxCount];
    private int m_Index = 0;
    private int m_RedoIndex = 0;
    private int m_UndoIndex = 0;
    private ActionSlice m_CurrentAction = new ActionSlice();

    public int RecordCount()
    {
        // Counts slices from m_UndoIndex to m_RedoIndex; five records after a reset give 5. The
        // count wraps around the ring, and equal indices mean an empty history.
        return (m_RedoIndex - m_UndoIndex + m_MaxCount) % m_MaxCount;
    }

    /// <summary>
    /// Only the indices are cleared; old slices stay in the buffer until overwritten but are out of
    /// reach.
    /// </summary>
    public void Reset()
    {
        m_Index = 0;
        m_RedoIndex = 0;
        m_UndoIndex = 0;
    }

    public void StartAction(ThingObject to, ActionType type)
    {
        // Starting a new action discards any pending one that EndAction never closed.
        m_CurrentAction.Clear();
        m_CurrentAction.Add(new Action(to, type));
    }

    public void StartAction(List<ThingObject> toList, ActionType type)
    {
        m_CurrentAction.Clear();
        foreach (ThingObject to in toList)
        {
            m_CurrentAction.Add(new Action(to, type));
        }
    }

    public void EndAction()
    {
        // A fresh slice holds the kept actions, so the next StartAction clearing m_CurrentAction
        // does not empty the stored history.
        ActionSlice currentSlice = new ActionSlice();
        foreach (Action act in m_CurrentAction.actionList)
        {
            if (act.SetDone())
            {
                currentSlice.actionList.Add(act);
            }
        }

        if (currentSlice.actionList.Count > 0)
        {
            m_ActionBuffer[m_Index] = currentSlice;
            // The test uses the old value: storing at slot 19 moves m_Index to 20 and then wraps
            // it to 0.
            if (m_Index++ >= (m_MaxCount - 1))
            {
                m_Index = 0;
            }

            // Setting the redo end to the new position discards slices that were undone but not
            // redone.
            m_RedoIndex = m_Index;
            // Buffer full: after 19 records from a reset m_Index is 19; the 20th stores at 19,
            // wraps to 0 and meets m_UndoIndex 0, so m_UndoIndex moves to 1 and the oldest slice
            // is lost.
            if (m_Index == m_UndoIndex)
            {
                if (m_UndoIndex++ >= (m_MaxCount - 1))
                {
                    m_UndoIndex = 0;
                }
            }

            WeddingManager.Instance.SetEdited();
        }
    }

    public bool Undo()
    {
        if (m_Index != m_UndoIndex)
        {
            // Undo steps back before reading and Redo reads before stepping forward, so both reach
            // the same slot.
            if (m_Index-- <= 0)
            {
                m_Index = m_MaxCount - 1;
            }

            ActionSlice action = m_ActionBuffer[m_Index];
            action.Undo();
            foreach (Action act in action.actionList)
            {
                // Undo passes the parent from before the action, and the Add and Delete flags sit
                // in the opposite argument positions from Redo.
                WeddingManager.Instance.LoadThingFromSlice(act.thing, act.lastParent, (act.type == ActionType.Delete), (act.type == ActionType.Add), act.type == ActionType.MoveTo);
            }

            return true;
        }

        return false;
    }

    public bool Redo()
    {
        if (m_Index != m_RedoIndex)
        {
            ActionSlice action = m_ActionBuffer[m_Index++];
            action.Redo();
            // Wrap after the post-increment: reading slot 19 leaves m_Index at 20, which becomes
            // 0.
            if (m_Index >= m_MaxCount)
            {
                m_Index = 0;
            }

            foreach (Action act in action.actionList)
            {
                WeddingManager.Instance.LoadThingFromSlice(act.thing, act.parent, (act.type == ActionType.Add), (act.type == ActionType.Delete), act.type == ActionType.MoveTo);
            }

            return true;
        }

        return false;
    }
}
