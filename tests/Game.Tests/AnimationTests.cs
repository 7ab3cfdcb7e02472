using System.Linq;
using AnimatSpace;
using DG.Tweening;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("engine")]
public class AnimationTests
{
    // Places a step in a paused sequence at its start time, as ManageAnimate.AddTweener does.
    static Sequence Play(BaseAnimate animate, params AnimateClass[] steps)
    {
        Sequence seq = DOTween.Sequence();
        // Keeps the sequence alive once it completes, since DOTween otherwise kills a finished
        // sequence.
        seq.SetAutoKill(false);
        seq.Pause();
        foreach (AnimateClass step in steps)
        {
            // The component keys its tweeners by the step object itself, so the step is read back
            // from GetTweener() by that same reference.
            animate.AddTweener(step);
            Tweener tw = animate.GetTweener()[step];
            // Appended with += so it runs alongside any completion handler already on the tweener
            // instead of replacing it.
            if (step.Callback != null) tw.onComplete += step.Callback;
            // Insert places each tweener at an absolute time, so steps overlap by their StartTime
            // rather than following one another.
            seq.Insert(step.StartTime, tw);
        }
        seq.Restart(true);
        seq.Play();
        return seq;
    }

    static void Run(float seconds)
    {
        // Adds whole 0.1 s frames while the summed time is below the target, so time is rounded
        // up: Run(0.45f) steps at t = 0, 0.1, 0.2, 0.3 and 0.4, which advances 0.5 s.
        for (float t = 0; t < seconds; t += 0.1f) Host.Step(0.1f);
    }

    [Fact]
    public void TransformAnimate_moves_and_scales_from_their_start_time()
    {
        Host.Reset();
        var go = new GameObject("wall");
        go.transform.position = new Vector3(0, 0, 1);
        go.transform.localScale = new Vector3(2, 0.1f, 1);
        var tran = go.AddComponent<TransformAnimate>();
        bool done = false;
        // Built as HallAniManageTime builds its Move and Scale steps: the target is the one param.
        var move = new AnimateClass(AnimatExcuteType.Move, 1f, Vector3.zero, 0.5f, Ease.Linear, () => done = true);
        var scale = new AnimateClass(AnimatExcuteType.Scale, 1f, new Vector3(2, 3, 1), 0f, Ease.Linear);
        Play(tran, move, scale);

        // After 0.5 s the move (starting at 0.5) has not begun, so z is still 1. The linear scale
        // from 0 is halfway: y = 0.1 + (3 − 0.1) × 0.5 = 1.55, inside 1.2–1.7.
        Run(0.45f);
        Assert.Equal(1f, go.transform.position.z, 3);
        Assert.InRange(go.transform.localScale.y, 1.2f, 1.7f);
        // About 1.7 s in all, past the move's end at 0.5 + 1 = 1.5 s, so its callback has set done
        // and both targets are reached.
        Run(1.2f);
        Assert.True(done);
        Assert.Equal(Vector3.zero, go.transform.position);
        Assert.Equal(new Vector3(2, 3, 1), go.transform.localScale);
    }

    [Fact]
    public void TransformAnimate_reverse_goes_to_end_param_and_keeps_one_tween_per_step()
    {
        Host.Reset();
        var go = new GameObject("pillar");
        var tran = go.AddComponent<TransformAnimate>();
        var rot = new AnimateClass(go.transform, AnimatExcuteType.Rotate, 0.5f, new Vector3(0, 10, 0), new Vector3(0, 90, 0), 0f);
        // The same step is added twice with reverse on, and the component must still hold only one
        // tweener for it.
        tran.AddTweener(rot, true);
        tran.AddTweener(rot, true);
        Assert.Single(tran.GetTweener());
        // No sequence is built here; the reversed tweener runs by itself and ends at the end
        // param's 90°, not the start param's 10°.
        Run(1f);
        Assert.Equal(90f, go.transform.localEulerAngles.y, 2);
    }

