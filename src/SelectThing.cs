/*
 * Keeps the selection of scene things in one static list of transforms, from which
 * GetCurrSelectList drops destroyed entries. ActiveSelectObjectState and HideCurrSelectState add
 * and remove entries, toggle list-item highlights and call RefreshAxis. Edit commands read the
 * selection through GetSelectThings and delegate to WeddingManager. They record undo with
 * UndoManager, raise ThingManager events and update the object list through ShowObectListManage,
 * usually reselecting their results. The class also holds the pending-replace state and picks the
 * right-click menu type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 方案物体的选择：选中列表、剪切复制粘贴、成组拆组、替换
/// </summary>
public static class SelectThing
{
    public static PickUPType pickUPType = PickUPType.NoPickUp;
    /// <summary>
    /// 等待被替换的物体，非空时点击素材缩略图执行替换
    /// </summary>
    public static ThingObject replaceThingObj = null;
    /// <summary>
    /// Set by ReplaceMakerThingObj; CancleReplaceThing clears the target and the batch flag but
    /// leaves this texture.
    /// </summary>
    public static Texture2D replaceTexture = null;
    public static bool isBatchReplace = false;
    /// <summary>
    /// Keeps insertion order; the last entry anchors the axis. ActiveSelectObjectState keeps
    /// duplicates out.
    /// </summary>
    private static List<Transform> selectList = new List<Transform>();

    /// <summary>
    /// 返回实时的选中列表
    /// </summary>
    public static List<Transform> GetCurrSelectList()
    {
        // Destroyed things drop out, so callers never see a dead transform.
        selectList.RemoveAll(t => t == null);
        // This is the live list, not a copy. A caller that changes the selection while looping
        // must copy it first, as MakeCombineNewObject() does.
        return selectList;
    }

    public static bool IsExitCurrSelectList(Transform trans)
    {
        return selectList.Contains(trans);
    }

    public static bool IsPointOverGameObject(Vector3 screenPos)
    {
        // Always false when no EventSystem exists.
        return EventSystem.current != null && UITitleBar.IsPointOverGameObject(screenPos);
    }

    /// <summary>
    /// 是否正在拖动坐标轴
    /// </summary>
    public static bool IsControllAxis()
    {
        CoordAxisControl coord = GetCoordAxis();
        // Without an axis object or its component this is false.
        return coord != null && coord.IsDragging;
    }

    private static CoordAxisControl GetCoordAxis()
    {
        if (FindUIObject.axisTrans == null)
        {
            return null;
        }
        return FindUIObject.axisTrans.GetComponent<CoordAxisControl>();
    }

    private static ThingObject GetThing(Transform trans)
    {
        return trans != null ? trans.GetComponent<ThingObject>() : null;
    }

    public static List<ThingObject> GetSelectThings(bool withArea = false)
    {
        List<ThingObject> things = new List<ThingObject>();
        foreach (Transform trans in GetCurrSelectList())
        {
            ThingObject thing = GetThing(trans);
            // Areas are left out unless withArea is true, as it is for pasting and the right-click
            // menu.
            if (thing != null && (withArea || !thing.IsArea))
            {
                things.Add(thing);
            }
        }
        return things;
    }

    private static void ShowTip(string tip)
    {
        // When the top panel or its tip is missing, the tip is silently dropped.
        if (FindUIObject.topPanelManage != null && FindUIObject.topPanelManage.bubbleTipShow != null)
        {
            FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(tip);
        }
    }

    /// <summary>
    /// 坐标轴跟随最后选中的物体，没有选中时隐藏
    /// </summary>
    private static void RefreshAxis()
    {
        if (FindUIObject.axisTrans == null)
        {
            return;
        }
        List<Transform> list = GetCurrSelectList();
        if (list.Count > 0)
        {
            // Selecting A and then B puts the axis on B.
            FindUIObject.axisTrans.position = list[list.Count - 1].position;
            FindUIObject.axisTrans.gameObject.SetActive(true);
            CoordAxisControl coord = GetCoordAxis();
            if (coord != null)
            {
                coord.SetAxisShow();
            }
        }
        else
        {
            FindUIObject.axisTrans.gameObject.SetActive(false);
        }
    }

    public static void HideAllSelectState()
    {
        // Highlights are removed before the list is cleared; entries without a list item skip this
        // step.
        foreach (Transform trans in GetCurrSelectList())
        {
            SceneObjectRecordUIItem record = trans.GetComponent<SceneObjectRecordUIItem>();
            if (record && record.objectListItem != null)
            {
                record.HideOutlineAndUIHeightLight();
            }
        }
        selectList.Clear();
        if (FindUIObject.bottomPanelInputSlider != null)
        {
            FindUIObject.bottomPanelInputSlider.HideInputObjectInfoPanel();
        }
        if (FindUIObject.mouseRightShowPanel != null)
        {
            FindUIObject.mouseRightShowPanel.HidePanel();
        }
        // With the list now empty, this hides the axis.
        RefreshAxis();
    }

    public static void HideCurrSelectState(ThingObject thingObject, bool isClickUI)
    {
        if (thingObject == null)
        {
            // A null thing is logged and ignored.
            HBLog.Error("HideCurrSelectState------thingObject is miss");
            return;
        }
        SceneObjectRecordUIItem record = thingObject.GetComponent<SceneObjectRecordUIItem>();
        if (record && record.objectListItem != null)
        {
            if (isClickUI)
            {
                record.ClickUIHideOutlineAndUIHeightLight();
            }
            else
            {
                record.HideOutlineAndUIHeightLight();
            }
        }
        // Removal comes first so the count below already reflects it.
        selectList.Remove(thingObject.transform);
        if (FindUIObject.bottomPanelInputSlider != null)
        {
            // An empty selection hides the info panel; otherwise it is refreshed for the remaining
            // things.
            if (GetCurrSelectList().Count == 0)
            {
                FindUIObject.bottomPanelInputSlider.HideInputObjectInfoPanel();
            }
            else
            {
                FindUIObject.bottomPanelInputSlider.ShowUIWithTransform();
            }
        }
        RefreshAxis();
    }

    public static void ActiveSelectObjectState(ThingObject thingObject)
    {
        if (thingObject == null)
        {
            HBLog.Error("ActiveSelectObjectState-----thingObject is miss");
            return;
        }
        // Reselecting does not move an entry to the end: after A, B and then A again, the axis
        // stays on B.
        if (!selectList.Contains(thingObject.transform))
        {
            selectList.Add(thingObject.transform);
        }
        SceneObjectRecordUIItem record = thingObject.GetComponent<SceneObjectRecordUIItem>();
        if (record && record.objectListItem != null)
        {
            // 高亮列表项并刷新属性面板
            record.ShowOutlineAndUIHeightLight();
        }
        RefreshAxis();
    }

    /// <summary>
    /// 单选：清除其他选中后选中该物体
    /// </summary>
    public static void SimpleObjectSelectEffect(ThingObject thingObject, bool isRefesh)
    {
        // Clearing first leaves the thing as the only selected entry.
        HideAllSelectState();
        ActiveSelectObjectState(thingObject);
    }

    /// <summary>
    /// 多选：已选中则取消，否则加入
    /// </summary>
    public static void MultipleSelectObject(ThingObject thingObject, bool isClickUI)
    {
        // Toggles membership; isClickUI only chooses how the highlight is hidden.
        if (selectList.Contains(thingObject.transform))
        {
            HideCurrSelectState(thingObject, isClickUI);
        }
        else
        {
            ActiveSelectObjectState(thingObject);
        }
    }

    /// <summary>
    /// 物体被删除后：移出选中列表并删除其列表项
    /// </summary>
    public static void DeleteThingObj(ThingObject thingObject)
    {
        if (thingObject == null)
        {
            return;
        }
        // Leaves the selection before deletion so the panel and axis update. A pending replace
        // aimed at this thing is cancelled, which also resets the cursor.
        if (selectList.Contains(thingObject.transform))
        {
            HideCurrSelectState(thingObject, false);
        }
        if (replaceThingObj == thingObject)
        {
            CancleReplaceThing();
        }
        SceneObjectRecordUIItem record = thingObject.GetComponent<SceneObjectRecordUIItem>();
        if (record && record.objectListItem != null)
        {
            // The search-result copy of the list item goes too. The reference is then nulled so
            // later calls skip this block.
            ObjectListItem searchItem = record.objectListItem.GetSearchUIItem();
            if (searchItem != null)
            {
                Object.Destroy(searchItem.gameObject);
            }
            Object.Destroy(record.objectListItem.gameObject);
            record.objectListItem = null;
        }
        // Repositions the list items under the former parent.
        ShowObectListManage.SetRootNodeThingUIItemPos(thingObject.ParentThing);
    }

    private static void DeleteThing(ThingObject thing)
    {
        // The parent is read before deletion so the Delete event receives the parent the thing
        // had.
        ThingObject parent = thing.ParentThing;
        WeddingManager.Instance.DeleteThing(thing);
        DeleteThingObj(thing);
        ThingManager.DoThingEvent(thing, parent, ThingEventType.Delete);
    }

    public static void DestroySelectObject()
    {
        // Areas are never deleted here.
        List<ThingObject> things = GetSelectThings();
        if (things.Count == 0)
        {
            return;
        }
        foreach (ThingObject thing in things)
        {
            DeleteThing(thing);
        }
        // Also clears any selected areas that were left in the list.
        HideAllSelectState();
    }

    public static void DeletListThing(List<Transform> list)
    {
        // Entries that aren't things, or are areas, are skipped.
        foreach (Transform trans in list)
        {
            ThingObject thing = GetThing(trans);
            if (thing != null && !thing.IsArea)
            {
                DeleteThing(thing);
            }
        }
    }

    /// <summary>
    /// 复制选中物体（Ctrl+D），新物体替换为选中
    /// </summary>
    public static void CloneSelectCurrentThingObject()
    {
        List<ThingObject> things = GetSelectThings();
        if (things.Count == 0)
        {
            return;
        }
        // Duplicates are made from the current selection before it is cleared. Each copy then gets
        // a Create event and is selected, so the axis lands on the last copy.
        List<ThingObject> newThings = WeddingManager.Instance.DuplicateThings(things);
        HideAllSelectState();
        foreach (ThingObject newThing in newThings)
        {
            ThingManager.DoThingEvent(newThing, newThing.ParentThing, ThingEventType.Create);
            ActiveSelectObjectState(newThing);
        }
    }

    public static void CopyThing()
    {
        List<ThingObject> things = GetSelectThings();
        // Needs exactly one non-area thing; the tip also shows when WeddingManager refuses the
        // copy.
        if (things.Count != 1 || !WeddingManager.Instance.CopyThingFrom(things[0]))
        {
            ShowTip("请选择一个物体进行复制");
        }
    }

    public static void CutThing()
    {
        List<ThingObject> things = GetSelectThings();
        if (things.Count != 1 || !WeddingManager.Instance.CutThingFrom(things[0]))
        {
            ShowTip("请选择一个物体进行剪切");
        }
    }

    /// <summary>
    /// 粘贴：选中组或区域时放入其中，选中普通物体时放在其后，未选中时放入当前区域
    /// </summary>
    public static void PasteThing()
    {
        if (WeddingManager.Instance.GetCopyThing() == null)
        {
            ShowTip("没有可粘贴的物体");
            return;
        }
        List<ThingObject> things = GetSelectThings(true);
        ThingObject parent = WeddingManager.Instance.WorkingArea;
        ThingObject sibling = null;
        // A single selected group or area receives the paste. Any other single thing with a parent
        // gets the paste after it. No selection, several selected things or a thing without a
        // parent fall back to the working area.
        if (things.Count == 1)
        {
            if (things[0].IsNormalGroup || things[0].IsArea)
            {
                parent = things[0];
            }
            else if (things[0].ParentThing != null)
            {
                parent = things[0].ParentThing;
                sibling = things[0];
            }
        }
        PasteInto(parent, sibling, false);
    }

    private static ThingObject PasteInto(ThingObject parent, ThingObject sibling, bool siblingFront)
    {
        // Nothing happens without a parent, such as when there is no working area.
        if (parent == null)
        {
            return null;
        }
        // 只有放入非当前工作区的区域本身时才看区域是否可摆放（同 ObjectListItem.IsPlaceThing）
        if (sibling == null && parent != WeddingManager.Instance.WorkingArea && parent.IsArea && !((WeddingArea)parent).CanPlaceThing)
        {
            ShowTip("该区域不能摆放物体");
            return null;
        }
        ThingObject copyThing = WeddingManager.Instance.GetCopyThing();
        // 不能粘贴到自身或自身的子节点中
        for (ThingObject p = parent; p != null; p = p.ParentThing)
        {
            // Example: a copied group G cannot be pasted into a child of G; the walk up the
            // parents finds G and stops silently.
            if (p == copyThing)
            {
                return null;
            }
        }
        // The mode and old parent are read before PasteThingTo, since the event and list updates
        // below depend on their values from before the paste.
        bool isCopy = WeddingManager.Instance.IsCopyMode();
        ThingObject oldParent = copyThing.ParentThing;
        ThingObject result = WeddingManager.Instance.PasteThingTo(parent, sibling, siblingFront);
        if (result == null)
        {
            return null;
        }
        // A copy raises Create. A cut raises MoveTo and rebuilds the list items under both the new
        // and the old parent.
        if (isCopy)
        {
            ThingManager.DoThingEvent(result, parent, ThingEventType.Create);
        }
        else
        {
            ThingManager.DoThingEvent(result, parent, ThingEventType.MoveTo);
            ShowObectListManage.SetNewMakeGroupChilidUIItem(parent);
            ShowObectListManage.SetRootNodeThingUIItemPos(oldParent);
        }
        ShowObectListManage.SetRootNodeThingUIItemPos(result);
        // The pasted thing becomes the only selection.
        SimpleObjectSelectEffect(result, true);
        return result;
    }

    /// <summary>
    /// 列表拖拽放下：pastePos 0 放在目标前，1 放在目标后，2 放入目标，目标为空时放入当前区域
    /// </summary>
    public static void DragThing(ObjectListItem targetItem, int pastePos)
    {
        if (WeddingManager.Instance.GetCopyThing() == null)
        {
            return;
        }
        ThingObject target = targetItem != null ? targetItem.GetThingObject() : null;
        // A negative pastePos or a missing target pastes into the working area, and 2 pastes into
        // the target. Position 0 goes before the target and any other value goes after it. A
        // target without a parent ignores 0 and the other sibling positions.
        if (target == null || pastePos < 0)
        {
            PasteInto(WeddingManager.Instance.WorkingArea, null, false);
        }
        else if (pastePos == 2)
        {
            PasteInto(target, null, false);
        }
        else if (target.ParentThing != null)
        {
            PasteInto(target.ParentThing, target, pastePos == 0);
        }
    }

    public static void MakeCombineNewObject()
    {
        // Copied because HideAllSelectState, called later, clears the live list.
        MakeCombineNewObject(new List<Transform>(GetCurrSelectList()));
    }

    /// <summary>
    /// 把同一父节点下的物体合成一个新组，组的位置在成员中心
    /// </summary>
    public static void MakeCombineNewObject(List<Transform> transList)
    {
        List<ThingObject> things = new List<ThingObject>();
        foreach (Transform trans in transList)
        {
            ThingObject thing = GetThing(trans);
            // Duplicates and areas are dropped.
            if (thing != null && !thing.IsArea && !things.Contains(thing))
            {
                things.Add(thing);
            }
        }
        if (things.Count == 0)
        {
            return;
        }
        // Every member must share the first member's parent, otherwise nothing is grouped.
        ThingObject parent = things[0].ParentThing;
        foreach (ThingObject thing in things)
        {
            if (thing.ParentThing != parent)
            {
                ShowTip("不同层级的物体不能成组");
                return;
            }
        }
        Vector3 center = Vector3.zero;
        foreach (ThingObject thing in things)
        {
            center += thing.transform.position;
        }
        // Things at x = 0 and x = 4 give a group at x = 2.
        center /= things.Count;

        HideAllSelectState();
        ThingObject group = ThingManager.CreateEmpty("Group");
        group.ParentThing = parent;
        // The group is attached without keeping world position, then moved to the centre in world
        // space.
        group.transform.SetParent(parent.transform, false);
        group.transform.position = center;
        // The undo action spans the reparenting so it can restore the old parents.
        UndoManager.Instance.StartAction(things, UndoManager.ActionType.MoveTo);
        foreach (ThingObject thing in things)
        {
            thing.ParentThing = group;
            // World positions stay fixed, so members don't move on screen.
            thing.transform.SetParent(group.transform, true);
        }
        UndoManager.Instance.EndAction();
        ThingManager.DoThingEvent(group, parent, ThingEventType.Create);
        foreach (ThingObject thing in things)
        {
            // Members without a list item get one before the group's children are laid out.
            if (ShowObectListManage.GetThingUIItem(thing) == null)
            {
                ShowObectListManage.CreateUIItemDependentThingObject(thing, true, false, true);
            }
        }
        ShowObectListManage.SetNewMakeGroupChilidUIItem(group);
        ActiveSelectObjectState(group);
    }

    /// <summary>
    /// 解散选中的普通组，子物体移到组的父节点下
    /// </summary>
    public static void SetRemoveGroupCurrentSelect()
    {
        List<ThingObject> things = GetSelectThings();
        // Acts only on a single normal group that has a parent.
        if (things.Count != 1 || !things[0].IsNormalGroup || things[0].ParentThing == null)
        {
            return;
        }
        ThingObject group = things[0];
        ThingObject parent = group.ParentThing;
        HideAllSelectState();
        // Copied so the loop and the later reselection use the members as they were before
        // reparenting.
        List<ThingObject> childs = new List<ThingObject>(group.ChildThings);
        UndoManager.Instance.StartAction(childs, UndoManager.ActionType.MoveTo);
        foreach (ThingObject child in childs)
        {
            child.ParentThing = parent;
            child.transform.SetParent(parent.transform, true);
        }
        UndoManager.Instance.EndAction();
        ObjectListItem groupItem = ShowObectListManage.GetThingUIItem(group);
        if (groupItem != null)
        {
            // The group's list item passes its child items on before the group is deleted.
            groupItem.DestroyObjectAndTransferChild();
        }
        WeddingManager.Instance.DeleteThing(group, false);
        DeleteThingObj(group);
        ShowObectListManage.SetRootNodeThingUIItemPos(parent);
        foreach (ThingObject child in childs)
        {
            // Every former member ends up selected.
            ActiveSelectObjectState(child);
        }
    }

    /// <summary>
    /// 拆分物体组合：组合变成普通组，子物体可单独编辑
    /// </summary>
    public static void SplitThingPrefab()
    {
        List<ThingObject> things = GetSelectThings();
        // Nothing happens when UnpickThingGroup returns false.
        if (things.Count != 1 || !things[0].UnpickThingGroup())
        {
            return;
        }
        ThingObject group = things[0];
        foreach (ThingObject child in group.ChildThings)
        {
            // Each freed child gets a Create event under the group.
            ThingManager.DoThingEvent(child, group, ThingEventType.Create, false);
        }
        ShowObectListManage.SetNewMakeGroupChilidUIItem(group);
        WeddingManager.Instance.SetEdited();
        SimpleObjectSelectEffect(group, true);
    }

    public static void OpenReNameGroupThing()
    {
        List<ThingObject> things = GetSelectThings();
        if (things.Count != 1 || !things[0].IsNormalGroup)
        {
            return;
        }
        ObjectListItem item = ShowObectListManage.GetThingUIItem(things[0]);
        if (item != null)
        {
            // Puts the group's list item into name-editing state.
            item.DisableChangeNameInput(true);
            item.OpenNameInputState(true);
        }
    }

    /// <summary>
    /// 环形阵列：选中物体沿圆周复制 8 份成组，半径按物体占地使复制品互不重叠
    /// </summary>
    public static void AutoGeneratCircle()
    {
        List<ThingObject> things = GetSelectThings();
        if (things.Count != 1 || things[0].ParentThing == null)
        {
            return;
        }
        ThingObject thing = things[0];
        int copyNum = 8;
        Vector3 size = thing.Size;
        float footprint = Mathf.Max(size.x, size.z);
        // Makes the circumference hold 8 footprints. A footprint of 1.5 gives 12 / 6.283 ≈ 1.91,
        // while 0.5 gives 0.64, which is raised to the minimum of 1.
        float radius = Mathf.Max(1f, copyNum * footprint / (2 * Mathf.PI));
        HideAllSelectState();
        ThingObject group = WeddingManager.Instance.CopyThingWithRound(thing, copyNum, radius);
        // Records the new group as one undoable addition.
        UndoManager.Instance.StartAction(group, UndoManager.ActionType.Add);
        UndoManager.Instance.EndAction();
        ThingManager.DoThingEvent(group, group.ParentThing, ThingEventType.Create);
        foreach (ThingObject child in group.ChildThings)
        {
            // Only children without a list item get their own Create event.
            if (ShowObectListManage.GetThingUIItem(child) == null)
            {
                ThingManager.DoThingEvent(child, group, ThingEventType.Create);
            }
        }
        ShowObectListManage.SetNewMakeGroupChilidUIItem(group);
        ActiveSelectObjectState(group);
    }

    /// <summary>
    /// 标记选中物体等待替换，再点击素材即替换；批量时替换全部同类物体
    /// </summary>
    public static void ReplaceMakerThingObj(bool isBatch)
    {
        List<ThingObject> things = GetSelectThings();
        // Needs exactly one non-area thing, and is unavailable in thing-editing mode.
        if (things.Count != 1 || WeddingManager.Instance.IsEditThingMode)
        {
            return;
        }
        replaceThingObj = things[0];
        isBatchReplace = isBatch;
        // The cursor's hotspot is its centre. If the texture doesn't load, the cursor is unchanged
        // but replace mode is still armed.
        replaceTexture = Resources.Load<Texture2D>("Textures/cross_r");
        if (replaceTexture != null)
        {
            Cursor.SetCursor(replaceTexture, new Vector2(replaceTexture.width * 0.5f, replaceTexture.height * 0.5f), CursorMode.Auto);
        }
        ShowTip(isBatch ? "请点击素材进行同类替换" : "请点击素材进行替换");
    }

    /// <summary>
    /// 取消替换标识，鼠标恢复为给定光标（空为默认）
    /// </summary>
    public static void CancleReplaceThing(Texture2D cursor = null)
    {
        replaceThingObj = null;
        isBatchReplace = false;
        // A null cursor restores the system cursor with a zero hotspot.
        Cursor.SetCursor(cursor, cursor != null ? new Vector2(cursor.width * 0.5f, cursor.height * 0.5f) : Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// 物体编辑中是否有原始素材
    /// </summary>
    public static bool IsHaveOringThingInEditorThing()
    {
        if (WeddingManager.Instance == null || !WeddingManager.Instance.IsEditThingMode)
        {
            return false;
        }
        return HasOriginThing(WeddingManager.Instance.WorkingArea);
    }

    private static bool HasOriginThing(ThingObject thing)
    {
        // Searches depth-first and stops at the first Origin thing at any depth.
        foreach (ThingObject child in thing.ChildThings)
        {
            if (child.ObjectType == ThingObjectType.Origin || HasOriginThing(child))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 落地：选中物体向下落到下方最近的碰撞面上
    /// </summary>
    public static void VerticalAlignThing()
    {
        List<ThingObject> things = GetSelectThings();
        if (things.Count == 0)
        {
            return;
        }
        UndoManager.Instance.StartAction(things, UndoManager.ActionType.Move);
        foreach (ThingObject thing in things)
        {
            // Starts from the bottom centre of the thing's box.
            Vector3 bottom = thing.GetBoxCenter();
            bottom.y -= thing.Size.y * 0.5f;
            float lowest = float.MaxValue;
            // Starting 0.01 above the bottom catches surfaces level with it. RaycastAll returns
            // hits in no set order, so the nearest is searched for.
            RaycastHit[] hits = Physics.RaycastAll(new Ray(bottom + Vector3.up * 0.01f, Vector3.down));
            foreach (RaycastHit hit in hits)
            {
                // Hits on the thing's own colliders are ignored.
                if (!hit.transform.IsChildOf(thing.transform) && hit.distance < lowest)
                {
                    lowest = hit.distance;
                }
            }
            // With the bottom at y = 2 and the nearest hit 1.51 below the ray origin, the drop is
            // 1.5 and the bottom lands at 0.5. With no hit the thing drops to y = 0.
            float drop = lowest == float.MaxValue ? bottom.y : lowest - 0.01f;
            thing.transform.position -= new Vector3(0, drop, 0);
        }
        UndoManager.Instance.EndAction();
        RefreshAxis();
        if (FindUIObject.bottomPanelInputSlider != null)
        {
            FindUIObject.bottomPanelInputSlider.ShowUIWithTransform();
        }
    }

    /// <summary>
    /// 右键菜单：按选中内容决定可用项
    /// </summary>
    public static void MouseRightTriggerShowUI(Vector3 pos, bool isScreenPos, bool isSearchUI)
    {
        if (FindUIObject.mouseRightShowPanel == null)
        {
            return;
        }
        SelectThingType type;
        // Areas are included so a selected area yields AreaNode.
        List<ThingObject> things = GetSelectThings(true);
        if (isSearchUI)
        {
            type = SelectThingType.SearchUI;
        }
        else if (things.Count == 0)
        {
            type = SelectThingType.ThingUISpace;
        }
        else if (things.Count == 1)
        {
            ThingObject thing = things[0];
            if (thing.IsArea)
            {
                type = SelectThingType.AreaNode;
            }
            else if (thing.IsNormalGroup)
            {
                type = SelectThingType.ThingGroup;
            }
            else if (thing.IsThingGroup)
            {
                type = SelectThingType.ThingPrefab;
            }
            else
            {
                type = SelectThingType.SampleThing;
            }
        }
        else
        {
            type = SelectThingType.MakeGroup;
            foreach (ThingObject thing in things)
            {
                // Any area, or a member whose parent differs from the first's, makes grouping
                // unavailable.
                if (thing.IsArea || thing.ParentThing != things[0].ParentThing)
                {
                    type = SelectThingType.AreaDifferent;
                    break;
                }
            }
        }
        FindUIObject.mouseRightShowPanel.ShowPanelPos(pos, type, isScreenPos);
    }

    /// <summary>
    /// 笔刷：复制一个物体放在同一父节点下并加入列表
    /// </summary>
    public static GameObject InstantiateThing(ThingObject thingObject)
    {
        // The clone is logically placed under the same parent, activated, recorded as an undoable
        // addition and announced with Create; the selection is left unchanged.
        ThingObject newThing = thingObject.Clone();
        newThing.ParentThing = thingObject.ParentThing;
        newThing.gameObject.SetActive(true);
        UndoManager.Instance.StartAction(newThing, UndoManager.ActionType.Add);
        UndoManager.Instance.EndAction();
        ThingManager.DoThingEvent(newThing, newThing.ParentThing, ThingEventType.Create);
        return newThing.gameObject;
    }
}
