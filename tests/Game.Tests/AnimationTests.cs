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
        seq.SetAutoKill(false);
        seq.Pause();
        foreach (AnimateClass step in steps)
        {
            animate.AddTweener(step);
            Tweener tw = animate.GetTweener()[step];
            if (step.Callback != null) tw.onComplete += step.Callback;
            seq.Insert(step.StartTime, tw);
        }
        seq.Restart(true);
        seq.Play();
        return seq;
    }

    static void Run(float seconds)
    {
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
        var move = new AnimateClass(go.transform, AnimatExcuteType.Move, 1f, Vector3.zero, new Vector3(9, 9, 9), 0.5f, Ease.Linear, () => done = true);
        var scale = new AnimateClass(go.transform, AnimatExcuteType.Scale, 1f, new Vector3(2, 3, 1), Vector3.one, 0f, Ease.Linear);
        Play(tran, move, scale);

        Run(0.45f);
        Assert.Equal(1f, go.transform.position.z, 3);
        Assert.InRange(go.transform.localScale.y, 1.2f, 1.7f);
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
        tran.AddTweener(rot, true);
        tran.AddTweener(rot, true);
        Assert.Single(tran.GetTweener());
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
        Tweener tw = step.GetTweener(false);
        Run(0.1f);
        Assert.True(go.activeSelf);
        Run(0.3f);
        Assert.False(go.activeSelf);
        Assert.Null(new AnimateClass(go.transform, AnimatExcuteType.Color, 1f, 0f).GetTweener(false));
        Assert.NotNull(tw);
    }
}
