/*
 * Keeps a bounded, linear undo/redo history of point, region, thickness and colour edits, and
 * replays it against RegionManage. Callers apply an edit first and then record it through
 * RecordRegionExecute or RecordPointExecute. Each record drops any entries that were undone but
 * not redone, appends an UndoData, and removes the oldest entry once more than twenty are held.
 * Undo and Redo move one cursor over the list and call UnExecute or Execure, which turn the stored
 * before or after values back into RegionManage calls and model-update events. Both record methods
 * share this one lazily created instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorbeLix
{
    public class DUndoManage
    {
        private static DUndoManage _instance;
        //撤销数据
        private List<UndoData> undoDatas = new List<UndoData>();
        //index of next undoData to be update
        private int curIndex;
        /// <summary>
        /// This caps the number of stored entries. A record that pushes the count past it removes
        /// index 0 and moves the cursor down by one, so no more than twenty steps can be undone.
        /// </summary>
        private int maxCapacity = 20;

        public static DUndoManage Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DUndoManage();
                return _instance;
            }
        }

        /// <summary>
        /// 记录区域的操作
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="undoType">不同的类型操作，记录的数据不同</param>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        /// <param name="pos1"></param>
        /// <param name="pos2"></param>
        public void RecordRegionExecute(DRegion r1, UndoType undoType, Color color1 = new Color(), Color color2 = new Color(), Vector2 pos1 = new Vector2(), Vector2 pos2 = new Vector2())
        {
            //如果是回退状态
            while (curIndex < undoDatas.Count)
            {
                //移除发生撤销记录时，重新操作新流程，需要移除后面的数据记录
                undoDatas.RemoveAt(undoDatas.Count - 1);
            }

            // Adding a region, deleting a region and changing thickness always get their own
            // entry, so repeated thickness changes are undone one at a time.
            if (undoType == UndoType.ADDRegion || undoType == UndoType.DeleteRegion || undoType == UndoType.Thick)
            {
                UndoData data = new UndoData();
                // SetDRegion keeps only what the type needs: the colours for the three colour
                // types, the positions for Thick, and just the region and type for adding or
                // deleting a region.
                data.SetDRegion(r1, undoType, color1, color2, pos1, pos2);
                undoDatas.Add(data);
                curIndex++;
            }
            else
            {
                // Every other type, which for the callers shown means a colour type, merges into
                // the newest entry when that entry has the same type. Only its end colour is
                // replaced and the cursor stays put, so blue then green after red becomes one
                // red-to-green step. The newest entry is at curIndex - 1 here because the redo
                // tail was just cut.
                if (undoDatas.Count != 0 && undoDatas[undoDatas.Count - 1].type == undoType)
                {
                    UndoData data = undoDatas[undoDatas.Count - 1];
                    data.endColor = color2;
                }
                else
                {
                    UndoData data = new UndoData();
                    data.SetDRegion(r1, undoType, color1, color2);
                    undoDatas.Add(data);
                    curIndex++;
                }
            }

            // For example, with twenty entries and the cursor at 20, a new record makes 21. Index
            // 0 is dropped and the cursor goes back to 20, so it still points just past the newest
            // entry.
            if (undoDatas.Count > maxCapacity)
            {
                undoDatas.RemoveAt(0);
                curIndex--;
            }
        }

        /// <summary>
        /// 记录点的操作，增加删除与移动
        /// </summary>
        /// <param name="point"></param>
        /// <param name="undoType"></param>
        /// <param name="pos1"></param>
        /// <param name="pos2"></param>
        /// <param name="line"></param>
        public void RecordPointExecute(DPoint point, UndoType undoType, Vector2 pos1, Vector2 pos2, DLine line = null)
        {
            //如果是回退状态
            while (curIndex < undoDatas.Count)
            {
                //移除发生撤销记录时，重新操作新流程，需要移除后面的数据记录
                undoDatas.RemoveAt(undoDatas.Count - 1);
            }

            // Unlike colour records, point records never merge, so each call adds exactly one undo
            // step.
            UndoData data = new UndoData();
            data.SetPoint(point, undoType, pos1, pos2, line);
            undoDatas.Add(data);
            curIndex++;

            // This uses the same trimming rule as RecordRegionExecute. Both methods share the list
            // and the cursor, so point and region edits are undone in the order they were
            // recorded.
            if (undoDatas.Count > maxCapacity)
            {
                undoDatas.RemoveAt(0);
                curIndex--;
            }
        }


        //是否可以撤回
        public bool IsCanUndo()
        {
            // This is true only while at least one applied entry lies before the cursor. Undo uses
            // the same test.
            if (curIndex <= 0 || undoDatas.Count == 0)
                return false;

            return true;
        }

        //是否可以反撤销
        public bool IsCanRedo()
        {
            // Entries at or after the cursor were undone and not yet redone. Any new record
            // deletes them, so this turns false after a fresh edit.
            if (curIndex < undoDatas.Count)
                return true;

            return false;
        }

        //重置撤销列表
        public void Clear()
        {
            curIndex = 0;
            undoDatas.Clear();
        }

        //反撤销
        public bool Redo()
        {
            if (curIndex < undoDatas.Count)
            {
                // Redo replays the entry at the cursor and then advances, the mirror of Undo. For
                // example, with three entries and the cursor at 1, Redo reapplies entry 1 and
                // leaves the cursor at 2.
                UndoData data = undoDatas[curIndex];
                Execure(data);
                curIndex++;

                return true;
            }
            return false;
        }

        //撤销
        public bool Undo()
        {
            if (curIndex <= 0 || undoDatas.Count == 0)
                return false;

            // The cursor steps back before reading because it points one past the last applied
            // entry. With the cursor at 3, entry 2 is reverted and the cursor stays at 2 for a
            // later Redo.
            curIndex--;
            UndoData undoData = undoDatas[curIndex];
            UnExecute(undoData);

            return true;
        }

        //重新执行操作
        private void Execure(UndoData data)
        {
            // This applies the after state of an entry. Adds and deletes are replayed as recorded,
            // a move goes to endPos, thickness takes endPos.x and colours take endColor.
            switch (data.type)
            {
                case UndoType.ADDPoint:
                    RegionManage.Instance.AddPoint(data.dPoint, data.dLine);
                    break;

                case UndoType.DeletePoint:
                    RegionManage.Instance.DeletePoint(data.dPoint, false, data.dLine);
                    break;

                case UndoType.MovePoint:
                    RegionManage.Instance.MovePoint(data.dPoint, data.endPos);
                    break;

                case UndoType.ADDRegion:
                    RegionManage.Instance.AddRegion(data.dRegion);
                    break;

                case UndoType.DeleteRegion:
                    RegionManage.Instance.DeleteRegion(data.dRegion, false);
                    break;

                case UndoType.Thick:
                    // Thickness is written to outRegion rather than to the entry's region. Only x
                    // is read because AssignmentValue stores the thickness there.
                    RegionManage.Instance.outRegion.regionThick = data.endPos.x;
                    // Thickness and colour cases raise onModeUpdate with the entry's region after
                    // changing state, so listeners see the new value.
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;

                case UndoType.FrontColor:
                    RegionManage.Instance.ModelMaterial.FrontMat.SetColor(data.endColor);
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;

                case UndoType.EdgeColor:
                    RegionManage.Instance.ModelMaterial.EdgeMat.SetColor(data.endColor);
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;

                case UndoType.HoleColor:
                    RegionManage.Instance.ModelMaterial.HoleMat.SetColor(data.endColor);
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;
            }
        }

        //撤回数据
        private void UnExecute(UndoData data)
        {
            // Each case inverts the matching Execure case: adds become deletes, deletes become
            // adds, and moves, thickness and colours take the start values.
            switch (data.type)
            {
                case UndoType.ADDPoint:
                    RegionManage.Instance.DeletePoint(data.dPoint, false, data.dLine);
                    break;

                case UndoType.DeletePoint:
                    // dLine is the bridging line DeletePoint made; AddPoint splits it again.
                    RegionManage.Instance.AddPoint(data.dPoint, data.dLine);
                    break;

                case UndoType.MovePoint:
                    RegionManage.Instance.MovePoint(data.dPoint, data.startPos);
                    break;

                case UndoType.ADDRegion:
                    RegionManage.Instance.DeleteRegion(data.dRegion, false);
                    break;

                case UndoType.DeleteRegion:
                    RegionManage.Instance.AddRegion(data.dRegion);
                    break;

                case UndoType.Thick:
                    // startPos.x holds the thickness read before the change, so undo restores that
                    // value.
                    RegionManage.Instance.outRegion.regionThick = data.startPos.x;
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;

                case UndoType.FrontColor:
                    RegionManage.Instance.ModelMaterial.FrontMat.SetColor(data.startColor);
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;

                case UndoType.EdgeColor:
                    RegionManage.Instance.ModelMaterial.EdgeMat.SetColor(data.startColor);
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;

                case UndoType.HoleColor:
                    RegionManage.Instance.ModelMaterial.HoleMat.SetColor(data.startColor);
                    RegionManage.Instance.onModeUpdate.Invoke(data.dRegion, EventType.ModelUpdate);
                    break;
            }
        }
    }


    /// <summary>
    /// Each instance is one history entry. Which fields matter depends on type; the rest keep the
    /// constructor defaults.
    /// </summary>
    public class UndoData
    {
        //对应的区域
        public DRegion dRegion;

        //对应的点
        public DPoint dPoint;

        //对应的线段
        public DLine dLine;

        //记录起始的位置,用来表示移动
        public Vector2 startPos;

        //记录终止的位置，用来表示移动
        public Vector2 endPos;
        public Color startColor;
        public Color endColor;

        //数据类型
        public UndoType type;

        /// <summary>
        /// These defaults are placeholders, because both recording methods call SetDRegion or
        /// SetPoint, which overwrite the type.
        /// </summary>
        public UndoData()
        {
            dRegion = null;
            dPoint = null;
            dLine = null;
            startPos = Vector2.zero;
            endPos = Vector2.zero;
            startColor = Color.white;
            endColor = Color.white;
            type = UndoType.ADDRegion;
        }

        public void SetDRegion(DRegion r1, UndoType undoType, Color color1 = new Color(), Color color2 = new Color(), Vector2 pos1 = new Vector2(), Vector2 pos2 = new Vector2())
        {
            dRegion = r1;
            type = undoType;

            // Types other than the colour types and Thick leave the colours and positions at their
            // defaults.
            if (undoType == UndoType.FrontColor || undoType == UndoType.EdgeColor || undoType == UndoType.HoleColor)
            {
                startColor = color1;
                endColor = color2;
            }
            else if (undoType == UndoType.Thick)
            {
                startPos = pos1;
                endPos = pos2;
            }
        }

        /// <summary>
        /// Both positions are kept for every point type, the line only for ADDPoint and DeletePoint.
        /// </summary>
        public void SetPoint(DPoint point, UndoType undoType, Vector2 pos1, Vector2 pos2, DLine line = null)
        {
            dPoint = point;
            type = undoType;
            startPos = pos1;
            endPos = pos2;
            if (undoType == UndoType.ADDPoint || undoType == UndoType.DeletePoint)
            {
                dLine = line;
            }
        }
    }
}