    [Fact]
    public void FadeAnimate_hall_step_shows_children_at_its_end_except_views()
    {
        Host.Reset();
        var go = new GameObject("fill");
        var a = new GameObject("a");
        var view = new GameObject("fill_view");
        a.transform.SetParent(go.transform);
        view.transform.SetParent(go.transform);
        a.SetActive(false);
        view.SetActive(false);
        var fade = go.AddComponent<FadeAnimate>();
        // Built as HallAniManageTime.SetAnimateByType builds a Fade step: a bool, no start/end params.
        Play(fade, new AnimateClass(AnimatExcuteType.Fade, 0.5f, true, 0.3f, Ease.InCubic, null));

        // At 0.6 s the step has not ended, so the child stays hidden. About 0.4 s later it is
        // shown, while fill_view stays hidden.
        Run(0.6f);
        Assert.False(a.activeSelf);
        Run(0.4f);
        Assert.True(a.activeSelf);
        Assert.False(view.activeSelf);
    }

    [Fact]
    public void RenderAnimate_turns_the_floor_renderer_on_when_its_step_ends()
    {
        Host.Reset();
        var go = new GameObject("floorMesh");
        var mr = go.AddComponent<MeshRenderer>();
        mr.enabled = false;
        var render = go.AddComponent<RenderAnimate>();
        // A 1 s step from 0: the renderer is still off at 0.5 s and on by 1.2 s, and the step
        // leaves the position at zero.
        Play(render, new AnimateClass(AnimatExcuteType.Fade, 1f, true, 0f, Ease.InCubic, null));

        Run(0.5f);
        Assert.False(mr.enabled);
        Run(0.7f);
        Assert.True(mr.enabled);
        Assert.Equal(Vector3.zero, go.transform.position);
    }

