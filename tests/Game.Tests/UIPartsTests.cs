/*
 * Tests single UI components on a host set to a 1920×1080 screen. Setup resets the host and makes
 * a root "Canvas" transform at the screen centre (960, 540); each test builds its own objects
 * under it with UI(), which gives a RectTransform of a chosen size. Send delivers pointer events
 * straight to one object through ExecuteEvents, with no raycast, so the hit area and screen
 * position matter only to the component's own code. Host calls set mouse position, buttons and
 * screen size and advance frames. SetField fills private fields that components otherwise take
 * from the inspector.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class UIPartsTests
{
    /// <summary>
    /// Replaced by every Setup call. Children with zero anchored position sit at the screen centre.
    /// </summary>
    static Transform root;

    static void Setup()
    {
        Host.Reset();
        Host.SetScreenSize(1920, 1080);
        root = new GameObject("Canvas", typeof(RectTransform)).transform;
        // With the root at (960, 540), a child at anchored offset (x, y) lands at screen (960 + x,
        // 540 + y). The expected positions in these tests are worked out this way.
        root.position = new Vector3(960, 540, 0);
    }

    static GameObject UI(string name, Transform parent, Vector2 size, params Type[] comps)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // Parented first, without keeping world values, and then sized, so the local position
        // stays at zero.
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = size;
        foreach (Type t in comps) go.AddComponent(t);
        return go;
    }

    static PointerEventData Pointer(Vector2 pos)
    {
        return new PointerEventData(EventSystem.current) { position = pos };
    }

    static void Send<T>(GameObject go, ExecuteEvents.EventFunction<T> f, Vector2 pos = default(Vector2)) where T : IEventSystemHandler
    {
        // Only handlers on go itself are invoked, not on its parents. The pointer position
        // defaults to (0, 0).
        ExecuteEvents.Execute(go, Pointer(pos), f);
    }

    static void SetField(object target, string name, object value)
    {
        // Finds a private instance field by name. If the name does not match, GetField returns
        // null and the SetValue call throws.
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    [Fact]
    public void EventTriggerListener_RelaysClickWithPayload_OneListenerPerObject()
    {
        Setup();
        GameObject item = UI("Item", root, new Vector2(50, 20));
        var got = new List<string>();
        // Listener callbacks receive the object and the two values given to Get, here 7 and
        // "Right".
        EventTriggerListener.Get(item, 7, "Right").onClick = (go, p1, p2) => got.Add(go.name + "/" + p1 + "/" + p2);
        // A second Get with the same object returns the listener that already exists, so both
        // callbacks are set on one component, as checked below.
        EventTriggerListener.Get(item, 7, "Right").onDown = (go, p1, p2) => got.Add("down");

        // The down event is sent before the click, and the list shows the callbacks ran in that
        // order.
        Send(item, ExecuteEvents.pointerDownHandler);
        Send(item, ExecuteEvents.pointerClickHandler);

        Assert.Equal(new[] { "down", "Item/7/Right" }, got);
        Assert.Single(item.GetComponents<EventTriggerListener>());
    }

    [Fact]
    public void EventTriggerListener_DeselectFiresWhenSelectionMovesAway()
    {
        Setup();
        GameObject left = UI("Left", root, new Vector2(20, 20));
        GameObject other = UI("Other", root, new Vector2(20, 20));
        string got = null;
        EventTriggerListener.Get(left, 0, "Left").onDeselect = (go, p1, p2) => got = p2;

        // Moving the selection from left to other sends a deselect to left, whose listener passes
        // its string value "Left".
        EventSystem.current.SetSelectedGameObject(left);
        EventSystem.current.SetSelectedGameObject(other);

        Assert.Equal("Left", got);
    }

    static MouseRightMenu BuildMenu(out Button first, out Button second, out Text firstText, out Text secondText)
    {
        GameObject menu = UI("MouseRightMenu", root, new Vector2(100, 60));
        GameObject back = UI("Back", menu.transform, new Vector2(100, 60), typeof(VerticalLayoutGroup));
        var layout = back.GetComponent<VerticalLayoutGroup>();
        // Padding is left 5, right 5, top 4, bottom 4, with 2 between entries. The size assertions
        // in the menu tests are built from these numbers.
        layout.padding = new RectOffset(5, 5, 4, 4);
        layout.spacing = 2;
        first = UI("EditorThing", back.transform, new Vector2(90, 24), typeof(Image), typeof(Button)).GetComponent<Button>();
        // The label is 10 narrower than its button (sizeDelta x -10). That is the "10 text inset"
        // used in the width arithmetic.
        firstText = UI("Text", first.transform, new Vector2(-10, 0), typeof(Text)).GetComponent<Text>();
        second = UI("EditorThing1", back.transform, new Vector2(90, 24), typeof(Image), typeof(Button)).GetComponent<Button>();
        secondText = UI("Text", second.transform, new Vector2(-10, 0), typeof(Text)).GetComponent<Text>();
        // Both labels start gray, so the hover test can see the change to white and back.
        firstText.color = Color.gray;
        secondText.color = Color.gray;
        return menu.AddComponent<MouseRightMenu>();
    }

    [Fact]
    public void MouseRightMenu_OneEntry_SizesToLabel_HoverAndClick()
    {
        Setup();
        Button first, second; Text firstText, secondText;
        MouseRightMenu menu = BuildMenu(out first, out second, out firstText, out secondText);
        // The menu opens at this mouse position, away from the screen edges.
        Host.SetMousePosition(new Vector3(500, 400, 0));
        int edits = 0;

        menu.ShowMenuPanel(() => edits++, "编辑这个物体");

        RectTransform rect = menu.GetRectTrans();
        Assert.Equal(new Vector3(500, 400, 0), rect.position);
        // With a single entry, the second button is hidden.
        Assert.False(second.gameObject.activeSelf);
        // 24 button + 4 + 4 padding + 2 spacing - 1
        Assert.Equal(33f, rect.sizeDelta.y);
        // 6 glyphs of 14 + 5 + 5 padding + 40 + 10 text inset
        Assert.Equal(144f, rect.sizeDelta.x);
        Assert.Equal("编辑这个物体", firstText.text);

        Send(first.gameObject, ExecuteEvents.pointerEnterHandler);
        // Hover turns the label white, and leaving restores gray, the colour it had before.
        Assert.Equal(Color.white, firstText.color);
        Send(first.gameObject, ExecuteEvents.pointerExitHandler);
        Assert.Equal(Color.gray, firstText.color);
        Send(first.gameObject, ExecuteEvents.pointerClickHandler);
        Assert.Equal(1, edits);
    }

    [Fact]
    public void MouseRightMenu_TwoEntries_PasteCanBeDisabled()
    {
        Setup();
        Button first, second; Text firstText, secondText;
        MouseRightMenu menu = BuildMenu(out first, out second, out firstText, out secondText);
        // The colour a disabled entry's label takes.
        menu.disableTextColor = Color.red;
        int pastes = 0;

        menu.ShowMenuPanel(() => { }, "编辑", () => pastes++, "粘贴");
        Assert.True(second.gameObject.activeSelf);
        // Two entries: 24 + 24 + 4 + 4 padding + 2 spacing = 58.
        Assert.Equal(58f, menu.GetRectTrans().sizeDelta.y);
        Send(second.gameObject, ExecuteEvents.pointerClickHandler);
        Assert.Equal(1, pastes);

        // After this call the second entry ignores clicks, so the paste count stays at 1, and its
        // label shows disableTextColor.
        menu.OpenAndDisableButton(false);
        Send(second.gameObject, ExecuteEvents.pointerClickHandler);
        Assert.Equal(1, pastes);
        Assert.Equal(Color.red, secondText.color);
    }

    // Opened near the bottom edge, the menu is raised by its height so it stays on screen.
    [Fact]
    public void MouseRightMenu_NearBottomEdge_OpensAboveCursor()
    {
        Setup();
        Button first, second; Text firstText, secondText;
        MouseRightMenu menu = BuildMenu(out first, out second, out firstText, out secondText);
        Host.SetMousePosition(new Vector3(500, 20, 0));

        menu.ShowMenuPanel(() => { }, "编辑");

        // The menu is raised from the cursor's y of 20 to 80, which is 20 + 60, the height the
        // menu was built with.
        Assert.Equal(new Vector3(500, 80, 0), menu.GetRectTrans().position);
    }

    [Fact]
    public void TipLableMessage_ShowsTextAndFitsBackground()
    {
        Setup();
        GameObject tip = UI("Tip", root, new Vector2(50, 30));
        UI("Text", tip.transform, new Vector2(20, 30), typeof(Text));
        var message = tip.AddComponent<TipLableMessage>();

        // The tip is moved to the given screen point, shown, and its label set.
        message.ShowPlane(new Vector3(400, 300, 0), "你好世界");

        Assert.True(tip.activeSelf);
        Assert.Equal("你好世界", tip.transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal(new Vector3(400, 300, 0), tip.transform.position);
        // 4 glyphs of 14 - 20 text width + 28 padding
        Assert.Equal(64f, ((RectTransform)tip.transform).sizeDelta.x);
        message.HidePlane();
        // Hiding deactivates the tip object itself.
        Assert.False(tip.activeSelf);
    }

    static MessageTipShow BuildDialog()
    {
        GameObject panel = UI("MessageTip", root, new Vector2(460, 200));
        var tip = panel.AddComponent<MessageTipShow>();
        // backRect is the panel's own rect, so the size given to ShowButnAndAddEvent resizes the
        // whole panel.
        tip.backRect = (RectTransform)panel.transform;
        tip.topShowText = UI("Top", panel.transform, new Vector2(100, 20), typeof(Text)).GetComponent<Text>();
        tip.contentText = UI("Content", panel.transform, new Vector2(300, 80), typeof(Text)).GetComponent<Text>();
        tip.leftButton = UI("Left", panel.transform, new Vector2(100, 30), typeof(Image), typeof(Button)).GetComponent<Button>();
        tip.rightButton = UI("Right", panel.transform, new Vector2(100, 30), typeof(Image), typeof(Button)).GetComponent<Button>();
        tip.leftButText = UI("Text", tip.leftButton.transform, new Vector2(100, 30), typeof(Text)).GetComponent<Text>();
        tip.rightButText = UI("Text", tip.rightButton.transform, new Vector2(100, 30), typeof(Text)).GetComponent<Text>();
        return tip;
    }

    [Fact]
    public void MessageTipShow_TwoButtons_RightOneClosesThePanel()
    {
        Setup();
        MessageTipShow tip = BuildDialog();
        int oks = 0;

        tip.SetShowLable("删除这个物体？");
        // true asks for two buttons, and 500 × 220 is the panel size applied below.
        tip.ShowButnAndAddEvent(() => oks++, true, null, 500, 220);

        Assert.Equal("删除这个物体？", tip.contentText.text);
        // The left button gets a default label when none is passed.
        Assert.Equal("确定", tip.leftButText.text);
        Assert.Equal(new Vector2(500, 220), tip.backRect.sizeDelta);
        // Two 100-wide buttons are placed symmetrically at ±65, leaving a 30 gap between them.
        Assert.Equal(new Vector2(-65, 0), tip.leftButton.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(new Vector2(65, 0), tip.rightButton.GetComponent<RectTransform>().anchoredPosition);
        Send(tip.leftButton.gameObject, ExecuteEvents.pointerClickHandler);
        Assert.Equal(1, oks);
        // The right button closes the panel by deactivating it.
        Send(tip.rightButton.gameObject, ExecuteEvents.pointerClickHandler);
        Assert.False(tip.gameObject.activeSelf);
    }

    [Fact]
    public void MessageTipShow_OneButton_IsCentredAndRightHidden()
    {
        Setup();
        MessageTipShow tip = BuildDialog();

        tip.ShowButnAndAddEvent(() => { }, false);

        Assert.True(tip.leftButton.gameObject.activeSelf);
        Assert.False(tip.rightButton.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, tip.leftButton.GetComponent<RectTransform>().anchoredPosition);
    }

    [Fact]
    public void BubbleTipMessage_ShowsThenHidesAfterDuration()
    {
        Setup();
        GameObject bubble = UI("Bubble", root, new Vector2(100, 40));
        var tip = bubble.AddComponent<BubbleTipMessage>();
        tip.backImage = UI("Back", bubble.transform, new Vector2(10, 40), typeof(Image)).GetComponent<Image>();
        tip.showText = UI("Text", tip.backImage.transform, new Vector2(20, 30), typeof(Text)).GetComponent<Text>();
        Host.Step();
        // After the first frame the bubble is hidden until a message is set.
        Assert.False(tip.backImage.gameObject.activeSelf);

        tip.SetLableAndState("保存成功");

        Assert.True(tip.backImage.gameObject.activeSelf);
        // 4 glyphs of 14 - 20 text width = 36 (even)
        Assert.Equal(36f, tip.backImage.rectTransform.sizeDelta.x);
        // Still visible after 3 s and hidden after 4 s, so the display time lies between 3 and 4
        // s.
        for (int i = 0; i < 3; i++) Host.Step(1f);
        Assert.True(tip.backImage.gameObject.activeSelf);
        Host.Step(1f);
        Assert.False(tip.backImage.gameObject.activeSelf);
    }

    [Fact]
    public void BeamLightGroup_SetColor_PaintsEveryOtherLight()
    {
        Setup();
        GameObject group = new GameObject("BeamGroup");
        var lights = new List<BeamLightManage>();
        for (int i = 0; i < 4; i++)
        {
            GameObject light = new GameObject("Beam" + i);
            light.transform.SetParent(group.transform, false);
            var beam = light.AddComponent<BeamLightManage>();
            // Both private fields are filled by reflection with components on the same object.
            SetField(beam, "_lensFlare", light.AddComponent<LensFlare>());
            SetField(beam, "_ligthParticle", light.AddComponent<ParticleSystem>());
            lights.Add(beam);
        }
        var beams = group.AddComponent<BeamLightGroup>();

        // true paints the lights at even indices (0 and 2), and false paints those at odd indices
        // (1 and 3), as the lens-flare colours below show.
        beams.SetColor(Color.red, Color.green, Color.blue, true);
        beams.SetColor(Color.yellow, Color.cyan, Color.magenta, false);

        // color1 keeps the value from the true call; the false call does not overwrite it.
        Assert.Equal(Color.red, beams.color1);
        Assert.Equal(new[] { Color.red, Color.yellow, Color.red, Color.yellow }, lights.ConvertAll(l => l.LenFareColor));
        Assert.Equal(Color.green, lights[2].ParticleStartColor);
        Assert.Equal(Color.magenta, lights[3].ParticleEndColor);
    }

    [Fact]
    public void DrawLineMesh_FillsRectWithGrid()
    {
        Setup();
        GameObject grid = UI("Grid", root, new Vector2(100, 100));
        var mesh = grid.AddComponent<DrawLineMesh>();
        // Lines every 50 in a 100 × 100 rect give positions -50, 0 and 50 on each axis. The width
        // of 2 extends each quad 1 beyond, giving the ±51 bounds below.
        mesh.segmentSetting = new SegmentSettingBase { HorizontalSpace = 50, VerticalSpace = 50, meshWidth = 2 };

        // Forces the canvas to rebuild, which is when the mesh is generated.
        Canvas.ForceUpdateCanvases();

        Vector3[] verts = grid.GetComponent<CanvasRenderer>().mesh.vertices;
        // 3 horizontal + 3 vertical lines, one quad each
        Assert.Equal(24, verts.Length);
        Vector3 min = verts[0], max = verts[0];
        foreach (Vector3 v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
        Assert.Equal(new Vector3(-51, -51, 0), min);
        Assert.Equal(new Vector3(51, 51, 0), max);
    }

    // Without given texture coordinates, each point's come from the box around all the points.
    [Fact]
    public void UIMeshPlane_TextureSpansTheBoxAroundItsPoints()
    {
        Setup();
        GameObject go = UI("Plane", root, new Vector2(100, 100));
        var plane = go.AddComponent<UIMeshPlane>();
        // The points span (0, 0) to (100, 100), so each uv is the point divided by 100; for
        // example (100, 50) becomes (1, 0.5).
        plane.Points = new List<Vector2> { new Vector2(0, 0), new Vector2(100, 50), new Vector2(50, 100) };

        Canvas.ForceUpdateCanvases();

        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0.5f), new Vector2(0.5f, 1) }, go.GetComponent<CanvasRenderer>().mesh.uv);
    }

    [Fact]
    public void UISector_BuildsFanMesh_RaycastOnlyInsideFan()
    {
        Setup();
        GameObject fan = UI("Sector", root, new Vector2(200, 200));
        var sector = fan.AddComponent<UISector>();
        // A quarter circle in a 200 × 200 rect, so the radius is 100.
        sector.FillAngle = 90;
        // One frame is stepped before the canvas rebuild.
        Host.Step();
        Canvas.ForceUpdateCanvases();

        Vector3[] verts = fan.GetComponent<CanvasRenderer>().mesh.vertices;
        // (int)(361 * 90 / 360) - 1 = 89 one-degree triangles; angle 0 lies on -x, so the fan fills x, y <= 0
        Assert.Equal(89 * 3, verts.Length);
        foreach (Vector3 v in verts)
        {
            Assert.True(v.x <= 0.001f && v.y <= 0.001f && v.magnitude <= 100.001f);
        }
        ICanvasRaycastFilter filter = sector;
        // A point 40 left of and 40 below the centre lies in the filled quarter. The mirrored
        // point up and to the right does not.
        Assert.True(filter.IsRaycastLocationValid(new Vector2(960 - 40, 540 - 40), null));
        Assert.False(filter.IsRaycastLocationValid(new Vector2(960 + 40, 540 + 40), null));

        // With fill off, a ring is drawn instead of a fan.
        sector.fill = false;
        sector.FillAngle = 180;
        Canvas.ForceUpdateCanvases();
        // ring: 179 quads between radius 95 and 100
        Assert.Equal(179 * 4, fan.GetComponent<CanvasRenderer>().mesh.vertexCount);
    }

    [Fact]
    public void DiyHotelInfo_FollowsLightSwitchUnlessFixed()
    {
        Setup();
        try
        {
            // The light switch is a static flag. It is set here and set back to true in finally so
            // other tests see the lights on.
            HBLightSwitchItem.g_isLightOn = true;
            var hotel = new GameObject("Hotel").AddComponent<DiyHotelInfo>();
            hotel.onAmbientSkyColor = Color.white;
            hotel.offAmbientSkyColor = Color.blue;
            Host.Step();

            HBLightSwitchItem.g_isLightOn = false;
            Host.Step();
            // After a frame with the lights off, the ambient sky takes the off colour.
            Assert.Equal(Color.blue, RenderSettings.ambientSkyColor);

            // A fixed colour takes precedence over the switch, even after the lights are turned
            // back on.
            hotel.UseFixedColor(Color.red, Color.red, Color.red);
            HBLightSwitchItem.g_isLightOn = true;
            Host.Step();
            Assert.Equal(Color.red, RenderSettings.ambientSkyColor);

            hotel.UnuseFixedColor();
            // Dropping the fixed colour applies the current switch state at once, without a frame,
            // so the lights-on colour white returns.
            Assert.Equal(Color.white, RenderSettings.ambientSkyColor);
        }
        finally
        {
            HBLightSwitchItem.g_isLightOn = true;
        }
    }

    [Fact]
    public void UIEdgeDrag_DraggingRight_WidensPreviewPane()
    {
        Setup();
        GameObject splitter = UI("EdgeDrag", root, new Vector2(6, 600));
        ((RectTransform)splitter.transform).anchoredPosition = new Vector2(-660, 0);
        var drag = splitter.AddComponent<UIEdgeDrag>();
        drag.textureCurose = new Texture2D(8, 8);
        drag.ShowImageRect = (RectTransform)UI("ShowImage", root, new Vector2(300, 600)).transform;
        drag.topMiddelRect = (RectTransform)UI("Top", root, new Vector2(600, 300)).transform;
        drag.bottomMiddelRect = (RectTransform)UI("Bottom", root, new Vector2(600, 300)).transform;

        Send(splitter, ExecuteEvents.beginDragHandler, new Vector2(300, 540));
        Send(splitter, ExecuteEvents.dragHandler, new Vector2(340, 540));

        // After a 40-pixel drag to the right, the splitter follows the pointer to x 340. The
        // preview width becomes 340, and both middle panes start 5 beyond it, at 345.
        Assert.Equal(340f, splitter.transform.position.x, 3);
        Assert.Equal(340f, drag.ShowImageRect.sizeDelta.x, 3);
        Assert.Equal(345f, drag.topMiddelRect.offsetMin.x, 3);
        Assert.Equal(345f, drag.bottomMiddelRect.offsetMin.x, 3);
    }

    [Fact]
    public void UI2DDragChangeValue_IsDragOnlyWhilePressed()
    {
        Setup();
        GameObject area = UI("dragIamge", root, new Vector2(40, 40));
        var drag = area.AddComponent<UI2DDragChangeValue>();
        drag.cursorTexture = new Texture2D(16, 16);

        Send(area, ExecuteEvents.pointerEnterHandler);
        Assert.False(drag.IsDrag());
        Send(area, ExecuteEvents.pointerDownHandler);
        // Leaving the area while pressed still counts as dragging; only the release ends it.
        Send(area, ExecuteEvents.pointerExitHandler);
        Assert.True(drag.IsDrag());
        Send(area, ExecuteEvents.pointerUpHandler);
        Assert.False(drag.IsDrag());
    }

    [Fact]
    public void UITitleBar_CloseRunsHandlersInsteadOfQuitting()
    {
        Setup();
        var bar = new GameObject("TitleBar").AddComponent<UITitleBar>();
        int closes = 0;
        UITitleBar.UITitleEventHandler handler = () => closes++;
        UITitleBar.RegisterCloseEvent(handler, "test");
        try
        {
            // While a handler is registered, close runs it and no quit is requested.
            bar.btnClose();
            Assert.Equal(1, closes);
            Assert.False(Host.QuitRequested);
        }
        finally
        {
            UITitleBar.UnregisterCloseEvent(handler, "test");
        }
        // With no handler registered, close requests a quit.
        bar.btnClose();
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void MultipButShowHide_ButtonsShowOnlyWhileHovered()
    {
        Setup();
        GameObject bar = UI("Bar", root, new Vector2(200, 40));
        GameObject toggle = UI("Toggle", bar.transform, new Vector2(40, 40), typeof(Toggle));
        GameObject button = UI("Button", bar.transform, new Vector2(40, 40), typeof(Button));
        bar.AddComponent<MultipButShowHide>();
        // After the first frame the toggle is visible and the plain button is hidden.
        Host.Step();
        Assert.True(toggle.activeSelf);
        Assert.False(button.activeSelf);

        Send(bar, ExecuteEvents.pointerEnterHandler);
        Assert.True(button.activeSelf);
        Send(bar, ExecuteEvents.pointerExitHandler);
        Assert.False(button.activeSelf);
        // Leaving hides the button again, while the toggle stays visible throughout.
        Assert.True(toggle.activeSelf);
    }

    [Fact]
    public void ChangeImageLable_HoverHighlights_ToggleOnKeepsLabelColour()
    {
        Setup();
        GameObject item = UI("Item", root, new Vector2(80, 30), typeof(Toggle));
        var normal = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        var high = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        Image image = item.AddComponent<Image>();
        Text label = UI("Label", item.transform, new Vector2(80, 30), typeof(Text)).GetComponent<Text>();
        label.color = Color.gray;
        // The object is inactive while the fields are assigned, so the component's Awake and
        // OnEnable run only on reactivation, after the fields are set.
        item.SetActive(false);
        var change = item.AddComponent<ChangeImageLable>();
        change.changeImage = image; change.normalSp = normal; change.heihtSp = high;
        change.changeLabel = label; change.isToggleSaveColor = true;
        item.SetActive(true);

        Send(item, ExecuteEvents.pointerEnterHandler);
        Assert.Same(high, image.sprite);
        Assert.Equal(Color.white, label.color);
        Send(item, ExecuteEvents.pointerExitHandler);
        Assert.Same(normal, image.sprite);
        Assert.Equal(Color.gray, label.color);

        item.GetComponent<Toggle>().isOn = true;
        Send(item, ExecuteEvents.pointerEnterHandler);
        Send(item, ExecuteEvents.pointerExitHandler);
        // With the toggle on and isToggleSaveColor set, leaving keeps the label white instead of
        // returning to gray.
        Assert.Equal(Color.white, label.color);
    }

    [Fact]
    public void ChangeImageShow_ShowsImageWhileHovered()
    {
        Setup();
        GameObject item = UI("Item", root, new Vector2(80, 30));
        var show = item.AddComponent<ChangeImageShow>();
        show.showImage = UI("Hint", item.transform, new Vector2(80, 30), typeof(Image)).GetComponent<Image>();
        // The hint image is hidden after the first frame.
        Host.Step();
        Assert.False(show.showImage.gameObject.activeSelf);

        Send(item, ExecuteEvents.pointerEnterHandler);
        Assert.True(show.showImage.gameObject.activeSelf);
        Send(item, ExecuteEvents.pointerExitHandler);
        Assert.False(show.showImage.gameObject.activeSelf);
    }

    [Fact]
    public void DownLineChange_HoverSwapsUnderline()
    {
        Setup();
        GameObject field = UI("Input", root, new Vector2(120, 30));
        var line = field.AddComponent<DownLineChange>();
        line.normalImage = UI("Normal", field.transform, new Vector2(120, 2), typeof(Image)).GetComponent<Image>();
        line.selectImage = UI("Select", field.transform, new Vector2(120, 2), typeof(Image)).GetComponent<Image>();

        Send(field, ExecuteEvents.pointerEnterHandler);
        Assert.True(line.selectImage.gameObject.activeSelf);
        Assert.False(line.normalImage.gameObject.activeSelf);
        Send(field, ExecuteEvents.pointerExitHandler);
        Assert.False(line.selectImage.gameObject.activeSelf);
        Assert.True(line.normalImage.gameObject.activeSelf);
    }

    [Fact]
    public void BottomFuctionShowAndHide_ToggleOpensPopup_ClickOutsideCloses()
    {
        Setup();
        GameObject bar = UI("Bottom", root, new Vector2(200, 40));
        Toggle toggle = UI("Toggle", bar.transform, new Vector2(40, 40), typeof(Toggle)).GetComponent<Toggle>();
        GameObject popup = UI("ShowBackGround", bar.transform, new Vector2(200, 300));
        ((RectTransform)popup.transform).anchoredPosition = new Vector2(0, 170);
        bar.AddComponent<BottomFuctionShowAndHide>();
        // The popup is hidden as soon as the component is added.
        Assert.False(popup.activeSelf);

        Send(toggle.gameObject, ExecuteEvents.pointerClickHandler);
        Assert.True(popup.activeSelf);

        Host.SetMousePosition(new Vector3(960, 740, 0));
        // A press and release inside the popup leaves it open.
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        Host.Step();
        Assert.True(popup.activeSelf);

        Host.SetMousePosition(new Vector3(100, 100, 0));
        Host.SetMouseButton(0, true);
        Host.Step();
        // A press outside hides the popup on that same frame.
        Assert.False(popup.activeSelf);
    }

    // Once a click outside has hidden the popup, one click on the toggle shows it again.
    [Fact]
    public void BottomFuctionShowAndHide_AfterClickOutside_OneToggleClickReopens()
    {
        Setup();
        GameObject bar = UI("Bottom", root, new Vector2(200, 40));
        Toggle toggle = UI("Toggle", bar.transform, new Vector2(40, 40), typeof(Toggle)).GetComponent<Toggle>();
        GameObject popup = UI("ShowBackGround", bar.transform, new Vector2(200, 300));
        bar.AddComponent<BottomFuctionShowAndHide>();
        Send(toggle.gameObject, ExecuteEvents.pointerClickHandler);
        Host.SetMousePosition(new Vector3(100, 100, 0));
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.SetMouseButton(0, false);
        // Hidden by the click outside. The next toggle click reopens it, so a single click is
        // enough.
        Assert.False(popup.activeSelf);

        Send(toggle.gameObject, ExecuteEvents.pointerClickHandler);
        Assert.True(popup.activeSelf);
    }

    [Fact]
    public void UITipLable_ShowsTipBesideCursorWhileHovered()
    {
        Setup();
        GameObject button = UI("Button", root, new Vector2(100, 40));
        GameObject tipBack = UI("TipBack", root, new Vector2(80, 30));
        GameObject back = UI("backGround", tipBack.transform, new Vector2(80, 30));
        Text text = UI("Text", back.transform, new Vector2(80, 30), typeof(Text)).GetComponent<Text>();
        var tip = button.AddComponent<UITipLable>();
        tip.backRect = (RectTransform)button.transform;
        tip.tipBack = (RectTransform)tipBack.transform;
        tip.tipText = "撤销";
        tip.tipShowPositon = TipShowPositon.RightBottom;
        Host.Step();
        // The first frame copies tipText into the label and hides the tip.
        Assert.Equal("撤销", text.text);
        Assert.False(tipBack.activeSelf);

        Host.SetMousePosition(new Vector3(970, 545, 0));
        Send(button, ExecuteEvents.pointerEnterHandler);
        Host.Step();
        Assert.True(tipBack.activeSelf);
        // RightBottom places the tip 5 right of the cursor and 30 below it, the tip's height: (970
        // + 5, 545 - 30).
        Assert.Equal(new Vector3(975, 515, 0), tipBack.transform.position);

        Send(button, ExecuteEvents.pointerExitHandler);
        Assert.False(tipBack.activeSelf);
    }

    [Fact]
    public void UIAdapt_WideScreensScaleWithWidth()
    {
        Setup();
        // The canvas also carries a UITitleBar alongside its scaler.
        GameObject canvas = new GameObject("UICanvas", typeof(RectTransform), typeof(CanvasScaler), typeof(UITitleBar));
        canvas.AddComponent<UIAdapt>();
        var scaler = canvas.GetComponent<CanvasScaler>();

        Host.SetScreenSize(2560, 1440);
        // At 2560 × 1440 the canvas scales with screen size from a 1600 × 900 reference. At 1600 ×
        // 900 it switches to constant pixel size. Each change takes effect on the next frame.
        Host.Step();
        Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
        Assert.Equal(new Vector2(1600, 900), scaler.referenceResolution);

        Host.SetScreenSize(1600, 900);
        Host.Step();
        Assert.Equal(CanvasScaler.ScaleMode.ConstantPixelSize, scaler.uiScaleMode);
    }

    [Fact]
    public void UILableChange_KeepsOnScreenSizeUnderScaledParent()
    {
        Setup();
        GameObject parent = new GameObject("Plan");
        parent.transform.localScale = new Vector3(2, 2, 1);
        GameObject label = new GameObject("Label");
        label.transform.SetParent(parent.transform, false);
        label.AddComponent<UILableChange>();
        // Under a parent scaled by 2, the label's local scale becomes 0.5, keeping its world scale
        // at 1.
        Host.Step();
        Assert.Equal(1f, label.transform.lossyScale.x, 4);

        parent.transform.localScale = new Vector3(4, 4, 1);
        // Recomputes the scale at once, without waiting for a frame.
        label.GetComponent<UILableChange>().SetScaleRate();
        // 0.5 / 2 = 0.25 is under the 0.5 floor
        Assert.Equal(0.5f, label.transform.localScale.x, 4);
    }

    [Fact]
    public void ScreenShowLine_SetLineMovesItsTwoPoints()
    {
        Setup();
        GameObject lineObj = UI("Line", root, new Vector2(10, 10), typeof(UIMeshLine));
        var line = lineObj.AddComponent<ScreenShowLine>();
        // Sets the line up before SetLine is called.
        line.InitData();

        line.SetLine(new Vector2(0, 0), new Vector2(100, 0), 3);
        // The second call leaves out the width, and afterwards the width reads 1 rather than the 3
        // from the first call. The line keeps two points, now ending at (50, 80).
        line.SetLine(new Vector2(10, 10), new Vector2(50, 80));

        var mesh = lineObj.GetComponent<UIMeshLine>();
        Assert.Equal(2, mesh.GetPointCount());
        Assert.Equal(new Vector2(50, 80), mesh.Points[1].point);
        Assert.Equal(1f, mesh.Width);
    }

    [Fact]
    public void DragWindowSize_ResizesWindow_NotBelow200()
    {
        Setup();
        RectTransform window = (RectTransform)UI("Window", root, new Vector2(400, 300)).transform;
        // At anchored (200, 100) the window's pivot is at screen (1160, 640). The handle's
        // anchored (-100, -200) puts it at (860, 340), where the drag begins.
        window.anchoredPosition = new Vector2(200, 100);
        GameObject handle = UI("Handle", root, new Vector2(20, 20));
        ((RectTransform)handle.transform).anchoredPosition = new Vector2(-100, -200);
        var drag = handle.AddComponent<DragWindowSize>();
        drag.changeRect = window;
        drag.limitRect = (RectTransform)UI("Left", root, new Vector2(300, 1080)).transform;

        Send(handle, ExecuteEvents.beginDragHandler, new Vector2(860, 340));
        Send(handle, ExecuteEvents.dragHandler, new Vector2(660, 240));
        // window at (1160, 640) minus handle corner (650, 230)
        Assert.Equal(new Vector2(510, 410), window.sizeDelta);

        // The raw result would be 1160 - 1090 = 70 wide, which is below the 200 minimum, so both
        // sides are clamped to 200.
        Send(handle, ExecuteEvents.dragHandler, new Vector2(1100, 600));
        Assert.Equal(new Vector2(200, 200), window.sizeDelta);
        Send(handle, ExecuteEvents.endDragHandler, new Vector2(1100, 600));
    }

    [Fact]
    public void DragUpLoadCombinPanel_MovesPanelAndKeepsItOnScreen()
    {
        Setup();
        GameObject panel = UI("SavePanel", root, new Vector2(400, 200));
        GameObject title = UI("Title", panel.transform, new Vector2(400, 30));
        title.AddComponent<DragUpLoadCombinPanel>();

        // The drag begins 10 right of the panel's centre, so after the move the panel sits 10 left
        // of the pointer, at (1160, 440).
        Send(title, ExecuteEvents.beginDragHandler, new Vector2(970, 540));
        Send(title, ExecuteEvents.dragHandler, new Vector2(1170, 440));
        Assert.Equal(new Vector3(1160, 440, 0), panel.transform.position);

        // Unclamped, the panel would go to (-210, 1070). It is held at x 0, and at y 980, which is
        // 1080 less half of its 200 height.
        Send(title, ExecuteEvents.dragHandler, new Vector2(-200, 1070));
        Assert.Equal(new Vector3(0, 980, 0), panel.transform.position);
    }

    [Fact]
    public void AnchorObject_RestoresSavedTransform()
    {
        Setup();
        Transform t = new GameObject("Thing").transform;
        t.localPosition = new Vector3(1, 2, 3);
        t.localRotation = Quaternion.Euler(0, 90, 0);
        var anchor = new AnchorObject();
        // Captures the local position, rotation and scale.
        anchor.FromObject(t);

        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = new Vector3(5, 5, 5);
        anchor.ToObject(t);

        Assert.Equal(new Vector3(1, 2, 3), t.localPosition);
        Assert.Equal(90f, t.localEulerAngles.y, 3);
        // The scale captured earlier is 1, so restoring replaces the 5 set in between.
        Assert.Equal(Vector3.one, t.localScale);
    }

    [Fact]
    public void StyleHallTyple_FindsStyleByNameOrDefault()
    {
        var styles = new StyleHallTyple
        {
            multiStyles = new List<StylePrefab> { new StylePrefab { styleName = "欧式" }, new StylePrefab { styleName = "中式" } }
        };

        Assert.Equal("中式", styles.GetStylePrefab("中式").styleName);
        // An empty name with true returns the first style in the list. A name that matches nothing
        // returns null.
        Assert.Equal("欧式", styles.GetStylePrefab("", true).styleName);
        Assert.Null(styles.GetStylePrefab("日式"));
    }
}
