/*
 * Manages a group of truss lights made of original light nodes registered through AddTrussLight
 * and clone areas created from anchor data by SetAreaAnchorFromPosition. Toggle fills each clone
 * area that is not marked HasEdited with a copy of the first original, rescaling beams and
 * particles to undo the area's anchor scale. On the anchored path it may also register clones, or
 * originals when there are none, with GrowThingManager. ClearThings either removes the clone areas
 * or only empties them so the next Toggle refills them. LoadTrussLightTimeline gives each original
 * a bound PlayableDirector, which PlayTrussLTimeline then restarts or pauses.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WeddingAreaTrussGroup : WeddingArea
{
    /// <summary>
    /// Original light nodes; element 0 is the template that Toggle copies into every clone area.
    /// </summary>
    public List<GameObject> m_TrussLights = new List<GameObject>();
    /// <summary>
    /// Clone areas, each parented under this area's gameOjbect and flagged HasEdited once Toggle
    /// has filled it.
    /// </summary>
    List<WeddingArea> m_CloneTrussLights = new List<WeddingArea>();

    /// <summary>
    /// With removeNode true the clone areas are removed and the originals hidden; with false the
    /// clone areas stay but lose their contents. Either way the originals list is emptied.
    /// </summary>
    public override void ClearThings(bool removeNode = true)
    {
        if (removeNode)
        {
            ClearCloneThings(true);
        }
        else
        {
            ClearCloneTables();
        }
        m_TrussLights.Clear();
    }

    /// <summary>
    /// bHallLayout true hides the originals and false shows them, since the clones that stood in
    /// for them are gone.
    /// </summary>
    public void ClearCloneThings(bool bHallLayout)
    {
        foreach (WeddingArea area in m_CloneTrussLights)
        {
            RemoveThing(area, true);
        }
        m_CloneTrussLights.Clear();
        // show current
        foreach (GameObject node in m_TrussLights)
        {
            node.SetActive(!bHallLayout);
        }
    }

    /// <summary>
    /// Children are gathered first because destroying them while looping over GetChild(i) would
    /// shift the indices and skip every other child.
    /// </summary>
    void ClearCloneTables()
    {
        foreach (WeddingArea area in m_CloneTrussLights)
        {
            ArrayList toDeleteList = new ArrayList();
            for (int i = 0; i < area.gameOjbect.transform.childCount; ++i)
            {
                toDeleteList.Add(area.gameOjbect.transform.GetChild(i).gameObject);
            }
            foreach (GameObject child in toDeleteList)
            {
                GameObject.DestroyImmediate(child);
            }

            // Resetting the flag lets the next Toggle instantiate a fresh copy into this area.
            area.HasEdited = false;
        }
    }

    public void AddTrussLight(GameObject trussLight)
    {
        m_TrussLights.Add(trussLight);
    }

    public override void Toggle(bool isOn, bool useAnchor = false)
    {
        // The group is shown only when switched on and the area exists; every later step needs
        // both.
        gameOjbect.SetActive(isOn && IsAreaExist);

        if (isOn && IsAreaExist)
        {
            if (m_TrussLights.Count > 0)
            {
                if (m_CloneTrussLights.Count > 0)
                {
                    GameObject node = m_TrussLights[0];
                    for (int i = 0; i < m_CloneTrussLights.Count; ++i)
                    {
                        WeddingArea area = m_CloneTrussLights[i];
                        // Already-filled areas are skipped, so repeated Toggle calls do not stack
                        // duplicate copies.
                        if (area.HasEdited)
                        {
                            continue;
                        }
                        GameObject container = area.gameOjbect;
                        GameObject clone = Instantiate(node);
                        clone.transform.parent = container.transform;
                        clone.transform.localPosition = Vector3.zero;
                        clone.transform.localRotation = Quaternion.identity;
                        clone.transform.localScale = Vector3.one;
                        
                        // compensate diff position scale
                        float scaleXFactor = area.areaAnchor.scale.x;
                        float scaleYFactor = area.areaAnchor.scale.y;
                        BeamLightManage[] beamLightmanages = clone.GetComponentsInChildren<BeamLightManage>(true);
                        foreach (BeamLightManage manage in beamLightmanages)
                        {
                            Vector3 beamSclae = manage.transform.localScale;
                            beamSclae.x = beamSclae.x / scaleXFactor;
                            beamSclae.y = beamSclae.y / scaleYFactor;
                            manage.transform.localScale = beamSclae;
                        }
                        // Particle start sizes are multiplied rather than divided, using 0.9 times
                        // the y scale. Example: y scale 2 and a start size of 1 to 3 give 1.8 to
                        // 5.4.
                        scaleYFactor *= 0.9f;
                        ParticleSystem[] particles = clone.GetComponentsInChildren<ParticleSystem>(true);
                        foreach (var p in particles)
                        {
                            var main = p.main;
                            main.startSize = new ParticleSystem.MinMaxCurve(main.startSize.constantMin*scaleYFactor, main.startSize.constantMax* scaleYFactor);
                        }
                        clone.SetActive(true);
                        m_CloneTrussLights[i].HasEdited = true;
                    }
                }
                // Grow registration runs only with useAnchor and only while the truss grow area
                // holds no grow things, so it happens once rather than on every Toggle.
                if (GrowThingManager.Instance.GetThingArea(WeddingAreaType.TrussLight).GetGrowThingCount()==0 && useAnchor && m_TrussLights.Count > 0)
                {
                    GrowThingManager.Instance.SetWeddingArea(WeddingAreaType.TrussLight, 0, gameObject);
                    if (GrowThingManager.Instance.HasGrowThing)
                    {
                        // Clone areas take priority; originals are registered only when no clones
                        // exist.
                        if (m_CloneTrussLights.Count > 0)
                        {
                            foreach(WeddingArea area in m_CloneTrussLights)
                            {
                                GrowThingManager.Instance.AddGrowThing(area.gameObject, GrowThingType.Truss, false, 1, GrowAniType.MoveUp,GrowAniType.MoveDown,false);
                            }
                        }
                        else
                        {
                            foreach (GameObject node in m_TrussLights)
                            {
                                GrowThingManager.Instance.AddGrowThing(node.gameObject, GrowThingType.Truss, false, 1, GrowAniType.MoveUp, GrowAniType.MoveDown,false);
                            }
                        }
                    }
                }
            }
        }
    }

    public override void ForceResetWithLight(bool forChilds = true)
    {
        // Only the contents of clone areas are reset here, and each ThingObject is called with
        // false.
        for (int i = 0; i < m_CloneTrussLights.Count; ++i)
        {
            {
                GameObject thing = m_CloneTrussLights[i].gameOjbect;

                ThingObject[] children = thing.GetComponentsInChildren<ThingObject>();
                foreach (ThingObject child in children)
                {
                    child.ForceResetWithLight(false);
                }
            }
        }
    }

    public void SetAreaAnchorFromNode(Transform anchor, bool isClone)
    {
    }

    /// <summary>
    /// Creates an empty clone area whose alias is AliasName plus its position in the list, for
    /// example "Truss3" when two clones already exist and AliasName is "Truss". ToObject applies
    /// the anchor to the new transform, and Toggle fills the area later.
    /// </summary>
    public void SetAreaAnchorFromPosition(Vector3 position, float rotateYAngle, Vector3 scale)
    {
        Vector3 rotation = new Vector3(0, rotateYAngle, 0);

        string cloneName = "CloneTruss";
        WeddingArea area = new GameObject(cloneName).AddComponent<WeddingArea>();
        area.InitArea(cloneName, AliasName + (m_CloneTrussLights.Count + 1), AreaType, CanPlaceThing);
        area.ParentThing = this;
        area.gameObject.transform.parent = gameOjbect.transform;
        area.areaAnchor.position = position;
        area.areaAnchor.rotation = rotation;
        area.areaAnchor.scale = scale;
        area.areaAnchor.ToObject(area.gameObject.transform);

        m_CloneTrussLights.Add(area);
    }

    public override XmlElement SaveToXml(XmlDocument xmlDoc, int idx = 0)
    {
        XmlElement thingElement = xmlDoc.CreateElement(Name);

        return thingElement;
    }

    public override XmlElement SaveAnchorToXml(XmlDocument xmlDoc)
    {
        XmlElement anchorElement = xmlDoc.CreateElement(Name);

        return anchorElement;
    }

    /// <summary>
    /// 隐藏/显示多个灯光
    /// </summary>
    /// <param name="isHide"></param>
    public void HideTrussLight(bool isHide)
    {
        // When clones exist they stand in for the originals, so only they are shown or hidden.
        if (m_CloneTrussLights.Count > 0)
        {
            foreach (WeddingArea trussNode in m_CloneTrussLights)
            {
                trussNode.gameObject.SetActive(!isHide);
            }
        }
        else
        {
            foreach (GameObject trussNode in m_TrussLights)
            {
                trussNode.SetActive(!isHide);
            }
        }
    }

    public void LoadTrussLightTimeline(string timelineName)
    {
        // Both lists are reused and cleared for each light, so bindings never mix between lights.
        List<GameObject> bingObjectList = new List<GameObject>();
        List<GameObject> lightObjectList = new List<GameObject>();
        for (int i=0;i<m_TrussLights.Count;++i)
        {
            bingObjectList.Clear();
            lightObjectList.Clear();
            foreach(var child in m_TrussLights[i].transform)
            {
                var trans = child as Transform;
                BeamLightManage bgm = trans.GetComponent<BeamLightManage>();
                if (bgm != null)
                {
                    GameObject bingObj = bgm.transform.Find("light-110-2_lod0/light-110-1_lod0").gameObject;
                    GameObject lightObj = bgm.transform.Find("light-110-2_lod0/light-110-1_lod0/light-112").gameObject;
                    bingObjectList.Add(bingObj);
                    // An Animation Track binding drives an Animator on its target, so one is added
                    // when missing; the activation target gets one too.
                    if (bingObj.GetComponent<Animator>()==null)
                    {
                        bingObj.AddComponent<Animator>();
                    }
                    lightObjectList.Add(lightObj);
                    if (lightObj.GetComponent<Animator>()==null)
                    {
                        lightObj.AddComponent<Animator>();
                    }
                }
            }

            UnityEngine.Playables.PlayableDirector timeLine = m_TrussLights[i].transform.GetComponent<UnityEngine.Playables.PlayableDirector>();
            if (timeLine==null)
            {
                timeLine = m_TrussLights[i].gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
            }
            // The asset is loaded from Resources under "Timelines/"; if none is found,
            // playableAsset is null and all binding is skipped.
            timeLine.playableAsset = Resources.Load<UnityEngine.Playables.PlayableAsset>("Timelines/"+timelineName);
            if (timeLine.playableAsset!=null)
            {
                var outputs = new List<UnityEngine.Playables.PlayableBinding>(timeLine.playableAsset.outputs);
                timeLine.time = 0;
                timeLine.initialTime = 0;
                timeLine.timeUpdateMode = UnityEngine.Playables.DirectorUpdateMode.GameTime;
                // Loop wrapping with playOnAwake off means nothing runs until PlayTrussLTimeline,
                // after which playback repeats.
                timeLine.extrapolationMode = UnityEngine.Playables.DirectorWrapMode.Loop;
                timeLine.playOnAwake = false;
                int bidx = 0;
                int lidx = 0;
                // Tracks bind in order: the n-th Animation Track binds to the n-th beam found
                // among the light's children, and the n-th Activation Track to the matching light
                // object.
                foreach (UnityEngine.Playables.PlayableBinding output in outputs)
                {
                    if (output.streamName.StartsWith("Animation Track")) {
                        timeLine.SetGenericBinding(output.sourceObject, bingObjectList[bidx]);
                        bidx++;
                    }
                    else if (output.streamName.StartsWith("Activation Track"))
                    {
                        timeLine.SetGenericBinding(output.sourceObject, lightObjectList[lidx]);
                        lidx++;
                    }
                }
            }
        }
    }

    public void PlayTrussLTimeline(bool isPlay=true)
    {
        foreach(var trussNode in m_TrussLights)
        {
            var timeLine = trussNode.GetComponent<UnityEngine.Playables.PlayableDirector>();
            // Lights without a director, because LoadTrussLightTimeline was never called, are
            // skipped.
            if (timeLine)
            {
                if (isPlay)
                {
                    timeLine.time = 0;
                    timeLine.Play();
                }
                else
                {
                    // Both branches rewind to time 0, so a later Play always starts from the
                    // beginning.
                    timeLine.time = 0;
                    timeLine.Pause();
                }
            }
        }
    }
}
