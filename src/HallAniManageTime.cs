/*
 * Schedules the build-up animation of each hall area as timed tween steps handed to the inherited
 * AddTweener. InitAnimatTime clears earlier tweens and calls InitAniThingTime for each area from
 * GrowHallManager. That method walks the area's parts in a fixed order (wall pillars, pillars,
 * floor, walls, wall fills, sky board, door) and feeds each group to SetAnimateGroup or
 * SetFloorAnimate. Those two advance a start time passed by ref and call SetAnimateByType, which
 * activates each object, sets its starting pose and adds the tween that brings it back. Left-side
 * groups advance the time, and each right-side group starts at 0.7 of that time, so the two sides
 * overlap.
 */
using UnityEngine;
using DG.Tweening;
using AnimatSpace;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class HallAniManageTime : ManageAnimate
{
    /// <summary>
    /// Running start time for the current area, set again for each area in InitAnimatTime.
    /// </summary>
    private float totalTime;

    /// <summary>
    /// Base tween length in seconds, and also the gap between the start times of consecutive areas.
    /// </summary>
    public float durationTime = 0.4f;

    /// <summary>
    /// Ease for every group except the sky board; SetAnimateGroup may switch it to InOutQuad for
    /// some objects.
    /// </summary>
    public Ease ease = Ease.InExpo;

    public Ease skyEase = Ease.OutBack;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitAnimatTime()
    {
        //将以前的DOTween动画清除
        Clear();
        totalTime = 0;
        for (int i = 0; i < GrowHallManager.Instance.GetList().Count; i++)
        {
            //添加总的间隔时间

            
            totalTime = durationTime * i;

            AnimatSpace.HallAreaAni area = GrowHallManager.Instance.GetList()[i];

            // Each area starts durationTime after the one before (0, 0.4, 0.8 s with the default),
            // however long earlier areas took. This is because totalTime is overwritten just above
            // after InitAniThingTime has advanced it. The per-object delay is 20% of durationTime.
            InitAniThingTime(area, durationTime, durationTime * 0.2f, ref totalTime, ease);
        }
    }

    private void InitAniThingTime(HallAreaAni hallArea, float duration, float delay, ref float startTime, Ease ease)
    {
        float wallTimeSacle = 0;
        float wallSacle = 0.7f;
        
        // The platform is shown for each area; HallCaseAniManage hides it when the hall animation
        // completes.
        if (GrowHallManager.Instance.aniPlatform)
        {
            GrowHallManager.Instance.aniPlatform.SetActive(true);
        }

        //水平左墙柱
        List<HallAniThing> wallPillarLeft = hallArea.GetHallTemplateList(HallAreaType.WallPillar, true);
        // Left wall pillars start at startTime and push it forward by their own span.
        SetAnimateGroup(wallPillarLeft, durationTime, delay, ref startTime, ease);

        //计算墙柱右边的时间
        wallTimeSacle = startTime * wallSacle;

        //水平右墙柱
        List<HallAniThing> wallPillarRight = hallArea.GetHallTemplateList(HallAreaType.WallPillar, false);
        // The right side begins at 70% of the left side's end time, so the two overlap: if the
        // left ends at 2.0 s, the right starts at 1.4 s. This group advances only wallTimeSacle,
        // not startTime.
        SetAnimateGroup(wallPillarRight, durationTime, delay, ref wallTimeSacle, ease);


        //垂直左柱
        List<HallAniThing> pillarLeft = hallArea.GetHallTemplateList(HallAreaType.Pillar, true);
        // Vertical pillars continue from where the left wall pillars ended.
        SetAnimateGroup(pillarLeft, durationTime, delay, ref startTime, ease);


        //计算垂直柱右边的时间
        wallTimeSacle = startTime * wallSacle;

        //垂直右柱
        List<HallAniThing> pillarRight = hallArea.GetHallTemplateList(HallAreaType.Pillar, false);
        SetAnimateGroup(pillarRight, durationTime, delay, ref wallTimeSacle, ease);

        //地板
        List<HallAniThing> floor = hallArea.GetHallTemplateList(HallAreaType.Floor, false);
        // Floor tiles get twice the base duration and start from the right pillars' advanced time.
        // SetFloorAnimate leaves wallTimeSacle at the start time of the last tile it scheduled,
        // and the following step copies that into startTime.
        SetFloorAnimate(floor, durationTime * 2, delay, ref wallTimeSacle, ease);

        //这里的时间计算 只是计算地板之前的墙面时间，地板和地板之后的时间不再相关
        startTime = wallTimeSacle;




        //背景板的背面
        List<HallAniThing> walllist = hallArea.GetHallTemplateList(HallAreaType.Wall, true);
        SetAnimateGroup(walllist, durationTime, delay, ref startTime, ease);


        //计算背景板正面正面的时间
        wallTimeSacle = startTime * wallSacle;

        //背景板的正面
        List<HallAniThing> walllist2 = hallArea.GetHallTemplateList(HallAreaType.Wall, false);
        SetAnimateGroup(walllist2, durationTime, delay, ref wallTimeSacle, ease);

        // The front side's end time becomes the base for the wall-fill pair.
        startTime = wallTimeSacle;

        List<HallAniThing> walllist4 = hallArea.GetHallTemplateList(HallAreaType.WallFill, true);
        SetAnimateGroup(walllist4, durationTime, delay, ref startTime, ease);
        wallTimeSacle = startTime * wallSacle;

        List<HallAniThing> walllist5 = hallArea.GetHallTemplateList(HallAreaType.WallFill, false);
        SetAnimateGroup(walllist5, durationTime, delay, ref wallTimeSacle, ease);

        startTime = wallTimeSacle;

        //计算顶板开始的时间
        wallTimeSacle = startTime * wallSacle;

        List<HallAniThing> walllist3 = hallArea.GetHallTemplateList(HallAreaType.SkyBoard, false);
        // The sky board uses double duration, double delay and its own ease, and starts at 70% of
        // the wall fills' end time.
        SetAnimateGroup(walllist3, durationTime * 2, delay * 2, ref wallTimeSacle, skyEase);

        //计算门动画开始时间
        startTime = wallTimeSacle;

        wallTimeSacle = startTime * wallSacle;

        List<HallAniThing> walllist6 = hallArea.GetHallTemplateList(HallAreaType.Door, false);
        // The door starts at 70% of the sky board's end time.
        SetAnimateGroup(walllist6, durationTime, delay, ref wallTimeSacle, ease);
    }

    //地板动画特殊点
    private void SetFloorAnimate(List<HallAniThing> aniThings, float duration, float delay, ref float startTime, Ease ease, bool isSameTime = false)
    {
        for (int j = 0; j < aniThings.Count; j++)
        {
            // Tiles in objlist are taken as rows of colNum. colNum must be positive whenever
            // objlist has entries, or the modulo throws.
            int col_CreaferNum = aniThings[j].colNum;
            // All rows of one floor thing share this base, so rows run at the same time and differ
            // only by column.
            float tmpStartTime = startTime;
            int col_num = 0;
            for (int i = 0; i < aniThings[j].objlist.Count; i++)
            {
                // yushu is the column within the row, and col_num is the 1-based row number.
                int yushu = i % col_CreaferNum;
                if (yushu == 0)
                {
                    col_num++;
                    startTime = tmpStartTime;
                    //蜀上
                    if (col_num % 2 == 0)
                    {
                        startTime = tmpStartTime + duration / col_CreaferNum * yushu;
                    }
                    else
                    {
                        startTime = tmpStartTime + duration;
                    }
                    SetAnimateByType(aniThings[j], aniThings[j].objlist[i], duration, startTime, ease);
                }
                else
                {
                    //蜀上
                    if (col_num % 2 == 0)
                    {
                        // Rows alternate direction. With colNum 4 and duration 0.8, row 1 (odd)
                        // starts its tiles at base +0.8, +0.6, +0.4, +0.2, and row 2 (even) at +0,
                        // +0.2, +0.4, +0.6.
                        startTime = tmpStartTime + duration / col_CreaferNum * yushu;
                    }
                    else
                    {
                        startTime = tmpStartTime + duration - duration / col_CreaferNum * yushu;
                    }
                    SetAnimateByType(aniThings[j], aniThings[j].objlist[i], duration, startTime, ease);
                }
            }

            // The floor thing's base object is shown only after its tiles are scheduled.
            if (aniThings[j].baseObj != null)
            {
                aniThings[j].baseObj.SetActive(true);
            }
        }


    }

    //集合动画
    private void SetAnimateGroup(List<HallAniThing> aniThings, float duration, float delay, ref float startTime, Ease ease, bool isSameTime = false)
    {  
        for (int j = 0; j < aniThings.Count; j++)
        {
            // A thing with no child objects animates its base object itself and moves the time on
            // by delay.
            if (aniThings[j].objlist.Count == 0)
            {
                SetAnimateByType(aniThings[j], aniThings[j].baseObj, duration, startTime, ease);
                if (!isSameTime)
                {
                    startTime += delay;
                }
                continue;
            }
            for (int i = 0; i < aniThings[j].objlist.Count; i++)
            {

                // Null entries are skipped and do not advance the time.
                if (aniThings[j].objlist[i])
                {
                    if (aniThings[j].objlist[i].name.StartsWith("Left") ||
                        aniThings[j].objlist[i].name.StartsWith("Right") ||
                        aniThings[j].objlist[i].name.StartsWith("Up") ||
                        aniThings[j].objlist[i].name.StartsWith("Down") ||
                        aniThings[j].objlist[i].name.EndsWith("_tiling(Clone)"))
                    {
                        // The reassigned ease stays for the rest of the call, so later objects and
                        // later things in this group also use InOutQuad.
                        ease = Ease.InOutQuad;
                    }

                    if (aniThings[j].objlist[i].name.EndsWith("_tiling(Clone)"))
                    {
                        // Tiling objects run at 15% of the duration but still advance the time by
                        // the full share below.
                        SetAnimateByType(aniThings[j], aniThings[j].objlist[i], duration * 0.15f, startTime, ease);
                    }
                    else
                    {
                        SetAnimateByType(aniThings[j], aniThings[j].objlist[i], duration, startTime, ease);
                    }

                    if (!isSameTime)
                    {
                        // Each thing's objects share 2 × duration. Four objects with duration 0.4
                        // start 0.2 s apart, so the thing spans 0.8 s whatever its count.
                        startTime += duration * 2 / aniThings[j].objlist.Count;
                    }
                }
            }

            if (aniThings[j].baseObj != null)
            {
                aniThings[j].baseObj.SetActive(true);
            }
        }

        // With isSameTime set, all objects share one start and a single delay is added once at the
        // end; every call in this class uses the default false.
        if (isSameTime)
        {
            startTime += delay;
        }

    }

    /// <summary>
    /// 每个物体对应的动画效果
    /// </summary>
    /// <param name="thing"></param>
    /// <param name="duration"></param>
    /// <param name="startTime"></param>
    /// <param name="ease"></param>
    private void SetAnimateByType(HallAniThing aniThing, GameObject thing, float duration, float startTime, Ease ease)
    {
        // A null part or object gets no tween and is left as it is.
        if (aniThing == null || thing == null)
        {
            return;
        }

        // Objects are shown at once; the steps set up below hide them by pose or renderer until
        // their start time.
        thing.SetActive(true);

        switch (aniThing.hallAni)
        {
            case HallAniType.Fade:
                FadeAnimate fade = thing.GetComponent<FadeAnimate>();
                if (fade == null)
                {
                    fade = thing.AddComponent<FadeAnimate>();
                }
                AnimatSpace.AnimateClass animat = new AnimatSpace.AnimateClass(AnimatExcuteType.Fade, duration, true, startTime, ease, null);
                AddTweener(fade, animat, false);
                break;
            case HallAniType.Scale_DU:
                TransformAnimate tranScaleDU = thing.GetComponent<TransformAnimate>();
                if (tranScaleDU == null)
                {
                    tranScaleDU = thing.AddComponent<TransformAnimate>();
                }
                // The current scale is the target. The object is squashed to 0.1 on Y so the tween
                // grows it upward back to full height.
                Vector3 vecSizeDU = tranScaleDU.transform.localScale;
                AnimatSpace.AnimateClass aniScaleDU = new AnimatSpace.AnimateClass(AnimatExcuteType.Scale, duration, vecSizeDU, startTime, ease, null);
                tranScaleDU.transform.localScale = new Vector3(vecSizeDU.x, 0.1f, vecSizeDU.z);

                AddTweener(tranScaleDU, aniScaleDU, false);
                break;
            case HallAniType.Scale_LR:
            case HallAniType.Scale_RL:
                // A new TransformAnimate is added on every call here, without reusing one already
                // present.
                TransformAnimate tranScaleRL = thing.AddComponent<TransformAnimate>();
                Vector3 vecSizeRL = tranScaleRL.transform.localScale;
                AnimatSpace.AnimateClass aniScaleRLTmp = new AnimatSpace.AnimateClass(AnimatExcuteType.Scale, 0, new Vector3(0.01f, vecSizeRL.y, vecSizeRL.z), startTime, ease, null);
                // The object is scaled to zero until startTime. A zero-length step then sets X to
                // 0.01 with the other axes restored, and 0.01 s later the real tween widens X back
                // to the original scale. LR and RL are scheduled the same way.
                tranScaleRL.transform.localScale = new Vector3(0, 0, 0);
                AddTweener(tranScaleRL, aniScaleRLTmp, false);

                AnimatSpace.AnimateClass aniScaleRL = new AnimatSpace.AnimateClass(AnimatExcuteType.Scale, duration, vecSizeRL, startTime + 0.01f, ease, null);
                AddTweener(tranScaleRL, aniScaleRL, false);
                break;
            case HallAniType.None:
                if (aniThing.areaType != HallAreaType.Floor && aniThing.areaType != HallAreaType.SkyBoard)
                {
                    FadeHallThingAnimate fadeThing = thing.GetComponent<FadeHallThingAnimate>();
                    if (fadeThing == null)
                    {
                        fadeThing = thing.AddComponent<FadeHallThingAnimate>();
                    }
                    // The captured position is the move target. The object is pushed one forward
                    // vector away, made visible by a 0.01 s fade step, and slid back over
                    // duration.
                    Vector3 vec3 = fadeThing.transform.position;
                    AnimatSpace.AnimateClass animatThing = new AnimatSpace.AnimateClass(AnimatExcuteType.Fade, 0.01f, true, startTime, ease, null);
                    fadeThing.transform.position += fadeThing.transform.forward;
                    AddTweener(fadeThing, animatThing, false);
                    //同级不支持的物件
                    for (int i = 0; i < thing.transform.childCount; i++)
                    {
                        // The object's children stay hidden during this move.
                        thing.transform.GetChild(i).gameObject.SetActive(false);
                    }

                    TransformAnimate tran = thing.GetComponent<TransformAnimate>();
                    if (tran == null)
                    {
                        tran = thing.AddComponent<TransformAnimate>();
                    }
                    // On arrival the related object, if any, is hidden.
                    AnimatSpace.AnimateClass aniMove = new AnimatSpace.AnimateClass(AnimatExcuteType.Move, duration, vec3, startTime, ease, () =>
                    {
                        if (aniThing.relatObj)
                        {
                            aniThing.relatObj.SetActive(false);
                        }
                    });
                    AddTweener(tran, aniMove, false);

                }
                else if (aniThing.areaType == HallAreaType.SkyBoard)
                {
                    FadeHallThingAnimate fadeThing = thing.GetComponent<FadeHallThingAnimate>();
                    if (fadeThing == null)
                    {
                        fadeThing = thing.AddComponent<FadeHallThingAnimate>();
                    }
                    Vector3 vec3 = fadeThing.transform.position;
                    AnimatSpace.AnimateClass animatThing = new AnimatSpace.AnimateClass(AnimatExcuteType.Fade, 0.01f, true, startTime, ease, null);
                    // Sky boards are offset along their up vector instead, and their move has no
                    // completion callback.
                    fadeThing.transform.position += fadeThing.transform.up;
                    AddTweener(fadeThing, animatThing, false);
                    //同级物件
                    for (int i = 0; i < thing.transform.childCount; i++)
                    {
                        thing.transform.GetChild(i).gameObject.SetActive(false);
                    }

                    TransformAnimate tran = thing.GetComponent<TransformAnimate>();
                    if (tran == null)
                    {
                        tran = thing.AddComponent<TransformAnimate>();
                    }
                    AnimatSpace.AnimateClass aniMove = new AnimatSpace.AnimateClass(AnimatExcuteType.Move, duration, vec3, startTime, ease, null);
                    AddTweener(tran, aniMove, false);
                }
                else if (aniThing.areaType == HallAreaType.Floor)
                {
                    RenderAnimate fadeThing = thing.GetComponent<RenderAnimate>();
                    if (fadeThing == null)
                    {
                        fadeThing = thing.AddComponent<RenderAnimate>();
                    }
                    Vector3 vec3 = fadeThing.transform.position;
                    AnimatSpace.AnimateClass animatThing = new AnimatSpace.AnimateClass(AnimatExcuteType.Fade, duration, true, startTime, ease, null);
                    // The floor renderer is turned off now; the RenderAnimate step turns it back
                    // on when its timer of duration ends.
                    thing.GetComponent<MeshRenderer>().enabled = false;
                    AddTweener(fadeThing, animatThing, false);
                }
                break;

        }

    }

    private void AllThingHide()
    {
        GrowHallManager.Instance.OnHide();
    }
}
