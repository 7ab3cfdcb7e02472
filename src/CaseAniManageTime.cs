/*
 * Builds and runs staged grow-in and grow-out animations for the scene's GrowThing areas, queuing
 * entries into the inherited ManageAnimate lists. The parameterless InitAnimatTime queues an
 * entrance for every visible area, with areas staggered by durationTime. OnSetAnimat drives a
 * two-phase switch: the area at the start index leaves in reverse category order, and
 * OnInitOutState, handed to OnComplate for that phase, then builds and plays the entrance of the
 * area at the end index. Each phase passes one running start time by reference through
 * SetListAnimate for each category list, and SetAnimateByType turns every object into Move, Scale
 * or Fade entries. The static areaType and areaDirect must be set before the lists are built,
 * because the per-object offsets read them.
 */
using DG;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using DG.Tweening;

public class CaseAniManageTime : ManageAnimate
{
    // Values of aniEvent's aniState.
    public enum AniState { ToShow = 1 }
    /// <summary>
    /// AnimationEnd's value 2 is the aniState that OnRecoverInState passes to aniEvent.
    /// </summary>
    public enum AnimationType { AnimationChangeSeries = 1, AnimationEnd = 2 }
    /// <summary>
    /// aniState is 1 from OnInitOutState or 2 from OnRecoverInState, and nextSeries is always
    /// curIndexId, the index being switched to.
    /// </summary>
    public delegate void AniEventHandler(int aniState, int nextSeries);
    /// <summary>
    /// 动画总时间
    /// </summary>
    private float totalTime = 0f;
    /// <summary>
    /// 场景动画过渡时间
    /// </summary>
    private float stageAnimateTime = 0f;
    /// <summary>
    /// 序列ID值
    /// </summary>
    private static int curIndexId = 0;
    /// <summary>
    /// These indices, like areaType and areaDirect below, are static, so every instance of this
    /// component shares one set and the last call that writes them wins.
    /// </summary>
    private static int preIndexId = 0;
    /// <summary>
    /// 动画样式
    /// </summary>
    private static WeddingAreaType areaType = WeddingAreaType.Stage;
    /// <summary>
    /// 动画方向
    /// </summary>
    private static Vector3 areaDirect = Vector3.zero;
    /// <summary>
    /// 动画时长
    /// </summary>
    public float durationTime = 0.4f;
    #region Ease 缓动类型
    /// <summary>
    /// 进场背景缓动方式
    /// </summary>
    public Ease inStageEase = Ease.OutCirc;
    /// <summary>
    /// 进场树缓动方式
    /// </summary>
    public Ease inTrussEase = Ease.OutCirc;
    /// <summary>
    /// 进场台面缓动方式
    /// </summary>
    public Ease inPlateEase = Ease.OutQuart;
    /// <summary>
    /// 进场道具缓动方式
    /// </summary>
    public Ease inPropEase = Ease.OutCirc;
    /// <summary>
    /// 进场小件缓动方式
    /// </summary>
    public Ease inSmallEase = Ease.OutCubic;
    /// <summary>
    /// 出场背景缓动方式
    /// </summary>
    public Ease outStageEase = Ease.InCirc;
    /// <summary>
    /// 出场树缓动方式
    /// </summary>
    public Ease outTrussEase = Ease.InCirc;
    /// <summary>
    /// 出场台面缓动方式
    /// </summary>
    public Ease outPlateEase = Ease.InQuad;
    /// <summary>
    /// 出场道具缓动方式
    /// </summary>
    public Ease outPropEase = Ease.InCirc;
    /// <summary>
    /// 出场小件缓动方式
    /// </summary>
    public Ease outSmallEase = Ease.InCubic;
    #endregion
    /// <summary>
    /// 是否固定时长
    /// </summary>
    public bool isFixed = true;
    /// <summary>
    /// 入场动画偏移时间
    /// </summary>
    private float offTime = 0.01f;
    /// <summary>
    /// 显隐动画时长
    /// </summary>
    private float offDuration = 0.1f;
    /// <summary>
    /// 场景动画结束回调
    /// </summary>
    public event Action OnPlayEnd;
    /// <summary>
    /// 动画事件触发
    /// </summary>
    private AniEventHandler aniEvent;
    /// <summary>
    /// 参数注册
    /// </summary>
    /// <param name="handler"></param>
    public void RegisterAniEvent(AniEventHandler handler, string name)
    {
        // Multicast combine: adding the same handler twice makes it run twice per event, and each
        // UnregisterAniEvent call removes one copy; name only feeds the log line.
        aniEvent += handler;
        HBLog.Debug("[+] Case Ani Event: " + name);
    }
    /// <summary>
    /// 参数移除
    /// </summary>
    /// <param name="handler"></param>
    public void UnregisterAniEvent(AniEventHandler handler, string name)
    {
        // Removing a handler that was never added leaves aniEvent unchanged.
        aniEvent -= handler;
        HBLog.Debug("[-] Case Ani Event: " + name);
    }
    void Start()
    {

    }

