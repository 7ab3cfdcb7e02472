/*
 * Drives the wedding-scene editor through its static and singleton entry points and checks the
 * resulting hierarchy, selection, clipboard, undo history and saved XML. Each editor test starts
 * from Editor(), which resets the host, uses a new temporary data folder, clears static selection
 * and event state, waits for WeddingManager to build its edit case, makes the hall the working
 * area and empties the undo history. Things come from Thing(), whose raw bundle is written to the
 * local download path so loading needs no network. OnThing appends "name type" strings to the
 * shared events list. The growth tests use GrowThingManager and CaseAniManageTime with plain
 * GameObjects and no editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static StandInSession;

// Placed things, selection, clipboard, grouping, undo and cases (WeddingManager, SelectThing, UndoManager,
// WeddingAreaCase, ShowObectListManage rows) and the case growth timeline.
[Collection("engine")]
public class ThingsTests
{
    /// <summary>
    /// Shared by every test in the class. Editor() clears it, and some tests clear it again after
    /// setup so that only the events of the step under test are compared. The "engine" collection
    /// keeps xUnit from running these tests in parallel, so two tests never write to the list at
    /// once.
    /// </summary>
    static readonly List<string> events = new List<string>();

    /// <summary>
    /// Matches the thing-event callback and records the thing's name and the event type, for
    /// example "chair Create". The parent argument is ignored.
    /// </summary>
    static void OnThing(ThingObject to, ThingObject parent, ThingEventType type) { events.Add(to.Name + " " + type); }

    /// <summary>
    /// Gives the new object a RectTransform and, when a parent is given, parents it without keeping
    /// world position (false), so local values stay at their defaults. Each listed component type
    /// is then added. A null parent leaves the object at the scene root; ObjectList uses that for
    /// the two list contents.
    /// </summary>
    static RectTransform UI(string name, Transform parent, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in comps) go.AddComponent(t);
        return (RectTransform)go.transform;
    }

    // The object-list row prefab (UIPrefabs/ObectListNode) with the parts ObjectListItem looks up, and the
    // two list contents rows go to.
    static void ObjectList()
    {
        // The loaded prefab asset is cast to GameObject and built up in place, so every row
        // ShowObectListManage creates from it carries this child hierarchy.
        GameObject row = (GameObject)Resources.Load("UIPrefabs/ObectListNode");
        row.AddComponent<RectTransform>();
        RectTransform item = UI("ThingItem", row.transform);
        UI("FlodOut", UI("FlodOutNode", item), typeof(Button));
        RectTransform text = UI("TextNode", item, typeof(InputField));
        UI("TypeLable", text, typeof(Text));
        UI("upLine", text);
        UI("downLine", text);
        UI("Toggle", UI("ToggleNode", row.transform), typeof(Toggle));
        UI("ShowFrame", UI("SelectButton", row.transform, typeof(Button)));
        UI("line", row.transform);
        // ObjectListItem is added only after all child parts exist, so any lookups it runs when
        // added can find them.
        row.AddComponent<ObjectListItem>();
        // Both private static fields of ShowObectListManage are set by reflection to fresh root
        // RectTransforms named after the fields. Rows for cases and for things are parented there.
        foreach (string f in new[] { "showEditorCaseItemTrans", "showEditorThingItemTrans" })
            typeof(ShowObectListManage).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, UI(f, null));
        // Gives the scene a LoadingProgress component.
        new GameObject("LoadingProgress").AddComponent<LoadingProgress>();
    }

    // The editor as the diy scene starts it: main camera, Root/Canvas with the growth animation, the
    // WeddingManager singleton; then the case's hall area is made the working area.
    internal static WeddingManager Editor(bool listRows = false)
    {
        Host.Reset();
        // A new folder per call ("N" formats the Guid as 32 hex digits with no dashes), so bundles
        // and XML written by earlier tests are never found. Thing() therefore writes its bundle
        // again each time.
        Host.SetDataPath(Path.Combine(Path.GetTempPath(), "things-" + Guid.NewGuid().ToString("N")));
        // Static state left by an earlier test is cleared here: loaded asset bundles, the
        // selection and the axis transform.
        ThingManager.UnloadAssetBundles();
        SelectThing.HideAllSelectState();
        FindUIObject.axisTrans = null;
        events.Clear();
        // The tag lets Camera.main find this camera.
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        GameObject canvas = new GameObject("Canvas");
        canvas.transform.SetParent(new GameObject("Root").transform);
        canvas.AddComponent<CaseAniManageTime>();
        if (listRows) ObjectList();
        WeddingManager wm = WeddingManager.CreateSingleton();
        // Steps frames of 1/30 s up to 100 times, about 3.3 s of game time, until the edit case
        // exists. If it never appears the test fails here.
        Assert.True(Host.RunUntil(() => wm.EditCaseItem != null, 1f / 30f, 100));
        Host.Step();
        wm.SwitchWorkingArea(WeddingAreaType.Hall);
        // Emptying the history here means a test's own steps are the only undo steps, so a second
        // Undo() after undoing one action returns false.
        UndoManager.Instance.Reset();
        return wm;
    }

    // A downloaded simple thing: its raw model bundle lies where ThingDownload puts it.
    internal static RDThingItem Thing(string id, string name)
    {
        RDThingItem item = new RDThingItem(false, false);
        item.id = id;
        item.name = name;
        // The raw id is the id with an "R" prefix, for example "501" becomes "R501". The local
        // bundle path is derived from it, the asset URL and the ThingRaw type.
        item.raw_id = "R" + id;
        item.asset_file = "http://cdn.example/raw/" + name + ".ab";
        string path = ThingDownload.GetThingLocalFile(item.raw_id, item.asset_file, RDThingType.ThingRaw);
        // The file is written only if it is missing. It is a zip holding one empty entry, for
        // example "assets/chair.prefab" for the name "chair".
        if (!File.Exists(path))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
                zip.CreateEntry("assets/" + name + ".prefab");
        }
        return item;
    }

    /// <summary>
    /// Maps each selected transform to its ThingObject, keeping selection order. Tests compare this
    /// list in order.
    /// </summary>
    internal static List<ThingObject> Selected() { return SelectThing.GetCurrSelectList().Select(t => t.GetComponent<ThingObject>()).ToList(); }

    // Placing a thing records an undo step; undo moves it to the recycle area and drops its list row,
    // redo brings both back (Create, Delete, UndoCreate events).
    [Fact]
    public void PlacedThingUndoesAndRedoesWithItsListRow()
    {
        WeddingManager wm = Editor(true);
        // Registered under the key "test" and removed in the finally block, so later tests do not
        // keep writing to the shared events list.
        ThingManager.RegisterThingEvent(OnThing, "test");
        try
        {
            WeddingArea hall = wm.WorkingArea;
            ThingObject chair = wm.LoadThing(Thing("501", "chair"));
            Assert.Equal(WeddingAreaType.Hall, hall.AreaType);
            Assert.Same(hall, chair.ParentThing);
            Assert.Same(hall.transform, chair.transform.parent);
            Assert.True(chair.isInHall);
            ObjectListItem row = ShowObectListManage.GetThingUIItem(chair);
            Assert.NotNull(row);
            Assert.Same(chair, row.GetThingObject());
            Assert.Equal("chair", row.Name);
            // Placing a thing marks the case as needing a save.
            Assert.True(wm.NeedSaveCase());

            // Undo of a placement does not destroy the thing: it moves it to the recycle area and
            // removes it from the hall's children and from the object list.
            Assert.True(UndoManager.Instance.Undo());
            Assert.Same(WeddingAreaCase.recycleArea, chair.ParentThing);
            Assert.Empty(hall.ChildThings);
            Assert.Null(ShowObectListManage.GetThingUIItem(chair));
            // Placement was the only recorded step, so nothing is left to undo.
            Assert.False(UndoManager.Instance.Undo());

            Assert.True(UndoManager.Instance.Redo());
            Assert.Same(hall, chair.ParentThing);
            Assert.NotNull(ShowObectListManage.GetThingUIItem(chair));
            Assert.False(UndoManager.Instance.Redo());
            // Undoing a create is reported as Delete, and redoing it as UndoCreate.
            Assert.Equal(new[] { "chair Create", "chair Delete", "chair UndoCreate" }, events);
        }
        finally { ThingManager.UnregisterThingEvent(OnThing, "test"); }
    }

    // A thing in an area its anchor scales by 2: undoing a size change gives the thing back its own size.
    [Fact]
    public void ScaleUndoInAScaledAreaGivesBackTheThingsSize()
    {
        WeddingManager wm = Editor();
        WeddingArea hall = wm.WorkingArea;
        hall.areaAnchor.scale = new Vector3(2, 2, 2);
        // After ApplyAnchor the area's transform carries the anchor scale of 2, so the chair's
        // local scale differs from its world scale.
        hall.ApplyAnchor();
        ThingObject chair = wm.LoadThing(Thing("501", "chair"));
        // Taken after placement, so it is the chair's local scale inside the scaled area.
        Vector3 size = chair.transform.localScale;

        // StartAction and EndAction bracket the change, and the recorded step holds the scale from
        // before it. The undo must restore exactly this local value and must not apply the area's
        // factor of 2 to it.
        UndoManager.Instance.StartAction(chair, UndoManager.ActionType.Scale);
        chair.transform.localScale = size * 1.5f;
        UndoManager.Instance.EndAction();
        Assert.True(UndoManager.Instance.Undo());
        Assert.Equal(size, chair.transform.localScale);
    }

    // Selection: adding twice keeps one entry, multiple select toggles, single select replaces, the axis
    // follows the last selected thing and hides when the selection is cleared.
    [Fact]
    public void SelectionTogglesReplacesAndClears()
    {
        WeddingManager wm = Editor();
        ThingObject a = wm.LoadThing(Thing("501", "chair"));
        ThingObject b = wm.LoadThing(Thing("502", "table"));
        b.transform.position = new Vector3(3, 0, 1);
        FindUIObject.axisTrans = new GameObject("CoordAxis").transform;

        SelectThing.ActiveSelectObjectState(a);
        // Activating a selection on an object that is already selected adds no second entry.
        SelectThing.ActiveSelectObjectState(a);
        SelectThing.MultipleSelectObject(b, false);
        Assert.Equal(new[] { a, b }, Selected());
        Assert.True(SelectThing.IsExitCurrSelectList(b.transform));
        // The axis sits at the last selected thing, b at world (3, 0, 1).
        Assert.Equal(b.transform.position, FindUIObject.axisTrans.position);
        Assert.True(FindUIObject.axisTrans.gameObject.activeSelf);

        // Multiple-selecting a thing that is already selected removes it.
        SelectThing.MultipleSelectObject(b, false);
        Assert.Equal(new[] { a }, Selected());
        // Single select replaces the whole selection with b.
        SelectThing.SimpleObjectSelectEffect(b, true);
        Assert.Equal(new[] { b }, Selected());

        SelectThing.HideAllSelectState();
        Assert.Empty(SelectThing.GetCurrSelectList());
        Assert.False(FindUIObject.axisTrans.gameObject.activeSelf);
        FindUIObject.axisTrans = null;
    }

    // Copy and paste of a selected thing puts a new thing with the same id right after it and selects it;
    // a second paste still works (copy keeps the clipboard); undo removes the pasted thing.
    [Fact]
    public void CopyPasteMakesANewThingThatUndoRemoves()
    {
        WeddingManager wm = Editor();
        ThingManager.RegisterThingEvent(OnThing, "test");
        try
        {
            WeddingArea hall = wm.WorkingArea;
            ThingObject a = wm.LoadThing(Thing("501", "chair"));
            ThingObject b = wm.LoadThing(Thing("502", "table"));
            a.transform.localPosition = new Vector3(1, 0, 2);
            SelectThing.SimpleObjectSelectEffect(a, true);
            SelectThing.CopyThing();
            // Cleared after copying, so the assertion below sees only the events raised by the
            // paste.
            events.Clear();

            SelectThing.PasteThing();
            // The paste leaves just the new thing selected.
            ThingObject copy = Selected().Single();
            Assert.NotSame(a, copy);
            Assert.Equal("501", copy.ThingId);
            // The copy is inserted directly after its source a and before b, not at the end of the
            // hall's children.
            Assert.Equal(new[] { a, copy, b }, hall.ChildThings);
            Assert.Same(hall.transform, copy.transform.parent);
            // The copy keeps the source's local position (1, 0, 2) under the same parent.
            Assert.Equal(new Vector3(1, 0, 2), copy.transform.localPosition);
            // A single Create is raised for the copy, which carries the name "chair".
            Assert.Equal(new[] { "chair Create" }, events);
            // After a copy-paste the clipboard still holds a, so another paste would copy it
            // again.
            Assert.Same(a, wm.GetCopyThing());

            Assert.True(UndoManager.Instance.Undo());
            Assert.Equal(new[] { a, b }, hall.ChildThings);
            // Undo retires the pasted copy to the recycle area, as it does for a placed thing.
            Assert.Same(WeddingAreaCase.recycleArea, copy.ParentThing);
        }
        finally { ThingManager.UnregisterThingEvent(OnThing, "test"); }
    }

    // Cut then paste onto a group moves the same thing into it and empties the clipboard.
    [Fact]
    public void CutPasteMovesTheThingIntoTheSelectedGroup()
    {
        WeddingManager wm = Editor();
        WeddingArea hall = wm.WorkingArea;
        ThingObject a = wm.LoadThing(Thing("501", "chair"));
        ThingObject b = wm.LoadThing(Thing("502", "table"));
        SelectThing.SimpleObjectSelectEffect(b, true);
        // Groups b on its own, and the new group becomes the sole selection.
        SelectThing.MakeCombineNewObject();
        ThingObject group = Selected().Single();

        SelectThing.SimpleObjectSelectEffect(a, true);
        SelectThing.CutThing();
        SelectThing.SimpleObjectSelectEffect(group, true);
        // With the group selected, the cut thing is moved into the group rather than next to it.
        SelectThing.PasteThing();
        Assert.Equal(new[] { a }, Selected());
        Assert.Same(group, a.ParentThing);
        Assert.Same(group.transform, a.transform.parent);
        // a has left the hall, so only the group is left at the top level.
        Assert.Equal(new[] { group }, hall.ChildThings);
        // Pasting a cut thing empties the clipboard.
        Assert.Null(wm.GetCopyThing());
    }

    // Grouping puts the selected things under a new plain group at their centre, keeping world places;
    // ungrouping returns them to the area, selected, and retires the group.
    [Fact]
    public void GroupAndUngroupKeepPlaces()
    {
        WeddingManager wm = Editor();
        WeddingArea hall = wm.WorkingArea;
        ThingObject a = wm.LoadThing(Thing("501", "chair"));
        ThingObject b = wm.LoadThing(Thing("502", "table"));
        a.transform.position = new Vector3(0, 0, 0);
        b.transform.position = new Vector3(4, 0, 2);
        SelectThing.SimpleObjectSelectEffect(a, true);
        SelectThing.MultipleSelectObject(b, false);

        SelectThing.MakeCombineNewObject();
        ThingObject group = Selected().Single();
        Assert.True(group.IsNormalGroup);
        Assert.Same(hall, group.ParentThing);
        Assert.Equal(new[] { group }, hall.ChildThings);
        Assert.Equal(new[] { a, b }, group.ChildThings);
        // The group sits at the centre of its members: x (0 + 4) / 2 = 2, z (0 + 2) / 2 = 1.
        Assert.Equal(new Vector3(2, 0, 1), group.transform.position);
        Assert.Same(group.transform, b.transform.parent);
        // b is now a child of the group but keeps its world position.
        Assert.Equal(new Vector3(4, 0, 2), b.transform.position);

        // Ungroups the current selection, which is the group itself.
        SelectThing.SetRemoveGroupCurrentSelect();
        Assert.Equal(new[] { a, b }, hall.ChildThings);
        Assert.Equal(new[] { a, b }, Selected());
        Assert.Same(hall.transform, b.transform.parent);
        Assert.Equal(new Vector3(4, 0, 2), b.transform.position);
        // The group is no longer a child of the hall.
        Assert.NotSame(hall, group.ParentThing);
    }

    // Things of different parents are not grouped.
    [Fact]
    public void GroupingRefusesThingsOfDifferentParents()
    {
        WeddingManager wm = Editor();
        WeddingArea hall = wm.WorkingArea;
        ThingObject a = wm.LoadThing(Thing("501", "chair"));
        ThingObject b = wm.LoadThing(Thing("502", "table"));
        SelectThing.SimpleObjectSelectEffect(b, true);
        SelectThing.MakeCombineNewObject();
        ThingObject group = Selected().Single();

        // The list is passed explicitly. a's parent is the hall and b's parent is the group, so no
        // grouping happens and the hierarchy stays as it was.
        SelectThing.MakeCombineNewObject(new List<Transform> { a.transform, b.transform });
        Assert.Equal(new[] { a, group }, hall.ChildThings);
        Assert.Same(group, b.ParentThing);
    }

    // Deleting the selection retires the things to the recycle area and clears the selection; undo
    // restores them (UndoCreate), redo deletes again.
    [Fact]
    public void DeleteUndoesAndRedoes()
    {
        WeddingManager wm = Editor();
        ThingManager.RegisterThingEvent(OnThing, "test");
        try
        {
            WeddingArea hall = wm.WorkingArea;
            ThingObject a = wm.LoadThing(Thing("501", "chair"));
            ThingObject b = wm.LoadThing(Thing("502", "table"));
            SelectThing.SimpleObjectSelectEffect(a, true);
            // Cleared after setup so only deletion events are compared.
            events.Clear();

            SelectThing.DestroySelectObject();
            Assert.Equal(new[] { b }, hall.ChildThings);
            Assert.Same(WeddingAreaCase.recycleArea, a.ParentThing);
            Assert.Empty(SelectThing.GetCurrSelectList());
            // Only b is counted; a, now in the recycle area, is not.
            Assert.Equal(1, wm.CaseArea.GetThingNums());

            Assert.True(UndoManager.Instance.Undo());
            // The restored thing is appended after b, not put back at its old index.
            Assert.Equal(new[] { b, a }, hall.ChildThings);
            Assert.True(UndoManager.Instance.Redo());
            Assert.Equal(new[] { b }, hall.ChildThings);
            // Deleting reports Delete, undo reports UndoCreate, and redo reports Delete again.
            Assert.Equal(new[] { "chair Delete", "chair UndoCreate", "chair Delete" }, events);
        }
        finally { ThingManager.UnregisterThingEvent(OnThing, "test"); }
    }
    // A case saved (cover and XML uploaded, case registered) and opened again holds the same things in
    // the same areas and places, groups included; the recycle area is not saved.
    [Fact]
    public void SavedCaseLoadsBackWithItsThingsAndAreas()
    {
        StandInServer.Server server = new StandInServer.Server();
        WeddingManager wm = Editor();
        string baseUrl = server.Start();
        try
        {
            // Maps the two service base URLs to the local server, with uploads going to its
            // /upload path.
            Host.UrlMap = "https://api.example=" + baseUrl + ";http://upload.qiniup.com=" + baseUrl + "/upload";
            AsyncThingUpload.Instance.ForceReset();
            // SaveCase writes temporary files under this folder, so it must exist before saving.
            Directory.CreateDirectory(Application.persistentDataPath + "/Temp");
            StandInSession.SignIn(baseUrl);
            Run(wm.SwitchHall(new RDHallItem()));
            RDThingItem chair = Thing("501", "chair"), table = Thing("502", "table"), arch = Thing("503", "arch");
            ThingObject a = wm.LoadThing(chair);
            ThingObject b = wm.LoadThing(table);
            // A second chair is placed here and deleted below, so at save time it lies only in the
            // recycle area.
            ThingObject gone = wm.LoadThing(chair);
            a.transform.localPosition = new Vector3(1, 0, 2);
            b.transform.localPosition = new Vector3(3, 0, 1);
            b.transform.localRotation = Quaternion.Euler(0, 90, 0);
            SelectThing.SimpleObjectSelectEffect(a, true);
            SelectThing.MultipleSelectObject(b, false);
            SelectThing.MakeCombineNewObject();
            SelectThing.SimpleObjectSelectEffect(gone, true);
            SelectThing.DestroySelectObject();
            // The arch goes into the stage area, so the saved case covers two areas.
            wm.SwitchWorkingArea(WeddingAreaType.Stage);
            WeddingArea stage = wm.WorkingArea;
            ThingObject c = wm.LoadThing(arch);
            c.transform.localPosition = new Vector3(0, 1, 5);

            // Run drives the save coroutine to completion. Afterwards the case has an id and no
            // longer needs saving.
            Run(wm.SaveCase("garden", "white", 7));
            Assert.False(string.IsNullOrEmpty(wm.EditCaseId));
            Assert.False(wm.NeedSaveCase());
            XmlDocument doc = new XmlDocument();
            doc.Load(AsyncThingUpload.Instance.TempXmlFilePath());
            XmlElement areas = (XmlElement)doc.SelectSingleNode("WeddingCase/WeddingAreas");
            // The same count that GetThingNums reports after the case is loaded again.
            Assert.Equal("2", areas.GetAttribute("ThingCount"));
            // Each thing id is listed once in placement order. The deleted second chair adds no
            // "501" entry.
            Assert.Equal("501,502,503", areas["thingids"].GetAttribute("ids"));
            // No element named recycle appears anywhere in the saved XML.
            Assert.Null(doc.SelectSingleNode("//recycle"));

            // Builds the case record that a case download would provide: its id, its XML URL and
            // one asset entry per thing id.
            RDCaseItem item = new RDCaseItem(true) { id = wm.EditCaseId, xml_file = "http://cdn.example/case/garden.xml" };
            foreach (RDThingItem t in new[] { chair, table, arch })
                item.thingList[t.id] = new RDThingAsset(false) { name = t.name, raw_id = t.raw_id, asset_file = t.asset_file };
            // Copying the saved XML to the case's local download path lets LoadCaseThings read it
            // from disk.
            string local = ThingDownload.GetThingLocalFile(item.id, item.xml_file, RDThingType.WeddingCase);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.Copy(AsyncThingUpload.Instance.TempXmlFilePath(), local, true);
            Run(wm.NewCase());
            // NewCase empties the case. The stage WeddingArea object fetched earlier is still the
            // one checked after loading.
            Assert.Equal(0, wm.CaseArea.GetThingNums());

            Run(wm.LoadCaseThings(item));
            WeddingArea hall = wm.GetArea(WeddingAreaType.Hall);
            ThingObject group = hall.ChildThings.Single();
            Assert.True(group.IsNormalGroup);
            Assert.Equal(new[] { "501", "502" }, group.ChildThings.Select(t => t.ThingId));
            ThingObject b2 = group.ChildThings[1];
            // Checked in world space, where b was placed at (3, 0, 1) before grouping.
            Assert.Equal(new Vector3(3, 0, 1), b2.transform.position);
            // Compared to two decimal places, because euler angles read back from a rotation can
            // differ slightly.
            Assert.Equal(90f, b2.transform.eulerAngles.y, 2);
            ThingObject c2 = stage.ChildThings.Single();
            Assert.Equal("503", c2.ThingId);
            Assert.Equal(new Vector3(0, 1, 5), c2.transform.localPosition);
            Assert.Equal(2, wm.CaseArea.GetThingNums());
        }
        finally { server.Stop(); }
    }

    // The growth timeline: areas start durationTime apart in area order, and inside an area the base
    // pieces come before the props whatever order they were registered in.
    [Fact]
    public void CaseGrowthStaggersAreasAndPutsBasesBeforeProps()
    {
        // No editor is involved; only the growth manager and a CaseAniManageTime are used.
        Host.Reset();
        GrowThingManager grow = GrowThingManager.Instance;
        // Clearing and enabling come first, and both are undone at the end so later tests start
        // with growth off and empty.
        grow.ClearAll();
        grow.EnableGrow = true;
        GameObject stage = new GameObject("StageArea"), food = new GameObject("FoodArea");
        GameObject prop = new GameObject("prop"), plinth = new GameObject("plinth"), cake = new GameObject("cake");
        prop.transform.SetParent(stage.transform);
        plinth.transform.SetParent(stage.transform);
        cake.transform.SetParent(food.transform);
        grow.SetWeddingArea(WeddingAreaType.Stage, 0, stage);
        // The prop is registered before its base piece, yet it is expected to appear after it.
        grow.AddGrowThing(prop, GrowThingType.Prop, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        grow.AddGrowThing(plinth, GrowThingType.Base, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        grow.SetWeddingArea(WeddingAreaType.Food, 0, food);
        grow.AddGrowThing(cake, GrowThingType.Base, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        CaseAniManageTime ani = new GameObject("GrowAnimate").AddComponent<CaseAniManageTime>();
        Host.Step();

        // Builds the timeline, with things hidden until their time comes.
        ani.InitAnimatTime();
        Dictionary<GameObject, float> shown = new Dictionary<GameObject, float>();
        bool done = false;
        ani.OnComplate(() => done = true, false);
        ani.OnAniPlay(false);
        float start = Time.time;
        // Steps of 0.02 s, up to 1000 of them (20 s). Each loop records the time a piece first
        // becomes active and stops once the completion callback has run.
        Assert.True(Host.RunUntil(() =>
        {
            foreach (GameObject go in new[] { prop, plinth, cake })
                if (go.activeSelf && !shown.ContainsKey(go)) shown[go] = Time.time - start;
            return done;
        }, 0.02f, 1000));
        // Within Stage, the prop follows the base half a duration later. Both checks allow one
        // decimal place of tolerance.
        Assert.Equal(ani.durationTime * 0.5f, shown[prop] - shown[plinth], 1);
        // Food follows Stage in area order, so its first piece starts one full durationTime after
        // Stage's first.
        Assert.Equal(ani.durationTime, shown[cake] - shown[plinth], 1);
        grow.ClearAll();
        grow.EnableGrow = false;
    }

    // The whole-case growth: a registered base piece starts 8 units down and hidden, rises back
    // to its place and ends visible.
    [Fact]
    public void CaseGrowthRaisesThingsBackToTheirPlace()
    {
        Host.Reset();
        GrowThingManager grow = GrowThingManager.Instance;
        grow.ClearAll();
        grow.EnableGrow = true;
        GameObject areaRoot = new GameObject("StageArea");
        GameObject piece = new GameObject("piece");
        piece.transform.SetParent(areaRoot.transform);
        piece.transform.position = new Vector3(1, 2, 3);
        grow.SetWeddingArea(WeddingAreaType.Stage, 0, areaRoot);
        grow.AddGrowThing(piece, GrowThingType.Base, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        CaseAniManageTime ani = new GameObject("GrowAnimate").AddComponent<CaseAniManageTime>();
        Host.Step();

        ani.InitAnimatTime();
        Assert.False(piece.activeSelf);
        // The piece placed at y 2 starts 8 lower: 2 - 8 = -6.
        Assert.Equal(-6f, piece.transform.position.y, 3);
        bool done = false;
        ani.OnComplate(() => done = true, false);
        ani.OnAniPlay(false);
        // Steps of 0.05 s, up to 200 of them (10 s), until the animation reports completion.
        Assert.True(Host.RunUntil(() => done, 0.05f, 200));
        Assert.True(piece.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), piece.transform.position);
        grow.ClearAll();
        grow.EnableGrow = false;
    }

    // Areas that are switched off (other series) are left out of the growth.
    [Fact]
    public void CaseGrowthSkipsHiddenAreas()
    {
        Host.Reset();
        GrowThingManager grow = GrowThingManager.Instance;
        grow.ClearAll();
        grow.EnableGrow = true;
        GameObject areaRoot = new GameObject("StageArea2");
        GameObject piece = new GameObject("piece");
        piece.transform.SetParent(areaRoot.transform);
        // The area is registered as option 1 and then switched off below, so nothing from it is
        // scheduled.
        grow.SetWeddingArea(WeddingAreaType.Stage, 1, areaRoot);
        grow.AddGrowThing(piece, GrowThingType.Prop, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        areaRoot.SetActive(false);
        CaseAniManageTime ani = new GameObject("GrowAnimate").AddComponent<CaseAniManageTime>();
        Host.Step();

        ani.InitAnimatTime();
        // No time is scheduled, and the piece is not moved away from its place at the origin.
        Assert.Equal(0f, ani.Duration());
        Assert.Equal(Vector3.zero, piece.transform.position);
        grow.ClearAll();
        grow.EnableGrow = false;
    }

    // A décor swap from option 0 to option 1 raises the end once, after the new option has come in.
    [Fact]
    public void CaseSwapRaisesTheEndOnceAfterTheNewOptionEntered()
    {
        Host.Reset();
        GrowThingManager grow = GrowThingManager.Instance;
        grow.ClearAll();
        grow.EnableGrow = true;
        GameObject oldRoot = new GameObject("Stage0"), newRoot = new GameObject("Stage1");
        GameObject oldPiece = new GameObject("old"), newPiece = new GameObject("new");
        oldPiece.transform.SetParent(oldRoot.transform);
        newPiece.transform.SetParent(newRoot.transform);
        // Two options of the same Stage area, each with one base piece. The swap moves from option
        // 0 to option 1.
        grow.SetWeddingArea(WeddingAreaType.Stage, 0, oldRoot);
        grow.AddGrowThing(oldPiece, GrowThingType.Base, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        grow.SetWeddingArea(WeddingAreaType.Stage, 1, newRoot);
        grow.AddGrowThing(newPiece, GrowThingType.Base, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        WeddingArea area = new GameObject("StageArea").AddComponent<WeddingArea>();
        area.AreaType = WeddingAreaType.Stage;
        CaseAniManageTime ani = new GameObject("GrowAnimate").AddComponent<CaseAniManageTime>();
        Host.Step();
        var entered = new List<bool>();
        // Each end event records whether the new piece was visible and back at its place, the
        // origin, at that moment.
        ani.OnPlayEnd += () => entered.Add(newPiece.activeSelf && newPiece.transform.position == Vector3.zero);

        // The swap is accepted. It is then stepped 100 times by 0.1 s, 10 s in all.
        Assert.True(ani.OnSetAnimat(area, 0, 1));
        for (int i = 0; i < 100; i++) Host.Step(0.1f);
        // Exactly one end event was raised, and by then the new option had fully entered.
        Assert.Equal(new[] { true }, entered);
        grow.ClearAll();
        grow.EnableGrow = false;
    }
}
