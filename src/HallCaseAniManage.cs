/*
 * Runs the restore animation: the hall build-up first, with a camera move, then the case
 * animation, and reports the end through OnPlayEnd. PlayCaseHallAni stores the two animation
 * managers and calls LoadAnimate. LoadAnimate hides the area nodes that have no animation and
 * picks a path based on whether a grow hall and grow things exist. Completion callbacks hide the
 * platform, start the case animation and show the area nodes again.
 */
using UnityEngine;
using System;

public class HallCaseAniManage
{
    private static HallCaseAniManage m_Instance;
    CaseAniManageTime m_casedAniManage;
    HallAniManageTime m_hallAniManage;

    public static HallCaseAniManage Instance
    {
        get
        {
            // Created lazily under a double-checked lock on syncRoot, a UnityEngine.Object
            // instance used only as the lock target.
            if (m_Instance == null)
            {
                lock (syncRoot)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new HallCaseAniManage();
                    }
                }
            }
            return m_Instance;
        }
    }

    private static object syncRoot = new UnityEngine.Object();

    public event System.Action OnPlayEnd;

    /// <summary>
    /// 执行整个的复原动画
    /// </summary>
    public void PlayCaseHallAni(CaseAniManageTime caseAniManage = null, HallAniManageTime hallAniManage = null)
    {
        // Clears earlier subscribers, so handlers must be added after this call.
        OnPlayEnd = null;
        m_casedAniManage = caseAniManage;
        m_hallAniManage = hallAniManage;
        // When growing is disabled or no case manager is given, nothing plays and OnPlayEnd is never raised.
        if (GrowThingManager.Instance.EnableGrow && m_casedAniManage != null)
        {
            LoadAnimate();
        }
    }

    private void LoadAnimate()
    {
        HBLog.Info("== grow animate start");
        
        HideAreaNodeOfNoAni();

        CameraMoveAni.RemoveCameraAnim();
        // Removing first keeps repeated plays from subscribing the handler twice.
        m_casedAniManage.OnPlayEnd -= OnGrowAnimateEnd;
        m_casedAniManage.OnPlayEnd += OnGrowAnimateEnd;

        if (GrowHallManager.Instance.HasGrowHall)
        {
            if (GrowHallManager.Instance.GetList().Count > 0)
            {
                if (GrowThingManager.Instance.HasGrowThing)
                {
                    // Case times are set up before the hall starts, so StartCaseAni can play them
                    // when the camera finishes. m_hallAniManage must be non-null on this path.
                    m_casedAniManage.InitAnimatTime();
                }
                m_hallAniManage.InitAnimatTime();
                m_hallAniManage.OnComplate(HideAniPlatformNode, false);
                m_hallAniManage.OnAniPlay(false);
                // Camera move of 4.1 s. Its completion, not the hall tween's, starts the case
                // animation.
                CameraMoveAni.Init(4.1f);
                CameraMoveAni.OnComplete(StartCaseAni);
                CameraMoveAni.Play();
            }
            else if (GrowThingManager.Instance.HasGrowThing)
            {
                m_casedAniManage.InitAnimatTime();
                m_casedAniManage.OnComplate(ShowAreaNodeOfNoAni, false);
                m_casedAniManage.OnAniPlay(false);
            }
        }
        else
        {
            if (GrowThingManager.Instance.HasGrowThing)
            {
                m_casedAniManage.InitAnimatTime();
                m_casedAniManage.OnComplate(ShowAreaNodeOfNoAni, false);
                m_casedAniManage.OnAniPlay(false);
            }
        }
        
    }

    public void OnGrowAnimateEnd()
    {
        if(OnPlayEnd != null)
        {
            OnPlayEnd();
        }
    }

    void HideAniPlatformNode()
    {
        GrowHallManager.Instance.aniPlatform.SetActive(false);
    }

    void StartCaseAni()
    {
        // With no grow things the case animation never plays, so the end is raised here directly.
        if (GrowThingManager.Instance.HasGrowThing)
        {
            m_casedAniManage.OnComplate(ShowAreaNodeOfNoAni, false);
            m_casedAniManage.OnAniPlay(false);
        }
        else
        {
            OnGrowAnimateEnd();
        }
    }

    void ShowAreaNodeOfNoAni()
    {
        // Shown again only from the case animation's completion callback, pairing with the hide
        // done at the start of LoadAnimate.
        GrowThingManager.Instance.ShowAllArea(false, true);
    }

    public void HideAreaNodeOfNoAni()
    {
        GrowThingManager.Instance.HideAllArea(false, true);
    }
}