    void Update()
    {

    }
    /// <summary>
    /// 动画处理
    /// </summary>
    public override void OnAniPlay(bool isRervse)
    {
        // Within this class only OnInitOutState calls this override; OnInitAni calls
        // base.OnAniPlay directly, so the exit phase schedules no OnPlayEnd.
        base.OnAniPlay(isRervse);
        // Clamps the value left by the last InitAnimatTime into 2 to 8 seconds: 1.3 becomes 2, 12
        // becomes 8 and 5 stays 5.
        stageAnimateTime = Mathf.Min(8, Mathf.Max(2, stageAnimateTime));
        // Invoke finds the method by its name string, so renaming OnStageAnimateEnd breaks the
        // callback without a compile error; the delay runs in scaled game time.
        Invoke("OnStageAnimateEnd", stageAnimateTime);
    }

    /// <summary>
    /// 场景动画完毕
    /// </summary>
    private void OnStageAnimateEnd()
    {
        // The event may have no subscribers, hence the null check.
        if (OnPlayEnd != null)
            OnPlayEnd();
    }
    /// <summary>
    /// 初始化动画配置
    /// </summary>
    public void InitAnimatTime()
    {
        // 整个方案的生长：每个有生长物体的区域按底座、桁架、台面、桌子、道具、小件依次入场，区域间错开 durationTime
        Clear();
        // totalTime ends as the latest category end across all animated areas.
        totalTime = 0;
        List<GrowThingArea> areas = GrowThingManager.Instance.GetAllAreaList();
        // areaNum counts only areas that pass the filter below, so skipped areas leave no gap in
        // the stagger.
        int areaNum = 0;
        for (int i = 0; i < areas.Count; i++)
        {
            GrowThingArea area = areas[i];
            // Skips areas with no GrowThing and areas whose root is inactive in the hierarchy; an
            // area whose root is null is still animated.
            if (area.GetGrowThingCount() <= 0 || (area.rootObject != null && !area.rootObject.activeInHierarchy))
            {
                continue;
            }
            // Set before its lists are built because SetListAnimate and SetAnimateByType read
            // these statics for the front/back distance and direction.
            areaType = area.AreaType;
            // World forward of the area root; an area without a root falls back to world +Z.
            areaDirect = area.rootObject != null ? area.rootObject.transform.rotation * Vector3.forward : Vector3.forward;
            // Area start times step by durationTime: with 0.4 the first three animated areas begin
            // at 0, 0.4 and 0.8 seconds.
            float startTime = durationTime * areaNum;
            areaNum++;
            List<GrowThing> bases = area.GetGrowThingList(GrowThingType.Base, false);
            SortThing(bases);
            // startTime is passed by reference, so each category begins where the previous list
            // left it; bases use durationTime, truss twice that, plates and desks half with fixed
            // spacing, props the full value and small props half.
            SetListAnimate(bases, new Vector3(0, -8, 0), durationTime, ref startTime, inStageEase, false, false);
            List<GrowThing> truss = area.GetGrowThingList(GrowThingType.Truss, false);
            SortThing(truss);
            SetListAnimate(truss, new Vector3(0, -8, 0), durationTime * 2, ref startTime, inTrussEase, false, false);
            List<GrowThing> plates = area.GetGrowThingList(GrowThingType.Plate, false);
            SortThing(plates);
            SetListAnimate(plates, new Vector3(0, -8, 0), durationTime * 0.5f, ref startTime, inPlateEase, true, false);
            List<GrowThing> desks = area.GetGrowThingList(GrowThingType.Desk, false);
            SortThing(desks);
            SetListAnimate(desks, new Vector3(0, -8, 0), durationTime * 0.5f, ref startTime, inPlateEase, true, false);
            List<GrowThing> props = area.GetGrowThingList(GrowThingType.Prop, false);
            SortThing(props);
            SetListAnimate(props, new Vector3(0, -8, 0), durationTime, ref startTime, inPropEase, false, false);
            List<GrowThing> littleProps = area.GetGrowThingList(GrowThingType.SmallProp, false);
            SortThing(littleProps);
            SetListAnimate(littleProps, new Vector3(0, -8, 0), durationTime * 0.5f, ref startTime, inSmallEase, false, false);
            totalTime = Mathf.Max(totalTime, startTime);
        }
        // Read after all entries are queued; OnAniPlay clamps it later.
        stageAnimateTime = this.Duration();
    }
    #region 动画执行
    /// <summary>
    /// 动画请求
    /// </summary>
    /// <param name="aniArea"></param>
    /// <param name="startId"></param>
    /// <param name="endId"></param>
    /// <returns></returns>
    public bool OnSetAnimat(WeddingArea aniArea, int startId, int endId)
    {
        // A request made while an animation is still playing is refused with false and changes no
        // state.
        if (!this.IsPlaying())
        {
            preIndexId = startId;
            curIndexId = endId;

            // These statics are read again much later by the callbacks, so the entrance phase
            // reuses this area type and direction.
            areaType = aniArea.AreaType;
            areaDirect = aniArea.GetAreaForward();

            // Only the exit phase starts now; the entrance for curIndexId is built in
            // OnInitOutState.
            OnInitAni(areaType, preIndexId);
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 场景动画初始化
    /// </summary>
    private void OnInitAni(WeddingAreaType type, int index)
    {
        Clear();

        // Exit phase: entries for the old index are built with isRervse true, starting at time 0.
        InitAnimatTime(0, type, index, true);
        // The callback is registered with the same reverse flag as the entries, and playback
        // starts through the base method so no OnPlayEnd timer is set for this phase.
        OnComplate(OnInitOutState, true);

        base.OnAniPlay(true);
    }
    /// <summary>
    /// 场景进场切出出场
    /// </summary>
    private void OnInitOutState()
    {
        // Order matters: subscribers get 1 (ToShow) with the new index, the exit entries' objects
        // are reset, and only then is the entrance built, because SetAnimateByType reads each
        // object's current transform as its rest value.
        UnityEngine.Debug.Log("OnInitOutState>> 开始进场动画初始化");
        if (aniEvent != null) aniEvent(1, curIndexId);
        OnRecoveOutState();

        // areaType here is the static set by OnSetAnimat, which the parameter of the called
        // InitAnimatTime shadows.
        InitAnimatTime(0, areaType, curIndexId, false);
        OnComplate(OnRecoverInState, false);

        // Calls the override, so OnPlayEnd fires 2 to 8 seconds after the entrance starts.
        OnAniPlay(false);
    }

    /// <summary>
    /// 恢复进场数据
    /// </summary>
    private void OnRecoverInState()
    {
        UnityEngine.Debug.Log("OnRecoverInState>> 恢复进场数据");
        // Writes each entrance entry's startParam back to its target: a Vector3 position for Move,
        // a bool active flag for Fade, a Vector3 local scale for Scale; other entry types and
        // destroyed targets are skipped.
        foreach (var item in m_inAniList)
        {
            if (item.target != null)
            {
                if (item.AnimType == AnimatSpace.AnimatExcuteType.Move)
                    item.target.position = (Vector3)item.startParam;
                else if (item.AnimType == AnimatSpace.AnimatExcuteType.Fade)
                    item.target.gameObject.SetActive((bool)item.startParam);
                else if (item.AnimType == AnimatSpace.AnimatExcuteType.Scale)
                    item.target.localScale = (Vector3)item.startParam;
            }
        }
        // Sent after the reset, so handlers see objects in their restored state.
        if (aniEvent != null) aniEvent(2, curIndexId);
    }

    /// <summary>
    /// 恢复出场数据
    /// </summary>
    private void OnRecoveOutState()
    {
        UnityEngine.Debug.Log("OnRecoveOutState>> 恢复出场数据");
        // Same restore as OnRecoverInState, but over the exit list and with no event.
        foreach (var item in m_outAniList)
        {
            if (item.target != null)
            {
                if (item.target != null)
                {
                    if (item.AnimType == AnimatSpace.AnimatExcuteType.Move)
                        item.target.position = (Vector3)item.startParam;
                    else if (item.AnimType == AnimatSpace.AnimatExcuteType.Fade)
                        item.target.gameObject.SetActive((bool)item.startParam);
                    else if (item.AnimType == AnimatSpace.AnimatExcuteType.Scale)
                        item.target.localScale = (Vector3)item.startParam;
                }
            }
        }
    }

    /// <summary>
    /// 添加通用场景动画
    /// </summary>
    /// <param name="time">当前时间</param>
    /// <param name="areaType"></param>
    /// <param name="index">序列</param>
    private void InitAnimatTime(float time, WeddingAreaType areaType, int index, bool isRervse)
    {
        // The exit run starts at time; the entrance always starts at 0 whatever time is.
        if (isRervse)
        {
            totalTime = time;
        }
        else
        {
            totalTime = 0;
        }
        // Queues the whole area's sequence; SmallProp asks InitAreaAnimate for the time after its
        // small-prop step.
        float tempTime = InitAreaAnimate(totalTime, durationTime, GrowThingType.SmallProp, areaType, index, isRervse) + durationTime * 0.3f;
        // Cached for OnAniPlay, which clamps it.
        stageAnimateTime = this.Duration();
    }

    /// <summary>
    /// 场景动画配置
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="duration"></param>
    /// <param name="thingType"></param>
    /// <param name="areaType"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private float InitAreaAnimate(float startTime, float duration, GrowThingType thingType, WeddingAreaType areaType, int index, bool isRervse)
    {
        // An unknown area type and index queues nothing and hands back startTime unchanged.
        GrowThingArea areaThing = GrowThingManager.Instance.GetThingArea(areaType, index);
        if (areaThing == null)
        {
            return startTime;
        }
        float floorEndTime = 0;
        float trussEndTime = 0;
        float plateEndTime = 0;
        float propEndTime = 0;
        float smallEndTime = 0;
        // defaultTime is returned for thing types that have no step of their own, such as Desk.
        float defaultTime = startTime;

        // Each category takes its out ease for the exit and its in ease for the entrance.
        Ease stEase = isRervse ? outStageEase : inStageEase;
        Ease trEase = isRervse ? outTrussEase : inTrussEase;
        Ease plEase = isRervse ? outPlateEase : inPlateEase;
        Ease prEase = isRervse ? outPropEase : inPropEase;
        Ease slEase = isRervse ? outSmallEase : inSmallEase;
        // The exit runs in mirror order: ceiling, small props, props, plates, truss, bases; every
        // list is sorted by ascending Layer and then reversed so higher layers leave first.
        if (isRervse)
        {
            var ceilThings = GetCeilingThing(index);
            SortThing(ceilThings);
            if (isRervse)
            {
                ceilThings.Reverse();
            }
            SetListAnimate(ceilThings, new Vector3(0, -8, 0), duration * 0.5f, ref startTime, slEase, false, isRervse);
            smallEndTime = startTime;
            List<GrowThing> littleProps = areaThing.GetGrowThingList(GrowThingType.SmallProp, false);
            SortThing(littleProps);
            if (isRervse)
            {
                littleProps.Reverse();
            }
            SetListAnimate(littleProps, new Vector3(0, -8, 0), duration * 0.5f, ref startTime, slEase, false, isRervse);
            smallEndTime = startTime;

            List<GrowThing> props = areaThing.GetGrowThingList(GrowThingType.Prop, false);
            SortThing(props);
            if (isRervse)
            {
                props.Reverse();
            }
            SetListAnimate(props, new Vector3(0, -8, 0), duration, ref startTime, prEase, false, isRervse);
            propEndTime = startTime;

            List<GrowThing> plates = areaThing.GetGrowThingList(GrowThingType.Plate, false);
            SortThing(plates);
            if (isRervse)
            {
                plates.Reverse();
            }
            SetListAnimate(plates, new Vector3(0, -8, 0), duration * 0.5f, ref startTime, plEase, true, isRervse);

            plateEndTime = startTime;
            List<GrowThing> truss = areaThing.GetGrowThingList(GrowThingType.Truss, false);
            SortThing(truss);
            if (isRervse)
            {
                truss.Reverse();
            }
            // Truss entries get twice the base duration in both directions.
            SetListAnimate(truss, new Vector3(0, -8, 0), duration * 2, ref startTime, trEase, false, isRervse);

            trussEndTime = startTime;

            List<GrowThing> bases = areaThing.GetGrowThingList(GrowThingType.Base, false);
            SortThing(bases);
            if (isRervse)
            {
                bases.Reverse();
            }
            SetListAnimate(bases, new Vector3(0, -8, 0), duration, ref startTime, stEase, false, isRervse);

            floorEndTime = startTime;
        }
        else
        {
            // Entrance order: bases, truss, plates, props, small props, then the ceiling things of
            // the same index; lists stay in ascending Layer so lower layers appear first.
            List<GrowThing> bases = areaThing.GetGrowThingList(GrowThingType.Base, false);
            SortThing(bases);
            if (isRervse)
            {
                bases.Reverse();
            }
            SetListAnimate(bases, new Vector3(0, -8, 0), duration, ref startTime, stEase, false, isRervse);

            floorEndTime = startTime;
            List<GrowThing> truss = areaThing.GetGrowThingList(GrowThingType.Truss, false);
            SortThing(truss);
            SetListAnimate(truss, new Vector3(0, -8, 0), duration * 2, ref startTime, trEase, false, isRervse);

            trussEndTime = startTime;

            List<GrowThing> plates = areaThing.GetGrowThingList(GrowThingType.Plate, false);
            SortThing(plates);
            // Plates get half duration with isFixedTime, so objects within one plate are spaced
            // evenly rather than at random.
            SetListAnimate(plates, new Vector3(0, -8, 0), duration * 0.5f, ref startTime, plEase, true, isRervse);

            plateEndTime = startTime;
            List<GrowThing> props = areaThing.GetGrowThingList(GrowThingType.Prop, false);
            SortThing(props);
            SetListAnimate(props, new Vector3(0, -8, 0), duration, ref startTime, prEase, false, isRervse);

            propEndTime = startTime;

            List<GrowThing> littleProps = areaThing.GetGrowThingList(GrowThingType.SmallProp, false);
            SortThing(littleProps);
            SetListAnimate(littleProps, new Vector3(0, -8, 0), duration * 0.5f, ref startTime, slEase, false, isRervse);
            smallEndTime = startTime;

            // Ceiling things come from the TCeiling area with the same index, not from areaThing.
            var ceilThings = GetCeilingThing(index);
            SortThing(ceilThings);
            if (isRervse)
            {
                ceilThings.Reverse();
            }
            SetListAnimate(ceilThings, new Vector3(0, -8, 0), duration * 0.5f, ref startTime, slEase, false, isRervse);
            smallEndTime = startTime;
        }
        // SmallProp yields the time after the ceiling list on the entrance and after the
        // small-prop list on the exit, since smallEndTime is written last there.
        switch (thingType)
        {
            case GrowThingType.Base:
                return floorEndTime;
            case GrowThingType.Truss:
                return trussEndTime;
            case GrowThingType.Plate:
                return plateEndTime;
            case GrowThingType.Prop:
                return propEndTime;
            case GrowThingType.SmallProp:
                return smallEndTime;
            default:
                return defaultTime;
        }
    }

    /// <summary>
    /// 获取天花板物体
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private List<GrowThing> GetCeilingThing(int index)
    {
        // Concatenates the ceiling area's Base, Truss, Plate, Desk, Prop and SmallProp lists in
        // that order; SortThing keeps this type order within a layer.
        List<GrowThing> ceilThings = new List<GrowThing>();
        var list = GrowThingManager.Instance.GetThingArea(WeddingAreaType.TCeiling, index).GetGrowThingList(GrowThingType.Base, false);
        ceilThings.AddRange(list);
        var truss = GrowThingManager.Instance.GetThingArea(WeddingAreaType.TCeiling, index).GetGrowThingList(GrowThingType.Truss, false);
        ceilThings.AddRange(truss);
        var plate = GrowThingManager.Instance.GetThingArea(WeddingAreaType.TCeiling, index).GetGrowThingList(GrowThingType.Plate, false);
        ceilThings.AddRange(plate);
        var desk = GrowThingManager.Instance.GetThingArea(WeddingAreaType.TCeiling, index).GetGrowThingList(GrowThingType.Desk, false);
        ceilThings.AddRange(desk);
        var prop = GrowThingManager.Instance.GetThingArea(WeddingAreaType.TCeiling, index).GetGrowThingList(GrowThingType.Prop, false);
        ceilThings.AddRange(prop);
        var small = GrowThingManager.Instance.GetThingArea(WeddingAreaType.TCeiling, index).GetGrowThingList(GrowThingType.SmallProp, false);
        ceilThings.AddRange(small);
        return ceilThings;
    }

    /// <summary>
    ///  添加动画列表
    /// </summary>
    /// <param name="things">物体列表</param>
    /// <param name="downPos">下坠高度</param>
    /// <param name="duration"></param>
    /// <param name="startTime"></param>
    /// <param name="isFixedTime"></param>
    /// <param name="isRervse"></param>
    private void SetListAnimate(List<GrowThing> things, Vector3 downPos, float duration, ref float startTime, Ease ease, bool isFixedTime, bool isRervse)
    {
        // layerTime is the start of the current layer; temLayer starts at -1, so a first thing
        // with any other Layer opens a new layer.
        float layerTime = startTime;

        int temLayer = -1;
        if (things == null) return;
        for (int i = 0; i < things.Count; i++)
        {
            // A thing with exactly one object is animated as a whole through BaseObject; zero or
            // several objects take the else branch, which animates each ObjectList entry.
            if (things[i].ObjectList.Count == 1)
            {
                // The exit uses OutAnimateType, the entrance AnimateType. SetAnimateByType reads
                // offValue only for MoveFront and MoveBack, where its z is the travel along
                // areaDirect: 10 units on a Stage area, 3 elsewhere.
                if (isRervse)
                {
                    if (things[i].OutAnimateType == GrowAniType.MoveUp)
                    {
                        SetAnimateByType(things[i].OutAnimateType, things[i].BaseObject, downPos, duration, startTime, ease, isRervse);
                    }
                    else if (things[i].OutAnimateType == GrowAniType.MoveBack || things[i].OutAnimateType == GrowAniType.MoveFront)
                    {
                        if (areaType == WeddingAreaType.Stage)
                        {
                            SetAnimateByType(things[i].OutAnimateType, things[i].BaseObject, new Vector3(0, 0, 10), duration, startTime, ease, isRervse);
                        }
                        else
                        {
                            SetAnimateByType(things[i].OutAnimateType, things[i].BaseObject, new Vector3(0, 0, 3), duration, startTime, ease, isRervse);
                        }
                    }
                    else
                    {
                        SetAnimateByType(things[i].OutAnimateType, things[i].BaseObject, Vector3.zero, duration, startTime, ease, isRervse);
                    }
                }
                else
                {
                    if (things[i].AnimateType == GrowAniType.MoveUp || things[i].AnimateType == GrowAniType.MoveDown)
                    {
                        SetAnimateByType(things[i].AnimateType, things[i].BaseObject, downPos, duration, startTime, ease, isRervse);
                    }
                    else if (things[i].AnimateType == GrowAniType.MoveBack || things[i].AnimateType == GrowAniType.MoveFront)
                    {
                        if (areaType == WeddingAreaType.Stage)
                        {
                            SetAnimateByType(things[i].AnimateType, things[i].BaseObject, new Vector3(0, 0, 10), duration, startTime, ease, isRervse);
                        }
                        else
                        {
                            SetAnimateByType(things[i].AnimateType, things[i].BaseObject, new Vector3(0, 0, 3), duration, startTime, ease, isRervse);
                        }
                    }
                    else
                    {
                        SetAnimateByType(things[i].AnimateType, things[i].BaseObject, Vector3.zero, duration, startTime, ease, isRervse);
                    }
                }

                // startTime advances after scheduling, so it applies to the next thing. With
                // startTime 0, duration 0.4 and layers 0,0,1: the first starts at 0 and opens
                // layer 0, moving both times to 0.2; the second starts at 0.2 and sets startTime
                // to 0.2 plus up to 0.2, say 0.3; the third starts at 0.3 and opens layer 1 at
                // 0.2+0.2=0.4, the value handed back.
                if (things[i].Layer != temLayer)
                {
                    startTime = layerTime;
                    temLayer = things[i].Layer;
                    startTime += duration * 0.5f;
                    layerTime = startTime;
                }
                else
                {
                    startTime = layerTime;
                    float tem = UnityEngine.Random.Range(0, duration * 0.5f);
                    startTime += tem;
                }
            }
            else
            {
                // BaseObject is activated as the container; with an empty ObjectList that is all
                // this branch does.
                if (things[i].BaseObject)
                {
                    things[i].BaseObject.SetActive(true);
                    for (int j = 0; j < things[i].ObjectList.Count; j++)
                    {
                        Transform obj = things[i].ObjectList[j].transform;
                        // tem is drawn per object but used only when that object opens a new
                        // layer.
                        float tem = UnityEngine.Random.Range(0, duration);

                        if (isRervse)
                        {
                            if (things[i].OutAnimateType == GrowAniType.MoveUp || things[i].OutAnimateType == GrowAniType.MoveDown)
                            {
                                SetAnimateByType(things[i].OutAnimateType, obj.gameObject, downPos, duration, startTime, ease, isRervse);
                            }
                            else if (things[i].OutAnimateType == GrowAniType.MoveBack || things[i].OutAnimateType == GrowAniType.MoveFront)
                            {
                                if (areaType == WeddingAreaType.Stage)
                                {
                                    SetAnimateByType(things[i].OutAnimateType, obj.gameObject, new Vector3(0, 0, 10), duration, startTime, ease, isRervse);
                                }
                                else
                                {
                                    SetAnimateByType(things[i].OutAnimateType, obj.gameObject, new Vector3(0, 0, 3), duration, startTime, ease, isRervse);
                                }
                            }
                            else
                            {
                                SetAnimateByType(things[i].OutAnimateType, obj.gameObject, Vector3.zero, duration, startTime, ease, isRervse);
                            }
                        }
                        else
                        {
                            if (things[i].AnimateType == GrowAniType.MoveUp)
                            {
                                SetAnimateByType(things[i].AnimateType, obj.gameObject, downPos, duration, startTime, ease, isRervse);
                            }
                            else if (things[i].AnimateType == GrowAniType.MoveBack || things[i].AnimateType == GrowAniType.MoveFront)
                            {
                                if (areaType == WeddingAreaType.Stage)
                                {
                                    SetAnimateByType(things[i].AnimateType, obj.gameObject, new Vector3(0, 0, 10), duration, startTime, ease, isRervse);
                                }
                                else
                                {
                                    SetAnimateByType(things[i].AnimateType, obj.gameObject, new Vector3(0, 0, 3), duration, startTime, ease, isRervse);
                                }
                            }
                            else
                            {
                                SetAnimateByType(things[i].AnimateType, obj.gameObject, Vector3.zero, duration, startTime, ease, isRervse);
                            }
                        }
                        // Later objects of one thing are offset from the same layerTime, not
                        // chained. Fixed example, list start 1.0, duration 0.2, four objects: the
                        // first starts at 1.0 and opens the layer at 1.0 plus tem, say 1.1; the
                        // second starts 1.1, the third 1.1+0.05+0.02=1.17, the fourth 1.22, and
                        // startTime leaves at 1.27.
                        if (things[i].Layer != temLayer)
                        {
                            startTime = layerTime;
                            temLayer = things[i].Layer;
                            startTime += tem;
                            layerTime = startTime;
                        }
                        else
                        {
                            startTime = layerTime;
                            if (!isFixedTime)
                            {
                                // Unfixed lists add a random offset up to twice the duration from
                                // layerTime, so objects of one thing overlap in no set order.
                                startTime += UnityEngine.Random.Range(0, duration * 2);
                            }
                            else
                            {
                                startTime += (duration / things[i].ObjectList.Count * j + 0.02f);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///  按类型添加动画
    /// </summary>
    /// <param name="aniType"></param>
    /// <param name="thing"></param>
    /// <param name="offValue"></param>
    /// <param name="duration"></param>
    /// <param name="startTime"></param>
    /// <param name="isRervse"></param>
    private void SetAnimateByType(GrowAniType aniType, GameObject thing, Vector3 offValue, float duration, float startTime, Ease ease, bool isRervse)
    {
        // Every type first activates the object, and a type not listed below gets no entry. In
        // each case the fourth AnimateClass argument is the value the object holds at rest and the
        // fifth the displaced value, whether leaving or entering.
        if (thing == null) return;
        thing.SetActive(true);
        switch (aniType)
        {
            case GrowAniType.None:
                // None only toggles visibility over the full duration.
                FadeTweenAdd(thing, duration, startTime, ease, isRervse);
                break;
            case GrowAniType.MoveUp:
                // The exit rises 8 units, then a fade entry of offDuration (0.1 s) starts when the
                // move ends at startTime + duration.
                if (isRervse)
                {
                    Vector3 target = thing.transform.position;
                    Vector3 end = target + Vector3.up * 8;

                    var moveY = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, end, startTime, ease);
                    AddTweener(moveY, isRervse);
                    FadeTweenAdd(thing, offDuration, startTime + duration, ease, isRervse);
                }
                else
                {
                    // The entrance moves the object 8 units below its rest position now;
                    // FadeTweenAdd deactivates it and queues a fade entry at startTime, and the
                    // move carries it back up to target.
                    Vector3 target = thing.transform.position;
                    thing.transform.position -= Vector3.up * 8;
                    FadeTweenAdd(thing, offDuration, startTime, ease, isRervse);
                    Vector3 from = thing.transform.position;
                    var moveY = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, from, startTime, ease);
                    AddTweener(moveY, isRervse);
                }
                break;
            case GrowAniType.MoveDown:
                // Mirror of MoveUp with 4 units: the exit sinks 4 below rest, the entrance starts
                // 4 above and descends.
                if (isRervse)
                {
                    Vector3 target = thing.transform.position;
                    Vector3 end = target - Vector3.up * 4;

                    var moveY = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, end, startTime, ease);
                    AddTweener(moveY, isRervse);
                    FadeTweenAdd(thing, offDuration, startTime + duration, ease, isRervse);
                }
                else
                {
                    Vector3 target = thing.transform.position;
                    thing.transform.position += Vector3.up * 4;
                    FadeTweenAdd(thing, offDuration, startTime, ease, isRervse);
                    Vector3 end = thing.transform.position;
                    var moveY = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, end, startTime, ease);
                    AddTweener(moveY, isRervse);
                }
                break;
            case GrowAniType.Zoom:
                // Zoom queues no fade entry, so the object stays active and only its scale goes to
                // or from zero.
                if (isRervse)
                {
                    Vector3 target = thing.transform.localScale;
                    Vector3 end = Vector3.zero;

                    var zoom = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Scale, duration, target, end, startTime, ease);
                    AddTweener(zoom, isRervse);
                }
                else
                {
                    Vector3 target = thing.transform.localScale;
                    thing.transform.localScale = Vector3.zero;
                    Vector3 from = thing.transform.localScale;
                    var zoom = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Scale, duration, target, from, startTime, ease);
                    AddTweener(zoom, isRervse);
                }
                break;
            case GrowAniType.ZoomY:
                // Only the Y scale collapses to 0; X and Z keep their current values.
                if (isRervse)
                {
                    Vector3 target = thing.transform.localScale;
                    Vector3 end = new Vector3(thing.transform.localScale.x, 0, thing.transform.localScale.z);

                    var zoomY = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Scale, duration, target, end, startTime, ease);
                    AddTweener(zoomY, isRervse);
                    FadeTweenAdd(thing, offDuration, startTime + duration, ease, isRervse);
                }
                else
                {
                    // The fade is queued before the scale is zeroed; FadeTweenAdd leaves the
                    // transform alone, so the recorded rest scale is unaffected.
                    FadeTweenAdd(thing, offDuration, startTime, ease, isRervse);
                    Vector3 target = thing.transform.localScale;
                    thing.transform.localScale = new Vector3(thing.transform.localScale.x, 0, thing.transform.localScale.z);
                    Vector3 from = thing.transform.localScale;
                    var zoomY = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Scale, duration, target, from, startTime, ease);
                    AddTweener(zoomY, isRervse);
                }
                break;
            case GrowAniType.Collect:
                // Travel is 0.5 along the object's own forward: the exit pulls it back 0.5, the
                // entrance starts 0.5 ahead and settles back.
                if (isRervse)
                {
                    Vector3 target = thing.transform.position;
                    Vector3 end = target - thing.transform.forward * 0.5f;

                    var collect = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, end, startTime, ease);
                    AddTweener(collect, isRervse);
                    FadeTweenAdd(thing, offDuration, startTime + duration, ease, isRervse);
                }
                else
                {
                    Vector3 target = thing.transform.position;
                    thing.transform.position += thing.transform.forward * 0.5f;
                    FadeTweenAdd(thing, offDuration, startTime, ease, isRervse);
                    Vector3 end = thing.transform.position;
                    var collect = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, end, startTime, ease);
                    AddTweener(collect, isRervse);
                }
                break;
            case GrowAniType.MoveFront:
                // Travel is along the static areaDirect by offValue.z; on a Stage area facing
                // world +Z, the exit pushes the object 10 units forward and the entrance starts it
                // 10 units behind.
                if (isRervse)
                {
                    Vector3 target = thing.transform.position;
                    Vector3 end = thing.transform.position + areaDirect * offValue.z;
                    var fronMove = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, end, startTime, ease);
                    AddTweener(fronMove, isRervse);
                    FadeTweenAdd(thing, offDuration, startTime + duration, ease, isRervse);
                }
                else
                {
                    FadeTweenAdd(thing, offDuration, startTime, ease, isRervse);

                    Vector3 end = thing.transform.position;
                    thing.transform.position -= areaDirect * offValue.z;
                    Vector3 target = thing.transform.position;
                    var fronMove = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, end, target, startTime, ease);
                    AddTweener(fronMove, isRervse);
                }
                break;
            case GrowAniType.MoveBack:
                // MoveBack mirrors MoveFront: the exit travels against areaDirect, the entrance
                // starts ahead along it.
                if (isRervse)
                {
                    Vector3 target = thing.transform.position;
                    Vector3 end = thing.transform.position - areaDirect * offValue.z;
                    var backMove = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, target, end, startTime, ease);
                    AddTweener(backMove, isRervse);
                    FadeTweenAdd(thing, offDuration, startTime + duration, ease, isRervse);
                }
                else
                {
                    FadeTweenAdd(thing, offDuration, startTime, ease, isRervse);
                    Vector3 end = thing.transform.position;
                    thing.transform.position += areaDirect * offValue.z;
                    Vector3 target = thing.transform.position;
                    var backMove = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Move, duration, end, target, startTime, ease);
                    AddTweener(backMove, isRervse);
                }
                break;
        }
    }

    /// <summary>
    /// 按照类型及图层进行排序
    /// </summary>
    /// <param name="things"></param>
    private void SortThing(List<GrowThing> things)
    {
        if (things == null) return;
        // Bubble sort by ascending Layer that swaps only on strictly greater, so equal layers keep
        // their order; layers 2,0,1 become 0,1,2, and null, empty or one-item lists are left
        // unchanged.
        for (int i = 0; i < things.Count - 1; i++)
        {
            for (int j = 0; j < things.Count - 1 - i; j++)
            {
                if (things[j].Layer > things[j + 1].Layer)
                {
                    GrowThing temThing = things[j + 1];
                    things[j + 1] = things[j];
                    things[j] = temThing;
                }
            }
        }
    }
    /// <summary>
    /// 添加独立物体显隐
    /// </summary>
    /// <param name="thing"></param>
    /// <param name="duration"></param>
    /// <param name="startTime"></param>
    /// <param name="isRervse"></param>
    public void FadeTweenAdd(GameObject thing, float duration, float startTime, Ease ease, bool isRervse)
    {
        // Exit: the object is forced active and gets a Fade entry from true to false. Entrance:
        // the object is deactivated now and gets a Fade entry with true at both ends, so it is
        // hidden from the moment the list is built.
        if (isRervse)
        {
            bool start = true;
            bool end = false;
            thing.SetActive(true);
            var fade = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Fade, duration, start, end, startTime, ease);
            AddTweener(fade, isRervse);
        }
        else
        {
            bool start = true;
            bool end = true;
            thing.SetActive(false);
            var fade = new AnimatSpace.AnimateClass(thing.transform, AnimatSpace.AnimatExcuteType.Fade, duration, start, end, startTime, ease);
            AddTweener(fade, isRervse);
        }
    }


    #endregion
}
