/*
 * Loads a hall scene from an asset bundle file into the running game additively, then configures
 * it from a second lightmap bundle, and lets callers switch its lights, animate a cookie light and
 * save or restore per-hall choices as XML. LoadFromFile drives the whole load as a coroutine: it
 * unloads the previous hall through UnloadScene, loads the first scene in the bundle, and collects
 * tagged objects and lights in InitData. It then reads move paths, timelines, skybox and a
 * variants settings file into shared state before the lightmap bundle is freed. load_step and the
 * two pending operations feed LoadProgresss while IsLoadDone is false, and a second load is
 * refused until it turns true. The config filled during loading is read later by SwitchLightOff
 * for ambient colours and by CookieLightUpdate for the colour cycle, and LoadFromXml acts on the
 * lights that the last load found.
 */
using Wed3D;
using System;
using System.IO;
using System.Xml;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;
using System.Collections.Generic;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class SceneObject : MonoBehaviour
{
    /// <summary>
    /// Lightmaps present before the first hall load. LoadFromFile captures them once and
    /// UnloadScene puts them back, so a removed hall leaves none of its baked lighting behind.
    /// </summary>
    private LightmapData[] InitialLightmap = null;
    /// <summary>
    /// Light probes captured alongside InitialLightmap and restored by UnloadScene in the same way.
    /// </summary>
    private LightProbes InitialLightProbes = null;
	/// <summary>
	/// Holds the current hall's lightmap data. SwapLightmap switches it by the light-off flag. Its
	/// bundle is read during loading and released at the end of LoadFromFile.
	/// </summary>
	private LightmapSet m_LightmapSet = new LightmapSet();
	/// <summary>
	/// Name taken from the first scene path in the bundle and emptied by UnloadScene. Together with
	/// m_FilePath and m_Scene, it decides whether a non-forced load can be skipped.
	/// </summary>
	private string m_SceneName;
	private string m_FilePath;
	/// <summary>
	/// Handle found by name in InitData. UnloadScene uses it to unload exactly this scene.
	/// </summary>
	private Scene m_Scene;
    private DiyHotelInfo m_DiyHotelInfo;
    /// <summary>
    /// Objects tagged lighton and lightoff. SwitchLightOff shows one group and hides the other.
    /// </summary>
    private GameObject[] lightonObjs;
	private GameObject[] lightoffObjs;
    /// <summary>
    /// Objects tagged hallroof, shown or hidden together by ShowHallRoof.
    /// </summary>
    private GameObject[] hallroofObjs;
    /// <summary>
    /// Lights named hall_light and corrider_light under the object named lighton or lightoff, found
    /// by InitData. SetLightColor and GetLightColor choose among these four.
    /// </summary>
    private Light m_LightOnInhall;
    private Light m_LightOnOuthall;
    private Light m_LightOffInhall;
    private Light m_LightOffOuthall;
    private Light m_LightOnPreviewHall;
    private Light m_LightOffPreviewHall;
    /// <summary>
    /// Light tagged cooklight. CookieLightUpdate animates it and SwitchCookieLight toggles it.
    /// </summary>
    private GameObject cookieLight;
    /// <summary>
    /// Light tagged cooklightdark, or the disabled clone of cookieLight that InitData makes when no
    /// object has that tag.
    /// </summary>
    private GameObject lightDark;
    /// <summary>
    /// Empty until a load reads the music settings or LoadFromXml reads a music element.
    /// </summary>
    private string m_LightOffMusicName = string.Empty;
    /// <summary>
    /// Timelines keyed by generated names such as 动画01. LoadTimelineAsset rebuilds them on every
    /// load that has a lightmap file.
    /// </summary>
    private Dictionary<string, PlayableAsset> m_Timelines = new Dictionary<string, PlayableAsset>();
    private string m_TimelineName = string.Empty;
    /// <summary>
    /// Move path XML text assets, keyed by the part of the asset path between the movepath folder
    /// and .xml.
    /// </summary>
    private Dictionary<string, TextAsset> m_MovePaths = new Dictionary<string, TextAsset>();
    private string m_MovePathName = string.Empty;

    /// <summary>
    /// Settings read from the variants file, plus the cookie light colours. Clear empties it on
    /// unload and when reading the settings fails. isInit gates the use of ambient and fog values.
    /// </summary>
    private WedConfig theConfig = new WedConfig();

    /// <summary>
    /// False until CookieLightUpdate has derived the cl_ fields from the current start and end
    /// colours. The colour setters reset it so the next update recomputes them.
    /// </summary>
    private bool cl_init;
	/// <summary>
	/// One flag per channel. It is true when the end colour is at or above the start colour, so the
	/// cycle adds to the base instead of subtracting from it.
	/// </summary>
	private bool cl_r_positive;
	private bool cl_g_positive;
	private bool cl_b_positive;
	/// <summary>
	/// The base is the start colour's channel value. The range is the absolute distance to the end
	/// colour's channel value.
	/// </summary>
	private float cl_r_base;
	private float cl_r_range;
	private float cl_g_base;
	private float cl_g_range;
	private float cl_b_base;
	private float cl_b_range;
    /// <summary>
    /// True when green's upper bound is at least red's and blue's. Otherwise, green is held down to
    /// the brighter of red and blue on each frame.
    /// </summary>
    private bool cl_is_green;

	public string SceneName
    {
        get { return m_SceneName; }
    }

    public string lightOffMusicName
    {
        get { return m_LightOffMusicName; }
    }

    /// <summary>
    /// Chosen by callers from GetTimelineNames. GetTimeline looks it up, and SaveToXml and
    /// LoadFromXml store and restore it.
    /// </summary>
    public string timelineName
    {
        get { return m_TimelineName; }
        set { m_TimelineName = value; }
    }

    /// <summary>
    /// Chosen by callers from GetMovePathNames. GetMovePath looks it up, and SaveToXml and
    /// LoadFromXml store and restore it.
    /// </summary>
    public string movePathName
    {
        get { return m_MovePathName; }
        set { m_MovePathName = value; }
    }

    /// <summary>
    /// Stage of the running load, read only by LoadProgresss: 0 while unloading, 1 when the file
    /// exists, 2 while the bundle loads, 3 while the scene loads, 4 during set-up, 5 while
    /// lightmaps are applied, 7 while finishing.
    /// </summary>
    private int load_step = 0;
    /// <summary>
    /// These operations are non-null only during a load. LoadProgresss reads their progress values.
    /// </summary>
    private AssetBundleCreateRequest load_abRequest = null;
    private AsyncOperation load_operation = null;
    /// <summary>
    /// True whenever no load is running, including before the first one. LoadFromFile sets it false
    /// at the start and back to true at the end.
    /// </summary>
    private bool m_IsLoadDone = true;
	public bool IsLoadDone { get { return m_IsLoadDone; } }

    /// <summary>
    /// Filled by InitData from an object named printbox. The position is local to its parent and is
    /// zero when the object is absent.
    /// </summary>
    private bool m_HasPrintbox = false;
    private Vector3 m_PrintboxPosition = Vector3.zero;
    public bool hasPrintbox { get { return m_HasPrintbox; } }
    public Vector3 printboxPosition { get { return m_PrintboxPosition; } }
    
    /// <summary>
    /// Coroutine that replaces the current hall with the scene in the bundle at filePath, then
    /// applies the lightmap bundle at lmd_filePath when one is given. It must be started with
    /// StartCoroutine or yielded from another coroutine. With bForceLoad false, a load of the file
    /// that is already loaded is skipped. bLayoutHall is passed on to InitData.
    /// </summary>
    public IEnumerator LoadFromFile(string filePath, string lmd_filePath, bool bForceLoad = true, bool bLayoutHall = false)
    {
        // These are captured only on the first call, before any hall's lightmaps are applied, so
        // later unloads restore the starting state rather than a previous hall's.
        if (InitialLightmap == null)
		{
            InitialLightmap = LightmapSettings.lightmaps;
		}
        if (InitialLightProbes == null)
		{
			InitialLightProbes = LightmapSettings.lightProbes;
		}
        // A load already in progress wins, and the new request ends at once without changing
        // anything.
        if (!IsLoadDone)
        {
            HBLog.Warning("! Hall scene is loading, can't reload.");
            yield break;
        }
		// Reloading is skipped only when the call is not forced, the path matches, and the scene
		// from that path is still valid. Example: two calls with the same path and bForceLoad
		// false load it once.
		if (!bForceLoad && string.Equals(filePath, m_FilePath) && !string.IsNullOrEmpty(m_SceneName) && m_Scene.IsValid())
		{
			yield break;
		}
        HBProfileManager.Instance.BeginSample("SceneObject::LoadFromFile");
        load_step = 0;
        // m_IsLoadDone is set to false before the previous hall is unloaded, so a second call
        // made during the unload is refused.
        m_IsLoadDone = false;
        // The old hall is unloaded before the new one loads. The tag and name searches in InitData
        // cover every loaded scene, and would otherwise also find the old hall's objects.
        yield return UnloadScene();
        load_step = 1;
        if (File.Exists(filePath))
        {
            HBProfileManager.Instance.BeginSample("SceneObject::LoadFromFile - load file");
            // The bundle loads asynchronously. While load_step is 2, LoadProgresss maps its
            // progress into the band from 0.1 to 0.6.
            load_abRequest = AssetBundle.LoadFromFileAsync(filePath);
            load_step = 2;
            yield return load_abRequest;
            AssetBundle assetBundle = load_abRequest.assetBundle;
            HBProfileManager.Instance.EndSample();
            HBProfileManager.Instance.BeginSample("SceneObject::LoadFromFile - load scene");
            if (assetBundle != null)
            {
                // Only the first scene path is loaded, and any further scenes in the bundle are
                // ignored. The name from ThingDownload.GetResourceName is stored, passed to
                // LoadSceneAsync, and later matched against loaded scenes by InitData.
                var assetNames = assetBundle.GetAllScenePaths();
                for (int i = 0; i < assetNames.Length; i++)
                {
                    string name = assetNames[i];
                    if (i == 0)
                    {
                        m_SceneName = ThingDownload.GetResourceName(name);
						m_FilePath = filePath;
						HBLog.Debug(">> load scene: " + m_SceneName);
                        // Additive mode keeps the scenes already loaded, so the hall is added next
                        // to them.
                        load_operation = SceneManager.LoadSceneAsync(m_SceneName, LoadSceneMode.Additive);//asynchronize
                        load_step = 3;
                        yield return load_operation;
                    }
                }
            }
            else
            {
				// The method still goes on into InitData and the lightmap steps after a failed
				// bundle load.
				HBLog.Warning("load scene failed: " + filePath);
            }
            // Waits one frame after the scene load before searching for the scene's objects.
            yield return null;

            HBProfileManager.Instance.EndSample();
            HBProfileManager.Instance.BeginSample("SceneObject::LoadFromFile - set");
            load_step = 4;
            // InitData must run after the scene is loaded, because it finds the scene handle,
            // lights and printbox by searching the loaded objects.
            InitData(bLayoutHall);
            if (assetBundle)
            {
                // Unload(false) frees the bundle itself but keeps the loaded scene's assets in
                // use.
                assetBundle.Unload(false);
            }
            yield return null;

            // Without a lightmap file, none of the steps below runs. Move paths and settings stay
            // as UnloadScene cleared them, while timelines and fog keep their earlier values.
            if (!string.IsNullOrEmpty(lmd_filePath))
            {
                load_step = 5;
                // The readers below take their bundle from m_LightmapSet.lmdAssetBundle after this
                // call.
                m_LightmapSet.SetLightmap(lmd_filePath);
                yield return null;

                // These readers need the bundle to stay loaded until UnloadAssetBundle runs at
                // step 7.
                LoadMovePathFromAssetBundle(m_LightmapSet.lmdAssetBundle);
                LoadTimelineAsset();
                LoadSkyboxFromAssetBundle(m_LightmapSet.lmdAssetBundle);
                // Any exception while reading the settings discards all of them. SwitchLightOff
                // and the fog block below then take their unconfigured paths.
                try
                {
                    LoadSettingsFromAssetBundle(m_LightmapSet.lmdAssetBundle);
                }
                catch (Exception ex)
                {
                    theConfig.Clear();
                    HBLog.Warning("load settings failed: " + ex.Message);
                }
                // The player's light-off music, unless the variants settings disable it.
                m_LightOffMusicName = theConfig.musicLightoff.disable ? string.Empty : theConfig.musicLightoff.name;

                // Fog is applied only from a settings file that was read successfully and has fog
                // enabled. Otherwise it is switched off, so a previous hall's fog does not carry
                // over in this branch.
                if (theConfig.isInit && theConfig.fogProperty.enable)
                {
                    FogProperty fogProperty = theConfig.fogProperty;
                    RenderSettings.fog = true;
                    RenderSettings.fogColor = fogProperty.fogColor;
                    // Mode names are matched exactly. Any other text, including an empty mode,
                    // selects Exponential.
                    if (fogProperty.fogMode == "Linear")
                    {
                        RenderSettings.fogMode = FogMode.Linear;
                    }
                    else if (fogProperty.fogMode == "ExponentialSquared")
                    {
                        RenderSettings.fogMode = FogMode.ExponentialSquared;
                    }
                    else
                    {
                        RenderSettings.fogMode = FogMode.Exponential;
                    }
                    RenderSettings.fogDensity = fogProperty.fogDensity;
                    RenderSettings.fogStartDistance = fogProperty.fogStart;
                    RenderSettings.fogEndDistance = fogProperty.fogEnd;
                }
                else
                {
                    RenderSettings.fog = false;
                }
            }
            // The lightmap bundle is released here whether or not lmd_filePath was given.
            load_step = 7;
            m_LightmapSet.UnloadAssetBundle();

            HBProfileManager.Instance.EndSample();
        }
        else
        {
			HBLog.Warning("-- can't find scene file: " + filePath);
        }
        // From here on, LoadProgresss reports 1 and a new load may start.
        load_operation = null;
        load_abRequest = null;
        m_IsLoadDone = true;
        yield return null;

        HBProfileManager.Instance.EndSample();
    }

	/// <summary>
	/// Finds the new hall's scene handle, tagged object groups, lights, printbox position and
	/// cookie lights by searching all loaded objects. Matching objects in other loaded scenes are
	/// picked up as well. When several objects match the same name, the last one found wins.
	/// </summary>
	private void InitData(bool bLayoutHall)
	{
		// Scenes are matched by name. If several loaded scenes share the name, the last one in
		// SceneManager order is kept.
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			if (scene.name == this.m_SceneName)
			{
                m_Scene = scene;
            }
        }
		lightonObjs = GameObject.FindGameObjectsWithTag("lighton");
		lightoffObjs = GameObject.FindGameObjectsWithTag("lightoff");
        if (lightonObjs != null)
        {
			// The two child lights are looked for only under lighton-tagged objects whose own name
			// is also lighton. Transform.Find with a plain name looks only at direct children.
			for (int i = 0; i < lightonObjs.Length; i++)
			{
				GameObject go = lightonObjs[i];
				if (go.name == "lighton")
				{
					Transform trans = go.transform.Find("hall_light");
					if (trans)
                    {
						m_LightOnInhall = trans.GetComponent<Light>();
                    }
                    trans = go.transform.Find("corrider_light");
                    if (trans)
                    {
						m_LightOnOuthall = trans.GetComponent<Light>();
                    }
				}
			}
		}
		if (lightoffObjs != null)
        {
			for (int i = 0; i < lightoffObjs.Length; i++)
			{
				GameObject go = lightoffObjs[i];
				if (go.name == "lightoff")
				{
					Transform trans = go.transform.Find("hall_light");
					if (trans)
					{
						m_LightOffInhall = trans.GetComponent<Light>();
					}
					trans = go.transform.Find("corrider_light");
					if (trans)
					{
						m_LightOffOuthall = trans.GetComponent<Light>();
					}
				}
			}
		}
        // Finding the cookie light sets its cycle colours to a fixed start colour and a black end.
        // CookieLightUpdate derives its cycle from these unless they are replaced later.
        cookieLight = GameObject.FindGameObjectWithTag("cooklight");
        if (cookieLight == null)
        {
            HBLog.Warning("Warnning -- cookieLight can't find");
        }
        else
        {
			theConfig.lightProperty.color_start = new Color(1, 0.5f, 1);
            theConfig.lightProperty.color_end = Color.black;
        }
        // When no object is tagged cooklightdark, a copy of the cookie light is made under the
        // same parent. The copy is tagged so later searches find it, and it is moved to a local z
        // of 18.
        lightDark = GameObject.FindGameObjectWithTag("cooklightdark");
        if (lightDark == null)
        {
            if (cookieLight != null)
            {
                lightDark = GameObject.Instantiate(cookieLight, cookieLight.transform.parent);
                lightDark.tag = "cooklightdark";
                Vector3 localPos = lightDark.transform.localPosition;
                localPos.z = 18;
                lightDark.transform.localPosition = localPos;
            }
            // This set-up runs only for a clone; a dark light found by its tag keeps its own
            // settings. The clone starts disabled, with a cookie size of 30, a gray colour and,
            // when the resource exists, the CookieLDark/Cookie texture.
            if (lightDark)
            {
                Light light = lightDark.GetComponent<Light>();
                light.enabled = false;
                light.cookieSize = 30;
                Texture2D cookie = Resources.Load<Texture2D>("CookieLDark/" + "Cookie");
                if (cookie)
                {
                    light.cookie = cookie;
                }
                light.color = Color.gray;
            }
        }
        hallroofObjs = GameObject.FindGameObjectsWithTag("hallroof");
        // GameObject.Find returns only active objects, so an inactive printbox counts as absent.
        GameObject printboxObj = GameObject.Find("printbox");
        if (printboxObj != null)
        {
            m_HasPrintbox = true;
            m_PrintboxPosition = printboxObj.transform.localPosition;
        }
        else
        {
            m_HasPrintbox = false;
            m_PrintboxPosition = Vector3.zero;
        }
        // In layout mode, the zj hall hides two fixed objects found by their hierarchy paths. Any
        // of them that are missing are skipped.
        if (bLayoutHall && m_SceneName == "zj")
        {
            GameObject forceObj = GameObject.Find("zj/zj07");
            if (forceObj != null)
            {
                forceObj.SetActive(false);
            }
            forceObj = GameObject.Find("zj/col/Cube (3)");
            if (forceObj != null)
            {
                forceObj.SetActive(false);
            }
        }
        HBLog.Info("-- printbox: " + m_PrintboxPosition);
	}

    /// <summary>
    /// Rebuilds m_MovePaths from every .xml asset under a movepath folder in the given bundle,
    /// keyed by the file name without folder or extension. A null bundle leaves the map empty. It
    /// returns true in every case.
    /// </summary>
    private bool LoadMovePathFromAssetBundle(AssetBundle assetBundle)
    {
        m_MovePaths.Clear();
        if (assetBundle != null)
        {
            string[] allAssetNames = assetBundle.GetAllAssetNames();
            for (int i = 0; i < allAssetNames.Length; i++)
            {
                string name = allAssetNames[i];
                // The key starts 10 characters after the match, which skips /movepath and the
                // character after it. Example: in assets/lmd/movepath/route1.xml, leftIndex is 10
                // and rightIndex is 26, giving Substring(20, 6), which is route1.
                int leftIndex = name.IndexOf("/movepath");
                // leftIndex > 0 also rejects a name that begins with /movepath.
                if (leftIndex > 0)
                {
                    int rightIndex = name.IndexOf(".xml");
                    if (rightIndex > leftIndex)
                    {
                        string path = name.Substring(leftIndex + 10, rightIndex - leftIndex - 10);
                        TextAsset textAsset = assetBundle.LoadAsset(name) as TextAsset;
                        // Dictionary.Add throws when two assets yield the same key.
                        m_MovePaths.Add(path, textAsset);
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds m_Timelines from every TimelineAsset in the Timelines resources folder, naming each
    /// one 动画 plus a counter padded to two digits, in load order. Other PlayableAsset types are
    /// skipped and do not use up a number. Example: for A (a timeline), B (another playable) and C
    /// (a timeline), A becomes 动画01 and C becomes 动画02. The tenth timeline is 动画10.
    /// </summary>
    private void LoadTimelineAsset()
    {
        m_Timelines.Clear();
        PlayableAsset[] timelineAssets = Resources.LoadAll<PlayableAsset>("Timelines");
        int index = 1;
        for (int i = 0; i < timelineAssets.Length; i ++)
        {
            if (timelineAssets[i] is TimelineAsset)
            {
                string timelineName = "动画" + ((index < 10) ? ("0" + index.ToString()) : index.ToString());
                m_Timelines.Add(timelineName, timelineAssets[i]);
                index++;
            }
        }
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the map. The names come in the
    /// dictionary's own enumeration order.
    /// </summary>
    public List<string> GetTimelineNames()
    {
        List<string> timelineAssetNames = new List<string>();
        foreach (string timelineName in m_Timelines.Keys)
        {
            timelineAssetNames.Add(timelineName);
        }
        return timelineAssetNames;
    }

    /// <summary>
    /// Looks up the timeline chosen through timelineName, and returns null when that name is empty
    /// or unknown.
    /// </summary>
    public PlayableAsset GetTimeline()
    {
        return GetCurrTimeline(m_TimelineName);
    }

    private PlayableAsset GetCurrTimeline(string timelineName)
    {
        PlayableAsset currTimeline = null;
        if (!string.IsNullOrEmpty(timelineName) && (m_Timelines.Count > 0))
        {
            if (m_Timelines.ContainsKey(timelineName))
            {
                m_Timelines.TryGetValue(timelineName, out currTimeline);
            }
        }
        return currTimeline;
    }

    public List<string> GetMovePathNames()
    {
        List<string> movePathNames = new List<string>();
        foreach (string pathName in m_MovePaths.Keys)
        {
            movePathNames.Add(pathName);
        }
        return movePathNames;
    }

    /// <summary>
    /// Returns the move path chosen through movePathName, or null when the name is empty or was not
    /// in the last lightmap bundle.
    /// </summary>
    public TextAsset GetMovePath()
    {
        return GetOneMovePath(m_MovePathName);
    }

    private TextAsset GetOneMovePath(string pathName)
    {
        TextAsset onePath = null;
        if (!string.IsNullOrEmpty(pathName) && (m_MovePaths.Count > 0))
        {
            if (m_MovePaths.ContainsKey(pathName))
            {
                m_MovePaths.TryGetValue(pathName, out onePath);
            }
        }
        return onePath;
    }

    /// <summary>
    /// Reflects the hall element of the variants settings file read during the last load.
    /// </summary>
    public bool IsOutdoorHall()
    {
		return theConfig.outdoorHall;
    }

    /// <summary>
    /// Sets the render skybox to the first .mat asset under a skybox folder in the bundle and
    /// returns true. When the bundle is null or has no such asset, it returns false and leaves the
    /// current skybox in place.
    /// </summary>
    public bool LoadSkyboxFromAssetBundle(AssetBundle assetBundle)
    {
        bool ret = false;
        if (assetBundle != null)
        {
            string[] allAssetNames = assetBundle.GetAllAssetNames();
            for (int i = 0; i < allAssetNames.Length; i++)
            {
                string name = allAssetNames[i];
                int leftIndex = name.IndexOf("/skybox");
                if (leftIndex > 0)
                {
                    // As in the move path search, the extension must appear after the folder
                    // match, and the search stops at the first hit.
                    int rightIndex = name.IndexOf(".mat");
                    if (rightIndex > leftIndex)
                    {
                        Material material = assetBundle.LoadAsset(name) as Material;
                        RenderSettings.skybox = material;
                        ret = true;
                        break;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Clears the config, then fills it from the first .txt asset under a variants folder in the
    /// bundle, read as XML with a wed3d root. Render and fog colour numbers run from 0 to 255 and
    /// are divided by 255, so r_on="255" gives 1 and "51" gives 0.2. It returns true on every path
    /// that does not throw, and with no such asset the config stays as Clear left it.
    /// </summary>
    private bool LoadSettingsFromAssetBundle(AssetBundle assetBundle)
    {
        theConfig.Clear();
        TextAsset textAsset = null;
        if (assetBundle != null)
        {
            string[] allAssetNames = assetBundle.GetAllAssetNames();
            for (int i = 0; i < allAssetNames.Length; i++)
            {
                string name = allAssetNames[i];
                int leftIndex = name.IndexOf("/variants");
                if (leftIndex > 0)
                {
                    int rightIndex = name.IndexOf(".txt");
                    if (rightIndex > leftIndex)
                    {
                        textAsset = assetBundle.LoadAsset(name) as TextAsset;
                        break;
                    }
                }
            }
        }
        if (textAsset != null)
        {
			Debug.Log("-- to load settings file");
            // isInit is set before parsing. If parsing throws, LoadFromFile clears the config
            // again.
            theConfig.isInit = true;
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external references in the XML are not fetched.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(textAsset.text);
            // SelectSingleNode returns null when there is no wed3d root, and calling SelectNodes
            // on that null then throws. The caller's catch handles the exception.
            XmlNodeList xmlNodes = xmldoc.SelectSingleNode("wed3d").SelectNodes("*");
            foreach (XmlElement xEl in xmlNodes)
            {
                if (xEl.Name == "render")
                {
                    // Ambient colours have no try/catch. A missing or malformed attribute throws
                    // out of this method, and the caller then discards the whole settings file.
                    foreach (XmlElement childEl in xEl.SelectNodes("*"))
                    {
                        if (childEl.Name == "AmbientSkyColor")
                        {
                            theConfig.renderProperty.ambientSkyColor.color_on.r = float.Parse(childEl.GetAttribute("r_on")) / 255.0f;
                            theConfig.renderProperty.ambientSkyColor.color_on.g = float.Parse(childEl.GetAttribute("g_on")) / 255.0f;
                            theConfig.renderProperty.ambientSkyColor.color_on.b = float.Parse(childEl.GetAttribute("b_on")) / 255.0f;
                            theConfig.renderProperty.ambientSkyColor.color_on.a = 1;
                            theConfig.renderProperty.ambientSkyColor.color_off.r = float.Parse(childEl.GetAttribute("r_off")) / 255.0f;
                            theConfig.renderProperty.ambientSkyColor.color_off.g = float.Parse(childEl.GetAttribute("g_off")) / 255.0f;
                            theConfig.renderProperty.ambientSkyColor.color_off.b = float.Parse(childEl.GetAttribute("b_off")) / 255.0f;
                            theConfig.renderProperty.ambientSkyColor.color_off.a = 1;
                        }
                        else if (childEl.Name == "AmbientEquatorColor")
                        {
                            theConfig.renderProperty.ambientEquatorColor.color_on.r = float.Parse(childEl.GetAttribute("r_on")) / 255.0f;
                            theConfig.renderProperty.ambientEquatorColor.color_on.g = float.Parse(childEl.GetAttribute("g_on")) / 255.0f;
                            theConfig.renderProperty.ambientEquatorColor.color_on.b = float.Parse(childEl.GetAttribute("b_on")) / 255.0f;
                            theConfig.renderProperty.ambientEquatorColor.color_on.a = 1;
                            theConfig.renderProperty.ambientEquatorColor.color_off.r = float.Parse(childEl.GetAttribute("r_off")) / 255.0f;
                            theConfig.renderProperty.ambientEquatorColor.color_off.g = float.Parse(childEl.GetAttribute("g_off")) / 255.0f;
                            theConfig.renderProperty.ambientEquatorColor.color_off.b = float.Parse(childEl.GetAttribute("b_off")) / 255.0f;
                            theConfig.renderProperty.ambientEquatorColor.color_off.a = 1;
                        }
                        else if (childEl.Name == "AmbientGroundColor")
                        {
                            theConfig.renderProperty.ambientGroundColor.color_on.r = float.Parse(childEl.GetAttribute("r_on")) / 255.0f;
                            theConfig.renderProperty.ambientGroundColor.color_on.g = float.Parse(childEl.GetAttribute("g_on")) / 255.0f;
                            theConfig.renderProperty.ambientGroundColor.color_on.b = float.Parse(childEl.GetAttribute("b_on")) / 255.0f;
                            theConfig.renderProperty.ambientGroundColor.color_on.a = 1;
                            theConfig.renderProperty.ambientGroundColor.color_off.r = float.Parse(childEl.GetAttribute("r_off")) / 255.0f;
                            theConfig.renderProperty.ambientGroundColor.color_off.g = float.Parse(childEl.GetAttribute("g_off")) / 255.0f;
                            theConfig.renderProperty.ambientGroundColor.color_off.b = float.Parse(childEl.GetAttribute("b_off")) / 255.0f;
                            theConfig.renderProperty.ambientGroundColor.color_off.a = 1;
                        }
                        else if (childEl.Name == "fog")
                        {
                            try
                            {
                                // Each group has its own try/catch, so a bad fog, hall, light or
                                // music element is only logged. Fields assigned before the failing
                                // attribute keep their new values. Example: enable="true" with a
                                // non-numeric c_r leaves fog enabled with the earlier colour.
                                theConfig.fogProperty.enable = bool.Parse(childEl.GetAttribute("enable"));
                                theConfig.fogProperty.fogColor.r = float.Parse(childEl.GetAttribute("c_r")) / 255.0f;
                                theConfig.fogProperty.fogColor.g = float.Parse(childEl.GetAttribute("c_g")) / 255.0f;
                                theConfig.fogProperty.fogColor.b = float.Parse(childEl.GetAttribute("c_b")) / 255.0f;
                                theConfig.fogProperty.fogColor.a = 1;
                                theConfig.fogProperty.fogMode = childEl.GetAttribute("mode");
                                theConfig.fogProperty.fogDensity = float.Parse(childEl.GetAttribute("density"));
                                // GetAttribute returns an empty string for a missing attribute,
                                // and both empty text and a value like 10.5 make int.Parse throw.
                                // That ends the fog read before end is set.
                                theConfig.fogProperty.fogStart = int.Parse(childEl.GetAttribute("start"));
                                theConfig.fogProperty.fogEnd = int.Parse(childEl.GetAttribute("end"));
                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex.Message);
                            }
                        }
                    }
                }
                else if (xEl.Name == "hall")
                {
                    foreach (XmlElement childEl in xEl.SelectNodes("*"))
                    {
                        if (childEl.Name == "hall")
                        {
                            try
                            {
                                // Only a hall child inside the hall group sets the outdoor flag.
                                // bool.Parse accepts true or false in any letter case.
                                theConfig.outdoorHall = bool.Parse(childEl.GetAttribute("outdoor"));
                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex.Message);
                            }
                        }
                    }
                }
                else if (xEl.Name == "light")
                {
                    foreach (XmlElement childEl in xEl.SelectNodes("*"))
                    {
                        if (childEl.Name == "rotate")
                        {
                            try
                            {
                                // The rotate values, including the colour, are stored as given,
                                // without division by 255.
                                theConfig.lightProperty.rotateIntensityMin = float.Parse(childEl.GetAttribute("int_min"));
                                theConfig.lightProperty.rotateIntensityMax = float.Parse(childEl.GetAttribute("int_max"));
                                theConfig.lightProperty.rotateSpeed = float.Parse(childEl.GetAttribute("speed"));
								theConfig.lightProperty.color_max.r = float.Parse(childEl.GetAttribute("r_max"));
								theConfig.lightProperty.color_max.g = float.Parse(childEl.GetAttribute("g_max"));
								theConfig.lightProperty.color_max.b = float.Parse(childEl.GetAttribute("b_max"));
								theConfig.lightProperty.color_max.a = 1;
                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex.Message);
                            }
                        }
                    }
                }
                else if (xEl.Name == "music")
                {
                    foreach (XmlElement childEl in xEl.SelectNodes("*"))
                    {
                        if (childEl.Name == "lighton")
                        {
                            try
                            {
                                // A missing disable attribute makes bool.Parse throw after the
                                // name has already been stored.
                                theConfig.musicLighton.name = childEl.GetAttribute("name");
                                theConfig.musicLighton.disable = bool.Parse(childEl.GetAttribute("disable"));
                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex.Message);
                            }
                        }
                        else if (childEl.Name == "lightoff")
                        {
                            try
                            {
                                theConfig.musicLightoff.name = childEl.GetAttribute("name");
                                theConfig.musicLightoff.disable = bool.Parse(childEl.GetAttribute("disable"));
                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex.Message);
                            }
                        }
                    }
                }
            }
        }
        return true;
    }
    
	/// <summary>
	/// Maps load_step and the pending operations into a value from 0 to 1 for a progress display.
	/// It returns 1 whenever no load is running. Example: at step 2 with the bundle request at 0.5,
	/// the result is 0.1 + 0.5 × 0.5 = 0.35. At step 3 with the scene operation at 0.9, it is 0.6 +
	/// 0.3 × 0.9 = 0.87.
	/// </summary>
	public float LoadProgresss()
    {
        float progress = 1.0f;
        if (!IsLoadDone)
        {
            progress = 0;
            if (load_step == 1)
            {
                progress = 0.1f;
            }
            else if (load_step == 2)
            {
                progress = (0.1f + 0.5f * ((load_abRequest != null) ? load_abRequest.progress : 0));
            }
            else if (load_step == 3)
            {
                progress = (0.6f + 0.3f * ((load_operation != null) ? load_operation.progress : 0));
            }
            else if (load_step == 4)
            {
                progress = 0.9f;
            }
            else if (load_step == 5)
            {
                progress = 0.92f;
            }
            else if (load_step == 6)
            {
                progress = 0.95f;
            }
            else if (load_step == 7)
            {
                progress = 0.98f;
            }
        }
        return progress;
    }

    /// <summary>
    /// Coroutine that drops every reference to the current hall, unloads its scene when one is
    /// valid, and restores the lightmaps and probes that LoadFromFile captured. The timeline map
    /// and the chosen move path and timeline names are not cleared here.
    /// </summary>
    public IEnumerator UnloadScene()
    {
        lightonObjs = null;
        lightoffObjs = null;
        hallroofObjs = null;
        m_LightOnInhall = null;
        m_LightOnOuthall = null;
        m_LightOffInhall = null;
        m_LightOffOuthall = null;
        m_LightOnPreviewHall = null;
        m_LightOffPreviewHall = null;
        cookieLight = null;
        lightDark = null;
        m_LightmapSet.Clear();
        m_MovePaths.Clear();
        theConfig.Clear();
        // m_SceneName is emptied before the wait, so a non-forced LoadFromFile check made
        // meanwhile sees no loaded hall.
        if (!string.IsNullOrEmpty(m_SceneName) && m_Scene.IsValid())
        {
            AsyncOperation operation = SceneManager.UnloadSceneAsync(m_Scene);
            m_SceneName = string.Empty;
            yield return operation;
        }
        m_FilePath = string.Empty;
        // Restoring after the unload means the next hall starts from the lighting that existed
        // before any hall was loaded.
        LightmapSettings.lightmaps = InitialLightmap;
        LightmapSettings.lightProbes = InitialLightProbes;
        yield return null;
    }
    
    /// <summary>
    /// Switches the hall between its lit and dark states. It swaps the lightmap set, records the
    /// state in HBLightSwitchItem.g_isLightOn, shows the lightoff group and hides the lighton group
    /// (or the reverse), and enables the main camera's post-processing only in the dark state. A
    /// camera tagged MainCamera must exist, because Camera.main is used without a null check.
    /// </summary>
    public void SwitchLightOff(bool bLightOff, bool bPreviewMode = false)
    {
        m_LightmapSet.SwapLightmap(bLightOff);
        HBLightSwitchItem.g_isLightOn = !bLightOff;
        if (lightoffObjs != null)
        {
            for (int i = 0; i < lightoffObjs.Length; i++)
            {
                lightoffObjs[i].gameObject.SetActive(bLightOff);
            }
        }
        if (lightonObjs != null)
        {
            for (int i = 0; i < lightonObjs.Length; i++)
            {
                lightonObjs[i].gameObject.SetActive(!bLightOff);
            }
        }
        if (bLightOff)
        {
            PostProcessingBehaviour ppBehaviour = Camera.main.GetComponent<PostProcessingBehaviour>();
            if (ppBehaviour != null)
            {
                ppBehaviour.enabled = true;
            }
        }
        else
        {
            PostProcessingBehaviour ppBehaviour = Camera.main.GetComponent<PostProcessingBehaviour>();
            if (ppBehaviour != null)
            {
                ppBehaviour.enabled = false;
            }
        }
        // Ambient colours change only when a settings file was read. Otherwise, the current
        // ambient colours stay.
        if (theConfig.isInit)
        {
            if (bLightOff)
            {
                RenderSettings.ambientSkyColor = theConfig.renderProperty.ambientSkyColor.color_off;
                RenderSettings.ambientEquatorColor = theConfig.renderProperty.ambientEquatorColor.color_off;
                RenderSettings.ambientGroundColor = theConfig.renderProperty.ambientGroundColor.color_off;
            }
            else
            {
                RenderSettings.ambientSkyColor = theConfig.renderProperty.ambientSkyColor.color_on;
                RenderSettings.ambientEquatorColor = theConfig.renderProperty.ambientEquatorColor.color_on;
                RenderSettings.ambientGroundColor = theConfig.renderProperty.ambientGroundColor.color_on;
            }
        }
    }

    /// <summary>
    /// The cookie light and the in-hall light-off light are kept opposite: turning the cookie light
    /// on turns that light off, and the reverse.
    /// </summary>
    public void SwitchCookieLight(bool bCookieLight)
    {
        if (cookieLight != null)
        {
            cookieLight.GetComponent<Light>().enabled = bCookieLight;
        }
        if (m_LightOffInhall != null)
        {
            m_LightOffInhall.enabled = !bCookieLight;
        }
    }

	/// <summary>
	/// Per-frame animation for the cookie light, meant to be called from an update loop. Intensity
	/// and each colour channel ping-pong over game time while the light slowly turns. The channel
	/// spans come from the start and end colours and are recomputed only while cl_init is false.
	/// </summary>
	public void CookieLightUpdate()
    {
        // Example with start (1, 0.5, 1) and a black end: all three differences are negative, so
        // the bases are 1, 0.5 and 1, the ranges are 1, 0.5 and 1, and every channel moves down
        // from its base.
        if (!cl_init)
        {
			Color col1 = theConfig.lightProperty.color_start;
			Color col2 = theConfig.lightProperty.color_end;
			cl_r_positive = true;
			cl_r_base = col1.r;
			cl_r_range = col2.r - col1.r;
			if (cl_r_range < 0)
			{
				cl_r_positive = false;
				cl_r_range = -cl_r_range;
			}
			cl_g_positive = true;
			cl_g_base = col1.g;
			cl_g_range = col2.g - col1.g;
			if (cl_g_range < 0)
			{
				cl_g_positive = false;
				cl_g_range = -cl_g_range;
			}
			cl_b_positive = true;
			cl_b_base = col1.b;
			cl_b_range = col2.b - col1.b;
			if (cl_b_range < 0)
			{
				cl_b_positive = false;
				cl_b_range = -cl_b_range;
			}
			// These are the upper ends of the red, green and blue spans. In the example they are
			// 1, 0.5 and 1, so cl_is_green is false.
			float col_max = cl_r_positive ? col2.r : col1.r;
			float col_mid = cl_g_positive ? col2.g : col1.g;
			float col_min = cl_b_positive ? col2.b : col1.b;
			cl_is_green = (col_mid >= col_max && col_mid >= col_min);

            cl_init = true;
        }

        if (cookieLight != null)
        {
            float deltaTime = Time.deltaTime;
            Transform trans = cookieLight.transform;
            // PingPong keeps the intensity between 0.4 and about 1.2, rising and falling in turn.
            trans.GetComponent<Light>().intensity = Mathf.PingPong(Time.time, 0.8000001f) + 0.4f;
            float rCol = cl_r_base;
            // A channel whose span is 0.01 or less stays at its base. Red, green and blue move at
            // 0.15, 0.2 and 0.25 times game time, so they drift out of step. Example: red with
            // base 1 and span 1 at Time.time 2 gives PingPong(0.3, 1) = 0.3, so red is 0.7.
            if (cl_r_range > 0.01f)
            {
                rCol = Mathf.PingPong(Time.time * 0.15f, cl_r_range);
                rCol = cl_r_positive ? (cl_r_base + rCol) : (cl_r_base - rCol);
            }
            float gCol = cl_g_base;
            if (cl_g_range > 0.01f)
            {
                gCol = Mathf.PingPong(Time.time * 0.20f, cl_g_range);
                gCol = cl_g_positive ? (cl_g_base + gCol) : (cl_g_base - gCol);
            }
            float bCol = cl_b_base;
            if (cl_b_range > 0.01f)
            {
                bCol = Mathf.PingPong(Time.time * 0.25f, cl_b_range);
                bCol = cl_b_positive ? (cl_b_base + bCol) : (cl_b_base - bCol);
            }
            // When green is not the strongest channel, it is capped at the larger of red and blue.
            // Example: red 0.7, blue 0.4 and green 0.9 makes green 0.7.
            if (!cl_is_green)
            {
                float rbMax = Mathf.Max(rCol, bCol);
                gCol = (gCol > rbMax) ? rbMax : gCol;
            }
			trans.GetComponent<Light>().color = new Color(rCol, gCol, bCol);

            // Transform.Rotate uses the light's own axes by default, so all three turns are local:
            // 2 degrees per second about up, and 8 each about right and forward.
            trans.Rotate(Vector3.up * 2 * deltaTime);
            trans.Rotate(Vector3.right * 2 * 4f * deltaTime, Space.Self);
            trans.Rotate(Vector3.forward * 2 * 4f * deltaTime, Space.Self);
        }
    }

    /// <summary>
    /// Shows or hides every hallroof object found by the last load. It does nothing after an
    /// unload, because the array is then null.
    /// </summary>
    public void ShowHallRoof(bool bShow)
    {
        if (hallroofObjs != null)
        {
            for (int i = 0; i < hallroofObjs.Length; i++)
            {
                hallroofObjs[i].gameObject.SetActive(bShow);
            }
        }
    }

    /// <summary>
    /// Recolours the light for the given state: the in-hall light, or the corridor light when
    /// bInhall is false and one exists. With no corridor light, the in-hall light of that state is
    /// recoloured instead. Example: bLightOn false, bInhall false and no corridor light recolours
    /// m_LightOffInhall. Nothing happens when the chosen light is null.
    /// </summary>
    public void SetLightColor(Color color, bool bLightOn, bool bInhall)
    {
        Light light = bLightOn ? m_LightOnInhall : m_LightOffInhall;
		if (!bInhall)
		{
			if (bLightOn && m_LightOnOuthall != null)
			{
				light = m_LightOnOuthall;
			}
			if (!bLightOn && m_LightOffOuthall != null)
			{
				light = m_LightOffOuthall;
			}
		}
        if (light != null)
        {
            light.color = color;
        }
    }

	/// <summary>
	/// Makes the same choice as SetLightColor and returns white when no light was found, so
	/// SaveToXml writes white for a missing light.
	/// </summary>
	public Color GetLightColor(bool bLightOn, bool bInhall)
    {
        Light light = bLightOn ? m_LightOnInhall : m_LightOffInhall;
		if (!bInhall)
		{
			if (bLightOn && m_LightOnOuthall != null)
			{
				light = m_LightOnOuthall;
			}
			if (!bLightOn && m_LightOffOuthall != null)
			{
				light = m_LightOffOuthall;
			}
		}
        if (light != null)
        {
            return light.color;
        }
        else
        {
            return Color.white;
        }
    }

    /// <summary>
    /// Setting either colour resets cl_init, so the next CookieLightUpdate rebuilds the channel
    /// spans.
    /// </summary>
    public void SetCookieLightColor(Color colorStart, Color colorEnd)
    {
		theConfig.lightProperty.color_start = colorStart;
		theConfig.lightProperty.color_end = colorEnd;
		cl_init = false;
    }

    public void SetCookieLightColor(Color color, bool bStart)
    {
        if (bStart)
        {
            theConfig.lightProperty.color_start = color;
        }
        else
        {
            theConfig.lightProperty.color_end = color;
        }
        cl_init = false;
    }

    public Color GetCookieLightColor(bool bStart)
    {
        return bStart ? theConfig.lightProperty.color_start : theConfig.lightProperty.color_end;
    }

    /// <summary>
    /// Builds a Scene element holding the four light colours, the chosen move path and timeline,
    /// the camera's colour grading and both cookie lights, in the form LoadFromXml reads back.
    /// Colours and positions are stored with Unity's ToString formats, RGBA(r, g, b, a) and (x, y,
    /// z), which LoadFromXml strips by fixed offsets. The caller must append the returned element
    /// to xmlDoc.
    /// </summary>
    public XmlElement SaveToXml(XmlDocument xmlDoc)
    {
        XmlElement nodeEle = xmlDoc.CreateElement("Scene");
        //感应亮时本体灯光颜色
        XmlElement nodeDLOnIn = xmlDoc.CreateElement("DLOnIn");
        nodeDLOnIn.SetAttribute("color", GetLightColor(true, true).ToString());
        nodeEle.AppendChild(nodeDLOnIn);
        //感应亮时进厅灯光颜色
        XmlElement nodeDLOnOut = xmlDoc.CreateElement("DLOnOut");
        nodeDLOnOut.SetAttribute("color", GetLightColor(true, false).ToString());
        nodeEle.AppendChild(nodeDLOnOut);
        //感应灭时本体灯光颜色
        XmlElement nodeDLOffIn = xmlDoc.CreateElement("DLOffIn");
        nodeDLOffIn.SetAttribute("color", GetLightColor(false, true).ToString());
        nodeEle.AppendChild(nodeDLOffIn);
        //感应灭时进厅灯光颜色
        XmlElement nodeDLOffOut = xmlDoc.CreateElement("DLOffOut");
        nodeDLOffOut.SetAttribute("color", GetLightColor(false, false).ToString());
        nodeEle.AppendChild(nodeDLOffOut);

        //设置对应的运行路径
        XmlElement nodeMovePath = xmlDoc.CreateElement("MovePath");
        nodeMovePath.SetAttribute("name", m_MovePathName);
        nodeEle.AppendChild(nodeMovePath);

        //设置对应的动画路径
        XmlElement nodeTimelineName = xmlDoc.CreateElement("Timeline");
        nodeTimelineName.SetAttribute("name", m_TimelineName);
        nodeEle.AppendChild(nodeTimelineName);

        //相机效果
        PostProcessingBehaviour postBehaviour = Camera.main.GetComponent<PostProcessingBehaviour>();
        // Camera settings are written only when the main camera has a PostProcessingBehaviour, and
        // that behaviour's profile is read directly.
        if (postBehaviour != null)
        {
            XmlElement nodeCamerPost = xmlDoc.CreateElement("CamerPost");
            nodeCamerPost.SetAttribute("enableColor", postBehaviour.profile.colorGrading.enabled ? "1" : "0");
            nodeCamerPost.SetAttribute("exposure", postBehaviour.profile.colorGrading.settings.basic.postExposure.ToString());
            nodeCamerPost.SetAttribute("staturation", postBehaviour.profile.colorGrading.settings.basic.saturation.ToString());
            nodeCamerPost.SetAttribute("contrat", postBehaviour.profile.colorGrading.settings.basic.contrast.ToString());
            nodeCamerPost.SetAttribute("slopeColor", postBehaviour.profile.colorGrading.settings.colorWheels.log.slope.ToString());
            nodeEle.AppendChild(nodeCamerPost);
        }

        //电脑桌的灯
        if (cookieLight != null)
        {
            Texture texture = cookieLight.GetComponent<Light>().cookie;
            // CL is written only when the cookie light has a cookie texture. The texture's name is
            // saved, and LoadFromXml looks it up under CookieTex.
            if (texture)
            {
                XmlElement nodeRightL = xmlDoc.CreateElement("CL");
                nodeRightL.SetAttribute("name", texture.name);
                nodeRightL.SetAttribute("color1", GetCookieLightColor(true).ToString());
                nodeRightL.SetAttribute("color2", GetCookieLightColor(false).ToString());
                nodeEle.AppendChild(nodeRightL);
            }
        }

        //电脑左侧的暗灯
        if (lightDark != null)
        {
            Light lightInfo = lightDark.GetComponent<Light>();
            if (lightInfo)
            {
                XmlElement nodeRightDark = xmlDoc.CreateElement("CLD");
                nodeRightDark.SetAttribute("enable", lightInfo.enabled ? "1" : "0");
                // A dark light without a cookie is saved without a name attribute, and loading
                // such a save keeps the current cookie.
                if (lightInfo.cookie)
                {
                    nodeRightDark.SetAttribute("name", lightInfo.cookie.name);
                }
                nodeRightDark.SetAttribute("color", lightInfo.color.ToString());
                nodeRightDark.SetAttribute("position", lightDark.transform.localPosition.ToString());
                nodeEle.AppendChild(nodeRightDark);
            }
        }
        return nodeEle;
    }

    /// <summary>
    /// Disables post-processing and returns bloom and colour grading to neutral before LoadFromXml
    /// applies saved values, so settings missing from a save do not carry over from an earlier one.
    /// The neutral values are saturation and contrast of 1, exposure of 0 and no tonemapper.
    /// </summary>
    private void InitCameraPost()
    {
        PostProcessingBehaviour post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
        if (post != null)
        {
            post.enabled = false;
            if (post.profile == null)
            {
                return;
            }
            //装饰品反光
            post.profile.bloom.enabled = false;
            //环境
            post.profile.colorGrading.enabled = false;
            post.profile.colorGrading.Reset();
            // The settings are a struct, so they are copied, changed and assigned back. The edits
            // in LoadFromXml follow the same pattern.
            ColorGradingModel.Settings settings = post.profile.colorGrading.settings;
            settings.basic.saturation = 1.0f;
            settings.basic.contrast = 1.0f;
            settings.basic.postExposure = 0.0f;
            settings.tonemapping.tonemapper = ColorGradingModel.Tonemapper.None;
            post.profile.colorGrading.settings = settings;
        }
    }
    /// <summary>
    /// Applies a Scene element written by SaveToXml to the hall currently loaded, recolouring the
    /// lights that the last load found. Unknown elements and attributes are ignored. Every child
    /// node must be an element, because the loop casts each child to XmlElement. The move path and
    /// timeline names are reset first, so a save without them leaves neither chosen.
    /// </summary>
    public void LoadFromXml(XmlElement nodeList)
    {
        InitCameraPost();

        char[] separators = new char[] { ',' };
		m_MovePathName = string.Empty;
        m_TimelineName = string.Empty;
        foreach (XmlElement nodeEle in nodeList)
        {
            if (nodeEle.Name == "DLOnIn" || nodeEle.Name == "DLOnOut"
                || nodeEle.Name == "DLOffIn" || nodeEle.Name == "DLOffOut")
            {
                foreach (XmlAttribute attri in nodeEle.Attributes)
                {
                    if (attri.Name == "color")
                    {
                        // Strips the five characters RGBA( and the closing bracket. Example:
                        // RGBA(1.000, 0.500, 0.250, 1.000) becomes four comma-separated parts, and
                        // float.Parse accepts their leading spaces. A value shorter than six
                        // characters makes Substring throw, and a part count other than four is
                        // ignored.
                        string colorStr = attri.Value.Substring(5, attri.Value.Length - 6);
                        string[] subStrArr = colorStr.Split(separators);
                        if(subStrArr.Length == 4)
                        {
                            Color col = new Color(float.Parse(subStrArr[0]), float.Parse(subStrArr[1]), float.Parse(subStrArr[2]), float.Parse(subStrArr[3]));
                            if (nodeEle.Name == "DLOnIn")
                            {
                                SetLightColor(col, true, true);
                            }
                            else if (nodeEle.Name == "DLOnOut")
                            {
                                SetLightColor(col, true, false);
                            }
                            else if (nodeEle.Name == "DLOffIn")
                            {
                                SetLightColor(col, false, true);
                            }
                            else if (nodeEle.Name == "DLOffOut")
                            {
                                SetLightColor(col, false, false);
                            }
                        }
                    }
                }
            }
            else if (nodeEle.Name == "CamerPost")
            {
                foreach (XmlAttribute attri in nodeEle.Attributes)
                {
                    if (attri.Name == "slopeColor")
                    {
                        // Only slopeColor is parsed as a colour. The other camera attributes are
                        // plain numbers, or 0 and 1.
                        string colorStr = attri.Value.Substring(5, attri.Value.Length - 6);
                        string[] subStrArr = colorStr.Split(separators);
                        if (subStrArr.Length == 4)
                        {
                            Color col = new Color(float.Parse(subStrArr[0]), float.Parse(subStrArr[1]), float.Parse(subStrArr[2]), float.Parse(subStrArr[3]));
                            if (attri.Name == "slopeColor")
                            {
                                PostProcessingBehaviour post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
                                if (post != null)
                                {
                                    ColorGradingModel.Settings settings = post.profile.colorGrading.settings;
                                    settings.colorWheels.log.slope = col;
                                    post.profile.colorGrading.settings = settings;
                                }
                            }
                        }
                    }
                    else if (attri.Name == "enableColor")
                    {
                        PostProcessingBehaviour post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
                        if (post != null)
                        {
                            // An enableColor of 1 turns colour grading on, and any other integer
                            // turns it off. The behaviour itself stays disabled, from
                            // InitCameraPost onward, until SwitchLightOff enables it.
                            post.profile.colorGrading.enabled = int.Parse(attri.Value) == 1 ? true : false;
                        }
                    }
                    else if (attri.Name == "staturation")
                    {
                        PostProcessingBehaviour post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
                        if (post != null)
                        {
                            ColorGradingModel.Settings settings = post.profile.colorGrading.settings;
                            settings.basic.saturation = float.Parse(attri.Value);
                            post.profile.colorGrading.settings = settings;
                        }
                    }
                    else if (attri.Name == "contrat")
                    {
                        PostProcessingBehaviour post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
                        if (post != null)
                        {
                            ColorGradingModel.Settings settings = post.profile.colorGrading.settings;
                            settings.basic.contrast = float.Parse(attri.Value);
                            post.profile.colorGrading.settings = settings;
                        }
                    }
                    else if (attri.Name == "exposure")
                    {
                        PostProcessingBehaviour post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
                        if (post != null)
                        {
                            ColorGradingModel.Settings settings = post.profile.colorGrading.settings;
                            settings.basic.postExposure = float.Parse(attri.Value);
                            post.profile.colorGrading.settings = settings;
                        }
                    }
                }
            }
            else if (nodeEle.Name == "CL")
            {
                foreach (XmlAttribute attri in nodeEle.Attributes)
                {
                    if (attri.Name == "name")
                    {
                        // Cookie textures are loaded by name from the CookieTex resources. An
                        // unknown name or a missing cookie light leaves the current cookie in
                        // place.
                        Texture2D texture = Resources.Load<Texture2D>("CookieTex/" + attri.Value);
                        if (texture && cookieLight)
                        {
                            cookieLight.GetComponent<Light>().cookie = texture;
							HBLog.Info("-- CookieTex: " + attri.Value);
                        }
                    }
                    else if (attri.Name == "color1" || attri.Name == "color2")
                    {
                        string colorStr = attri.Value.Substring(5, attri.Value.Length - 6);
                        string[] subStrArr = colorStr.Split(separators);
                        if (subStrArr.Length == 4)
                        {
                            Color col = new Color(float.Parse(subStrArr[0]), float.Parse(subStrArr[1]), float.Parse(subStrArr[2]), float.Parse(subStrArr[3]));
                            if (attri.Name == "color1")
                            {
                                // Goes through SetCookieLightColor, so the next CookieLightUpdate
                                // uses the loaded colours.
                                SetCookieLightColor(col, true);
                            }
                            else
                            {
                                SetCookieLightColor(col, false);
                            }
                        }
                    }
                }
            }
            else if (nodeEle.Name == "CLD")
            {
                // This is null when there is no dark light, and each attribute below then does
                // nothing.
                Light lightInfo = lightDark ? lightDark.GetComponent<Light>() : null;
                foreach (XmlAttribute attri in nodeEle.Attributes)
                {
                    if (attri.Name == "name")
                    {
                        Texture2D texture = Resources.Load<Texture2D>("CookieLDark/" + attri.Value);
                        if (lightInfo && texture)
                        {
                            lightInfo.cookie = texture;
                            HBLog.Info("-- CookieDark: " + attri.Value);
                        }
                    }
                    else if (attri.Name == "position")
                    {
                        // Vector3 text has the form (x, y, z), so one character is stripped from
                        // each end. Example: (0.0, 1.5, 18.0) splits into three parts.
                        string colorStr = attri.Value.Substring(1, attri.Value.Length - 2);
                        string[] subStrArr = colorStr.Split(separators);
                        if (lightDark && (subStrArr.Length == 3))
                        {
                            lightDark.transform.localPosition = new Vector3(float.Parse(subStrArr[0]), float.Parse(subStrArr[1]), float.Parse(subStrArr[2]));
                        }
                    }
                    else if (attri.Name == "color")
                    {
                        string colorStr = attri.Value.Substring(5, attri.Value.Length - 6);
                        string[] subStrArr = colorStr.Split(separators);
                        if (lightInfo && (subStrArr.Length == 4))
                        {
                            Color col = new Color(float.Parse(subStrArr[0]), float.Parse(subStrArr[1]), float.Parse(subStrArr[2]), float.Parse(subStrArr[3]));
                            lightInfo.color = col;
                        }
                    }
                    else if (attri.Name == "enable")
                    {
                        if (lightInfo)
                        {
                            lightInfo.enabled = int.Parse(attri.Value) == 1 ? true : false;
                        }
                    }
                }
            }
            else if (nodeEle.Name == "music")
            {
                foreach (XmlAttribute attri in nodeEle.Attributes)
                {
                    // Replaces the light-off music name taken from the settings file during the
                    // load.
                    if (attri.Name == "lightoff")
                    {
                        m_LightOffMusicName = attri.Value;
                    }
                }
            }
            else if (nodeEle.Name == "MovePath")
            {
                foreach (XmlAttribute attri in nodeEle.Attributes)
                {
                    if (attri.Name == "name")
                    {
                        m_MovePathName = attri.Value;
                    }
                }
            }
            else if (nodeEle.Name == "Timeline")
            {
                foreach (XmlAttribute attri in nodeEle.Attributes)
                {
                    if (attri.Name == "name")
                    {
                        m_TimelineName = attri.Value;
                    }
                }
            }
        }
    }
}