    [Fact]
    public void AnimateClass_fade_tweener_sets_active_state_from_its_bool_param()
    {
        Host.Reset();
        var go = new GameObject("thing");
        var step = new AnimateClass(go.transform, AnimatExcuteType.Fade, 0.2f, false, true, 0f);
        // This tweener runs without being put in a sequence.
        Tweener tw = step.GetTweener(false);
        // Halfway through the 0.2 s step the object is still active; by about 0.4 s in all it has
        // gone inactive.
        Run(0.1f);
        Assert.True(go.activeSelf);
        Run(0.3f);
        Assert.False(go.activeSelf);
        // A Color step built with no colour params gives no tweener at all.
        Assert.Null(new AnimateClass(go.transform, AnimatExcuteType.Color, 1f, 0f).GetTweener(false));
        Assert.NotNull(tw);
    }
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // SetParent with worldPositionStays false keeps the child's local values as they were set.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void FadeHallThingAnimate_shows_a_built_multi_door_when_its_step_ends()
    {
        Host.Reset();
        // The template holds a single door with a leaf child, a two-door and a top fill, wired
        // through its MultiDoorProperty fields.
        var prefab = new GameObject("MultipDoor");
        var multi = prefab.AddComponent<MultiDoorProperty>();
        multi.singleDoor = Child(prefab, "single").AddComponent<DoorProperty>();
        multi.singleDoor.openDoorObj = Child(multi.singleDoor.gameObject, "leaf");
        multi.twoDoor = Child(prefab, "two").AddComponent<DoorProperty>();
        multi.topFill = Child(prefab, "top");

        // As Hall3D builds a door: instance of the template, values set, then CreateMultiDoorData.
        var door = Object.Instantiate(prefab).GetComponent<MultiDoorProperty>();
        door.Height = 3f;
        door.doorHeight = door.doorHeight_1 = 2.2f;
        door.doorNum = 5;
        door.doorType = MultiDoorProperty.DoorType.MultiDoor;
        door.singleDoor.openDoorType = DoorProperty.OpenDoorType.Door_Plus90;
        door.CreateMultiDoorData();

        // After CreateMultiDoorData the copy has five children. The single door sits at −2 and the
        // fifth child at 2. The fifth child's first child is turned 90° for Door_Plus90. The top
        // fill is 5 across and 0.8 high, matching doorNum 5 and Height 3 less doorHeight 2.2.
        Assert.Equal(5, door.transform.childCount);
        Assert.Equal(-2f, door.singleDoor.transform.localPosition.x, 3);
        Assert.Equal(0.5f, door.twoDoor.transform.localPosition.x, 3);
        Assert.Equal(2f, door.transform.GetChild(4).localPosition.x, 3);
        Assert.Equal(90f, door.transform.GetChild(4).GetChild(0).localEulerAngles.y, 2);
        Assert.True(new Vector3(5f, 0.8f, 1f) == door.topFill.transform.localScale);

        // Every child is hidden so that the fade step has something to show.
        for (int i = 0; i < door.transform.childCount; i++) door.transform.GetChild(i).gameObject.SetActive(false);
        var fade = door.gameObject.AddComponent<FadeHallThingAnimate>();
        // A 0.01 s step that starts at 0.2 s.
        Play(fade, new AnimateClass(AnimatExcuteType.Fade, 0.01f, true, 0.2f, Ease.InCubic, null));
        // At 0.1 s the step has not started, so the door is still hidden. About 0.4 s in all is
        // past its end, and every child of the built door is shown.
        Run(0.1f);
        Assert.False(door.singleDoor.gameObject.activeSelf);
        Run(0.3f);
        for (int i = 0; i < door.transform.childCount; i++) Assert.True(door.transform.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void FadeHallThingAnimate_shows_only_the_tiles_of_a_ceiling()
    {
        Host.Reset();
        var sky = new GameObject("ceiling").AddComponent<MultiSkyProperty>();
        // FillObj is the tile template and the object's first child.
        sky.FillObj = Child(sky.gameObject, "tile");
        sky.SortTyle = MultiSkyProperty.CeilingSortTyle.SquareTiling;
        sky.Length = 2.5f;
        sky.Width = 1.7f;
        // Seven children are expected: the template at index 0 and six laid-out tiles after it,
        // with the template left inactive.
        sky.CreateSkyTemplate(0.3f);

        Assert.Equal(7, sky.transform.childCount);
        Transform last = sky.transform.GetChild(6);
        Assert.True(new Vector3(1.85f, 0, -0.85f) == last.localPosition);
        Assert.Equal(0.8f, last.localScale.x, 3);
        Assert.False(sky.FillObj.activeSelf);

        // Only the laid-out tiles (1–6) are hidden; index 0 is the template.
        for (int i = 1; i < 7; i++) sky.transform.GetChild(i).gameObject.SetActive(false);
        Play(sky.gameObject.AddComponent<FadeHallThingAnimate>(), new AnimateClass(AnimatExcuteType.Fade, 0.01f, true, 0f, Ease.InCubic, null));
        // The fade shows the tiles again and leaves the template hidden.
        Run(0.2f);
        Assert.True(last.gameObject.activeSelf);
        Assert.False(sky.FillObj.activeSelf);
    }

    // Opaque rectangles given as x, y, width, height on a transparent 48 x 32 picture.
    static string MakePng(params int[] rects)
    {
        var tex = new Texture2D(48, 32, TextureFormat.ARGB32, false);
        // Every pixel is first made transparent, so only the listed rectangles come out opaque.
        for (int y = 0; y < 32; y++)
            for (int x = 0; x < 48; x++)
                tex.SetPixel(x, y, new Color(0, 0, 0, 0));
        // The rectangles are read four numbers at a time. Each covers columns x to x + w − 1 and
        // rows y to y + h − 1, so (10, 8, 20, 12) fills x 10–29 and y 8–19.
        for (int i = 0; i < rects.Length; i += 4)
            for (int y = rects[i + 1]; y < rects[i + 1] + rects[i + 3]; y++)
                for (int x = rects[i]; x < rects[i] + rects[i + 2]; x++)
                    tex.SetPixel(x, y, Color.red);
        // Apply commits the SetPixel changes before the texture is encoded.
        tex.Apply();
        // A new GUID per call gives every picture its own temp file.
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "anim_outline_" + System.Guid.NewGuid().ToString("N") + ".png");
        System.IO.File.WriteAllBytes(path, tex.EncodeToPNG());
        return path;
    }

    static PNGOutLineExtract Trace(string path)
    {
        var extract = new GameObject("extract").AddComponent<PNGOutLineExtract>();
        bool done = false;
        // Wrap runs the extract coroutine nested and raises done only after it has finished.
        extract.StartCoroutine(Wrap(extract.GetOutLineWithPNG(path), () => done = true));
        // RunUntil returns false if the flag is not raised within its frame limit, which fails the
        // test.
        Assert.True(Host.RunUntil(() => done));
        return extract;
    }

    static System.Collections.IEnumerator Wrap(System.Collections.IEnumerator inner, System.Action end)
    {
        // Yielding the inner enumerator waits for it to finish before end is called.
        yield return inner;
        end();
    }

    [Fact]
    public void PNGOutLineExtract_traces_an_opaque_rectangle_into_one_pixel_outline()
    {
        Host.Reset();
        string path = MakePng(10, 8, 20, 12);
        PNGOutLineExtract extract = Trace(path);

        Assert.Equal(path, extract.pngPath);
        Assert.Single(extract.CloseAreas);
        var area = extract.CloseAreas[0];
        Assert.True(area.Count >= 4);
        foreach (Vector2 p in area)
        {
            // Every point lies on the rectangle's pixels: 10 + 20 − 1 = 29 and 8 + 12 − 1 = 19.
            Assert.InRange(p.x, 10, 29);
            Assert.InRange(p.y, 8, 19);
        }
        // An outline through the border pixel centres spans 19 × 11 = 209. The range leaves room
        // below that and accepts nothing larger.
        Assert.InRange(MathUtility.CalculateArea(area), 150f, 209f);
        // The traced outline must not run clockwise as KUIType.PointsClockwise judges it.
        Assert.False(KUIType.PointsClockwise(area));
    }

    [Fact]
    public void PNGOutLineExtract_orders_regions_largest_first_and_drops_specks()
    {
        Host.Reset();
        // An 8×6 block at (2, 2), a 24×18 block at (20, 10) and a 2×2 speck at (40, 28); the speck
        // gives no area.
        string path = MakePng(2, 2, 8, 6, 20, 10, 24, 18, 40, 28, 2, 2);
        PNGOutLineExtract extract = Trace(path);

        Assert.Equal(2, extract.CloseAreas.Count);
        Assert.True(MathUtility.CalculateArea(extract.CloseAreas[0]) > MathUtility.CalculateArea(extract.CloseAreas[1]));
        // The first point of each area shows which block it came from: the larger one starts at x
        // ≥ 20.
        Assert.True(extract.CloseAreas[0][0].x >= 20);
        Assert.True(extract.CloseAreas[1][0].x < 10);
    }

    [Fact]
    public void PNGOutLineExtract_puts_the_largest_region_first_when_it_is_not_traced_last()
    {
        Host.Reset();
        // A 6×4 block at (2, 2), a 20×20 block at (12, 2) and a 10×10 block at (36, 2). The
        // largest lies between the other two.
        string path = MakePng(2, 2, 6, 4, 12, 2, 20, 20, 36, 2, 10, 10);
        PNGOutLineExtract extract = Trace(path);

        Assert.Equal(3, extract.CloseAreas.Count);
        Assert.Equal(extract.CloseAreas.Max(a => MathUtility.CalculateArea(a)), MathUtility.CalculateArea(extract.CloseAreas[0]));
    }
}
