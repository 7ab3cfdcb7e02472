/*
 * Starts a DIY wedding-scene viewer. Start reads launch settings from PlayerPrefs, creates the
 * hall scene, case area and 3D hall objects, then runs LoadScene. LoadScene fetches shared data,
 * downloads the case, loads the hall and the case's decorations, and hands control to the diyScene
 * component and the first-person player. One flag, isLoadFailed, gates each later step; once it is
 * set, the chain jumps to the error notices sent through SDK.ActivateButton0. After the first
 * load, StartSwitchCase swaps only the case's decorations inside the hall already loaded, and
 * GotoSwitch turns pipe-separated param=value strings into setting changes or such a switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;
using System.IO;
using FenvoVan;
using System;
using System.Collections.Generic;
using System.Xml;

public class LoadDiyScene : MonoBehaviour {

	/// <summary>
	/// Case id used when PlayerPrefs holds no "diycaseid"; StartSwitchCase overwrites it.
	/// </summary>
	public string caseId = "22";
	/// <summary>
	/// Static so it can be set before this scene starts. When true, Start reads the loading-UI and
	/// house-info prefs, and ExceptHandler posts error logs.
	/// </summary>
	public static bool IsLoadFromApp = false;
	public static int SelectVR = 0;
	public bool showLoadingUI = true;
	/// <summary>
	/// Second way into hall match mode, used only when no house id was stored.
	/// </summary>
	public static bool ForceHallMatchMode = false;
	public int houseId = 0;        
	/// <summary>
	/// Requested table count. SetAreaAnchorFromHall2D clamps it to the tables the hall layout can
	/// match and writes the clamped value back.
	/// </summary>
	public int tableNum = 0;
	public bool enableCaseGrow = false;
	public bool enableHallGrow = false;
	public Transform virtualCamera = null;
	
	public GameObject loader;
	public GameObject gameplay;
	private Transform playerController;
	public GameObject loadingGroup;
	public Text loadingTitle;
	public Text loadingText;
	public Text errorText;
	public Slider loadingProgress;
	public GameObject alertDialog;
	private bool isLoadFailed = false;
	
	/// <summary>
	/// Cumulative percent reached at the last SetLoadingStageValue call. With curLoadingValue, the
	/// width of that stage, it turns the 0–1 stage fraction into an overall percent for host
	/// reports.
	/// </summary>
	private float totalLoadingValue = 0;
	private float curLoadingValue = 0;
	/// <summary>
	/// While set, Update moves the slider toward progressTargetValue at progressStepSpeed per
	/// second instead of jumping. SetUpdateProgress sets it only for step speeds above 0.1.
	/// </summary>
	private bool isProgressStep = false;
	private float progressTargetValue = 0;
	private float progressStepSpeed = 1;
	
	/// <summary>
	/// Time of the last host progress report; SetUpdateProgress sends at most one report per two
	/// seconds.
	/// </summary>
	private DateTime lastSendLoadingTime = DateTime.Now;

	//==============
	private bool m_IsLoadingCase = false;
	/// <summary>
	/// Created once in Start. A case switch reuses the loaded hall and only replaces the case
	/// things in m_CaseArea.
	/// </summary>
	private SceneObject m_HallScene = null;
	private WeddingAreaCase m_CaseArea = null;
	private RDCaseItem m_EditCaseItem = null;
	private Hall3D m_Hall3D = null;
	/// <summary>
	/// Set only by LoadHall for layout halls and kept across case switches, because a switch
	/// reloads no hall. It picks the anchor source in UpdateHallScene and lets a "tables" message
	/// re-anchor without a reload.
	/// </summary>
	private bool m_IsHallLayoutMode = false;
	private bool m_IsHallMatchMode = false;
	private diyScene m_diyScene = null;
	
	/// <summary>
	/// Read in Awake only, so changing it later has no effect on the subscription.
	/// </summary>
	public bool IsExceptHandler = true;
	public bool IsQuitWhenException = false;

	/// <summary>
	/// The log handler is registered first so errors in the rest of startup are caught. Walking and
	/// camera look stay disabled during loading until InitGameplay turns them back on.
	/// </summary>
	void Awake()
	{
		RegisteredExcept();
				
		MyGlobal.gameMode = MyGlobal.GameMode.Game;
		ShaderPropertyTable.InitShaderProperty();
		
		loader.SetActive(true);
		
		// init camera
		Transform ptr = gameplay.transform.Find("Player");
		if(ptr != null) {
			playerController = ptr.Find("FPSController");
		}
		
		if (playerController)
		{
			playerController.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().enabled = false;
			camerarotate cra = playerController.GetComponent<camerarotate>();
			if (cra)
			{
				cra.enabled = false;
			}
		}

	}
	private IEnumerator InitFPSController()
	{
		yield return null;
	}
	
	IEnumerator Start()
	{
		
		
		string case_id = PlayerPrefs.GetString("diycaseid",string.Empty);
		string house_id = PlayerPrefs.GetString("diyhouseid", string.Empty);
		if(case_id.Length>0){
			caseId = case_id;
		}
		// A stored house id turns on hall match mode even if it fails to parse; houseId is then 0.
		if(house_id.Length>0){
			int.TryParse(house_id, out houseId);
			m_IsHallMatchMode = true;
		}else{
        if(ForceHallMatchMode)
            m_IsHallMatchMode = true;
		}
        
        if(gameplay)
        {
        	m_diyScene = gameplay.GetComponent<diyScene>();
            // Gets the raw pref, which is empty when no id was stored, not the default caseId.
            m_diyScene.diyCaseId = case_id;
            m_diyScene.isHallMatchMode = m_IsHallMatchMode;
        }
		
		int.TryParse(PlayerPrefs.GetString("diytables","0"), out tableNum);
		
		int nGrow = 0;
		// TryParse yields 0 on unparsable text, so only a positive integer turns growth on: "1" or
		// "3" enables it, "yes" disables it.
		int.TryParse(PlayerPrefs.GetString("diyCaseGrow","0"), out nGrow);
		enableCaseGrow = (nGrow > 0);
		GrowThingManager.Instance.EnableGrow = enableCaseGrow;
		
		nGrow = 0;
		int.TryParse(PlayerPrefs.GetString("diyHallGrow","0"), out nGrow);
		enableHallGrow = (nGrow > 0);
		GrowHallManager.Instance.EnableGrow = enableHallGrow;
		
		if (IsLoadFromApp) {
		
			int nFlag = 1;
			int.TryParse(PlayerPrefs.GetString("diyShowLoading", "1"), out nFlag);
			showLoadingUI = (nFlag > 0);
			
			// InitGameplay keeps this house name when launched from the app and it is non-empty;
			// otherwise the hall's own name replaces it.
			m_diyScene.houseInfoName = PlayerPrefs.GetString("houseName", string.Empty);
			m_diyScene.houseInfoArea = PlayerPrefs.GetString("houseArea", string.Empty);
			m_diyScene.houseInfoHeight = PlayerPrefs.GetString("houseHeight", string.Empty);
			m_diyScene.houseInfoTables = PlayerPrefs.GetString("houseTables", string.Empty);
			m_diyScene.houseInfoPillars = PlayerPrefs.GetString("housePillars", string.Empty);
			
			if (loadingGroup && !showLoadingUI) {
				loadingGroup.SetActive (false);
			}
		}
		
		// These must exist before LoadScene runs, because LoadHall, LoadCaseThings and Update all
		// use them.
		m_HallScene = new GameObject("WsHall").AddComponent<SceneObject>();
		m_CaseArea = new GameObject("WaCase").AddComponent<WeddingAreaCase>();
        m_CaseArea.InitCase("WaCase", "方案", m_IsHallMatchMode);
		
		m_Hall3D = new GameObject("WsHall3D").AddComponent<Hall3D>();
		
		// The virtual camera and the three animation managers are set up only when case or hall
		// growth is enabled.
		if(enableCaseGrow || enableHallGrow)
		{
			if(virtualCamera != null)
			{
				virtualCamera.gameObject.SetActive(true);
			}
			
			GameObject animateRoot = new GameObject("GrowAnimate");
			animateRoot.AddComponent<CaseAniManageTime>();
			animateRoot.AddComponent<HallAniManageTime>();
			animateRoot.AddComponent<CameraMoveAni>();
		}		
		
		
		yield return InitFPSController();
		yield return LoadScene();
	}
	void Update()
	{
		// Steps the slider toward its target each frame and clamps on arrival, so the bar never
		// overshoots the target.
		if(isProgressStep){
			float progressValue = loadingProgress.value;
			progressValue += Time.deltaTime * progressStepSpeed;
			if(progressValue>=progressTargetValue){
				progressValue = progressTargetValue;
				isProgressStep = false;
			}
			SetProgressValue(progressValue);
		}
		
		// While LoadCase or SwitchLoadCase runs, the bar follows the hall's load progress until
		// the hall is done, then the case area's progress. Both are fractions within the current
		// stage.
		if(m_EditCaseItem!=null && m_IsLoadingCase){
			if(!m_HallScene.IsLoadDone){
				SetUpdateProgress(m_HallScene.LoadProgresss(), 0);
			}else if(!m_CaseArea.IsLoadDone)
			{
				SetUpdateProgress(m_CaseArea.LoadedProgress(), 0);
			}
		}
		
		if(Input.GetKeyDown(KeyCode.I))
		{
			playerController.transform.localRotation = Quaternion.identity;
			
			playerController.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().enabled = false;
            UnityEngine.Camera camera2 = playerController.transform.Find("FirstPersonCharacter/Main Camera").GetComponent<UnityEngine.Camera>();
            camera2.orthographic = true;
            camera2.transform.localEulerAngles = new Vector3(90, 0, 0);
            camera2.orthographicSize = 15;
		}
	}

	void OnGUI()
	{
	}

	void OnDestroy()
	{
		// Frees textures, bundles and downloads held by static managers. Unsubscribing from the
		// static log event stops it from calling into this destroyed component.
		TextureManager.UnloadTextures();
		ThingManager.UnloadAssetBundles();
		ThingManager.UnloadCommonAssetBundles();
		ThingDownload.CancelAllDownload();
		Application.logMessageReceived -= ExceptHandler; 
	}
	
	/// <summary>
	/// Seeds the DLC pak folder with bundles shipped under StreamingAssets for the current
	/// platform. Files are copied one at a time, and only when the destination is missing, so an
	/// existing copy is never refreshed.
	/// </summary>
	public static IEnumerator CopyStreamingAssets()
	{
		string dstPath = Utility.GetDLCPakPath();
		string[] fileList = {
		   "Common/Common_3_lm-UNfdCHQO4WbcGo_UzWYFBBUor.unity3d"
		  ,"Common/Common_4_FilqOGGwZxtjNpxu56GrcpPEtC9j.unity3d"
		  ,"Common/Common_5_FkBiCbVM-u0GG8f4pQ46c5qLA4cG.unity3d"
		  ,"Common/Common_6_Fv3Lg4ICsNOxLcLx_rk7Qa0uJ4ig.unity3d"
		  ,"WeddingHall/WH_11_Fg8pIJlqDw_qK-knOoDhW4z7uhXt.unity3d"
		  ,"WeddingHall/WH_11_FjNXgf2LoZuuTOQSAQCAs_cZ-NZz.unity3d"
		  ,"WeddingHall/diyhotel.unity3d"
		  ,"HouseThing/HT_outside_FiHEAZElRtT92KTwR6Emfm0-_w_2.unity3d"
		};
		// Read through WWW rather than File because on platforms such as Android, StreamingAssets
		// lies inside the app package and can't be opened as a plain file.
		string srcPath = UnityEngine.Application.streamingAssetsPath + "/" + Utility.GetPlatformName() + "/";
		
		// The three subfolders must exist before www_copy calls File.Create inside them.
		if (!Directory.Exists(dstPath + "Common")){
			Directory.CreateDirectory (dstPath + "Common");
		}
		if (!Directory.Exists(dstPath + "WeddingHall")){
			Directory.CreateDirectory(dstPath + "WeddingHall");
		}
		if (!Directory.Exists(dstPath + "HouseThing")){
			Directory.CreateDirectory(dstPath + "HouseThing");
		}
		
		foreach(string file in fileList)
		{
			if(!File.Exists(dstPath + file)){
				yield return www_copy(srcPath + file, dstPath + file);
			}

		}
		
		yield return null;
	}
	static IEnumerator www_copy(string srcfile, string dstfile)
	{
		// On a read error it logs and returns without creating the destination, so the next run
		// tries that file again. On success it writes the whole downloaded buffer.
		WWW www = new WWW(srcfile);
		
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("error: " + www.error + " | "+ srcfile);
			yield break;
		}
		else
		{
			FileStream fs = File.Create(dstfile);
			fs.Write(www.bytes, 0, www.bytes.Length);
			fs.Flush();
			fs.Close();
			
			HBLog.Debug("copy file >> " + File.Exists(dstfile));
		}
	}
	
	private void SetErrorInfo(string text){
		HBLog.Warning (text);
		errorText.text = text;
	}
	private void SetLoadingTitle(string text){
		HBLog.Info (text);
		loadingTitle.text = text;
	}
	/// <summary>
	/// Stage values are cumulative percentages. SetLoadingStageValue(45) then (60) leaves
	/// totalLoadingValue 60 and curLoadingValue 15, so the following fractions cover 45–60%.
	/// </summary>
	private void SetLoadingStageValue(float value){
		curLoadingValue = value - totalLoadingValue;
		totalLoadingValue = value;
	}
	/// <summary>
	/// value is a 0–1 fraction of the current stage. Without a step speed above 0.1 the slider
	/// jumps straight to it.
	/// </summary>
	private void SetUpdateProgress(float value, float stepSpeed = 0){
		
		if (stepSpeed > 0.1f) {
			isProgressStep = true;
			progressStepSpeed = stepSpeed;
		} else {
			isProgressStep = false;
		}
		progressTargetValue = value;
		
		if(!isProgressStep){
			SetProgressValue(progressTargetValue);
		}
		
		
		TimeSpan ts = DateTime.Now - lastSendLoadingTime;
		if(ts.TotalMilliseconds > 2000){
			lastSendLoadingTime = DateTime.Now;
			// Stage start plus stage width times fraction. With total 60, cur 15 and target 0.5
			// this gives 45 + 7.5 = 52.5, cast to 52 and sent as "loading:52%".
			int iPercent = (int)(totalLoadingValue - curLoadingValue + curLoadingValue * progressTargetValue);
			SDK.ActivateButton0("loading:"+iPercent+"%");
		}
		
		
	} 
	/// <summary>
	/// The slider shows only the current stage's fraction, not the overall percent: 0.374 sets
	/// value 0.374 and text "loading... 37%".
	/// </summary>
	private void SetProgressValue(float value){
		float pg = value * 100;
		loadingProgress.value = pg/100.0f;
		loadingText.text = "loading... " + (int)pg + "%";
	}

	/// <summary>
	/// Stages run 2, then 4 after the asset copy, then 5 after categories. The online branch then
	/// covers 10–15 in UpdateCommon and 45 before DownloadCase; the offline branch uses 10, 12 and
	/// 20. Then come 60 before LoadCase, 98 inside it and 100 at startup.
	/// </summary>
	private IEnumerator LoadScene()
	{

		HBLog.Info ("-- to load case: " + caseId);
		
		m_EditCaseItem = new RDCaseItem(false);
		m_EditCaseItem.id = caseId;
		
        SetLoadingStageValue(2);
        SetUpdateProgress(1);
        
        // Hotel and VR builds skip the StreamingAssets copy and its stage.
        if(!MySettings.IsHaloHotel && !MySettings.IsHaloVR)
        {
		yield return CopyStreamingAssets ();
            SetLoadingStageValue(4);
        }
		
		RequestData.isOfflineMode = !MySettings.IsOnlineMode;
		if(MySettings.IsCacheMode){
			//try online mode first
			RequestData.isCacheToLocal = true;
		}
		this.SetLoadingTitle ("正在更新公共数据...");
		yield return ThingCategoryManager.RequestCategory (ThingCategoryType.Thing, MySettings.IsCacheMode);
		this.SetLoadingStageValue (5);
		yield return null;
		// When a cache-first request still online returns no categories, it retries once in
		// offline mode before giving up.
		if (ThingCategoryManager.GetCategoryList().Count < 1 && MySettings.IsCacheMode && !RequestData.isOfflineMode) {
			RequestData.isOfflineMode = true;
			yield return ThingCategoryManager.RequestCategory (ThingCategoryType.Thing, false);
		}
		// An empty category list is fatal; every later step checks isLoadFailed before running.
		if (ThingCategoryManager.GetCategoryList().Count < 1) {
			isLoadFailed = true;
			this.SetErrorInfo ("错误：更新公共数据失败");
		}
		
		// UpdateCommon can set isLoadFailed, so DownloadCase checks it again. Stage values are
		// still set after a failure.
		if (MySettings.IsOnlineMode) {

			if (!isLoadFailed) {
				yield return UpdateCommon();
		
				yield return ThingManager.LoadHaloCommon();
				yield return UtilityStruct.Instance.LoadStyleData();
			}
			this.SetLoadingStageValue (45);
			this.SetUpdateProgress (0);
			if (!isLoadFailed) {
				yield return DownloadCase ();
			}
			
		} else {

			// The offline branch uses local data only. CaseCheckForUpdate must fill xml_file, or
			// the case counts as missing.
			if (!isLoadFailed) {
				yield return ThingManager.LoadHaloCommon();
				this.SetLoadingStageValue (10);
				if(RequestData.GetCommonList().Count < 1){
					isLoadFailed = true;
					this.SetErrorInfo ("错误：加载公共数据失败");
				}
				yield return null;
			}
			
			if (!isLoadFailed) {
				yield return UtilityStruct.Instance.LoadStyleData();
				this.SetLoadingStageValue (12);
				yield return null;
			}
			
			if (!isLoadFailed) {
				this.SetLoadingTitle ("正在加载方案数据..");
				yield return ThingDownload.CaseCheckForUpdate(m_EditCaseItem,this.houseId, IsLoadFromApp);
				this.SetLoadingStageValue (20);
				if(string.IsNullOrEmpty(m_EditCaseItem.xml_file)){
					isLoadFailed = true;
					this.SetErrorInfo ("错误：加载方案数据失败");
				}
				yield return null;
			}

		}
		
		this.SetLoadingStageValue(60);
		this.SetUpdateProgress(0);
		
		if (!isLoadFailed) {
			yield return LoadCase ();
		}
		
		if (!isLoadFailed) {
			this.SetLoadingTitle ("正在启动...");
			this.SetLoadingStageValue (100);
			this.SetUpdateProgress(1);
			yield return null;
			
			// false marks a first load, so diyScene is enabled without ResumeGame.
			InitGameplay(false);
		}
		else{
			//error
			SDK.ActivateButton0("loaderror");
			yield return new WaitForSeconds(2);
			
			yield return null;
			SDK.ActivateButton0("back");
		}
        yield break;
	}
	
	
	/// <summary>
	/// Shared by the first load and by case switches. bSwitchCase adds ResumeGame to undo the pause
	/// set in SwitchCase.
	/// </summary>
	private void InitGameplay(bool bSwitchCase){
		
		if (loader) {
			loader.gameObject.SetActive (false);
		}
		
		if(m_diyScene){
			if(string.IsNullOrEmpty(m_diyScene.houseInfoName) || !IsLoadFromApp)
			m_diyScene.houseInfoName = m_EditCaseItem.hallItem.name;
            
            string setMovePathName = "diy_"+m_HallScene.SceneName;
            bool setEndOfLine = (m_EditCaseItem.id == "984");
            m_diyScene.SetMovePathName(setMovePathName, setEndOfLine, m_HallScene.GetMovePath(), m_IsHallLayoutMode);
            
            // Music choice: the hall's light-off music first. Otherwise, with no case music path,
            // "good", or "Summer" when nBabyCase is 1. Otherwise the case's own music path, loaded
            // as local music.
            string musicName = "good";
            bool bLocalMusic = false;
            if(!string.IsNullOrEmpty(m_HallScene.lightOffMusicName)){
                musicName = m_HallScene.lightOffMusicName;
            }else if(string.IsNullOrEmpty(m_CaseArea.musicPath))
            {
                if(m_CaseArea.nBabyCase == 1)
                {
                    musicName = "Summer";
                }
            }else{
                bLocalMusic = true;
                musicName = m_CaseArea.musicPath;
            }
            if(!bLocalMusic)
            {
                m_diyScene.SetMusicName(musicName, true);
            }else{
                m_diyScene.LoadLocalMusicNane(musicName, true);
            }
			
			m_diyScene.enabled = true;
			if(bSwitchCase){
				m_diyScene.ResumeGame();
			}
		}
		
		// Turns walking and camera look back on after Awake disabled them.
		if (playerController)
		{
			playerController.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().enabled = true;
			camerarotate cra = playerController.GetComponent<camerarotate>();
			if (cra)
			{
				cra.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Stage 10 covers the common download and stage 15 the house-thing download; each maps
	/// progress as 0.2 + 0.8·p, so p = 0.5 shows 0.6. An empty common list fails the load, while an
	/// empty house-thing list just skips that download.
	/// </summary>
	private IEnumerator UpdateCommon()
	{
		
		yield return RequestData.RequestCommon(false);
		this.SetLoadingStageValue(10);
		this.SetUpdateProgress(0.2f);
		if(RequestData.GetCommonList().Count < 1){
			isLoadFailed = true;
			this.SetErrorInfo ("错误：更新公共数据失败");
			yield break;
		}else{

				DownloadFileQueue downloadQueue = ThingDownload.DownloadCommon (RequestData.GetCommonList(), null,true);
				// The queue only advances when Update is called, so the loop polls it every 0.8 s
				// until it reports done.
				while(!downloadQueue.IsDone){
					downloadQueue.Update ();
					this.SetUpdateProgress (0.2f + downloadQueue.downloadProgresss*0.8f);
					
					if (!downloadQueue.IsDone) {
						yield return new WaitForSeconds (0.8f);
					} else {
						yield return null;
					}
					
				}
		}
		
		yield return RequestData.RequestHouseThing(false);
		this.SetLoadingStageValue(15);
		this.SetUpdateProgress (0.2f);
		
		if(RequestData.GetHouseThingList().Count>0){
			DownloadFileQueue downloadQueue = ThingDownload.DownloadHouseThing(RequestData.GetHouseThingList(), false, null, true);
			while(!downloadQueue.IsDone){
				downloadQueue.Update ();
				this.SetUpdateProgress (0.2f + downloadQueue.downloadProgresss*0.8f);
				
				if (!downloadQueue.IsDone) {
					yield return new WaitForSeconds (0.8f);
				} else {
					yield return null;
				}
				
			}
		}
		

	}
	
	/// <summary>
	/// CaseCheckForUpdate fills the case item, including xml_file. Without xml_file the load fails;
	/// otherwise GameUpdateCase is polled every 0.8 s while the state is Downloading, showing 0.1 +
	/// 0.9·p.
	/// </summary>
	private IEnumerator DownloadCase()
	{
		this.SetLoadingTitle ("正在更新婚礼方案...");
		yield return ThingDownload.CaseCheckForUpdate (this.m_EditCaseItem, this.houseId, IsLoadFromApp);
		this.SetUpdateProgress (0.1f);


		ThingDownload.GameDownloadCase (this.m_EditCaseItem);
		
		if(string.IsNullOrEmpty(m_EditCaseItem.xml_file)){
			isLoadFailed = true;
			this.SetErrorInfo ("错误：更新婚礼方案失败");
		}else{
			
			while(m_EditCaseItem.downstate == RDThingState.Downloading) {
				ThingDownload.GameUpdateCase (m_EditCaseItem);
				
				this.SetUpdateProgress (0.1f+m_EditCaseItem.downprogress*0.9f);
				
				if (m_EditCaseItem.downstate == RDThingState.Downloading) {
					yield return new WaitForSeconds (0.8f);
				} else {
					yield return null;
				}

			}
		}
		
	}
	
	/// <summary>
	/// m_IsLoadingCase lets Update feed hall and case progress to the bar. Stage 98 splits hall
	/// loading (60–98) from case things (98–100).
	/// </summary>
	private IEnumerator LoadCase()
	{
		HBProfileManager.Instance.StartProfile ();
		
		m_IsLoadingCase = true;
		yield return LoadHall (m_EditCaseItem.hallItem);
		this.SetLoadingStageValue(98);
		this.SetUpdateProgress (0);
		yield return null;
		yield return LoadCaseThings (m_EditCaseItem);
		
		m_IsLoadingCase = false;
		
		HBProfileManager.Instance.EndProfile ();
		HBProfileManager.Instance.ShowProfile ();
	}
	
	/// <summary>
	/// Handles three kinds of hall. A layout hall with its own model uses that model. A plain
	/// layout hall uses the bundled diyhotel scene with growth. Any other hall loads its own scene
	/// and lightmap files. An empty id loads nothing but still runs UpdateHallScene.
	/// </summary>
	private IEnumerator LoadHall(RDHallItem item)
	{
		DateTime starttime = DateTime.Now;
		this.SetLoadingTitle ("正在加载宴会厅...");
		yield return null;
		
		//reset
		GrowHallManager.Instance.HasGrowHall = false;
		
		if(!string.IsNullOrEmpty(item.id))
		{
			if(item.is_layout_hall)
			{
				//dynamic
				m_IsHallLayoutMode = true;
				//load scene
				string filePath = ThingDownload.GetThingLocalFile(item.layout_hall_id, item.asset_file, item.type);
				// A downloaded model for the layout hall is used if present, and the case area is
				// told not to show decoration. Otherwise the bundled diyhotel scene stands in.
				if(File.Exists(filePath)){
					this.m_CaseArea.notShowDecorate = true;
					string lmd_filePath = ThingDownload.GetThingLocalFile(item.layout_hall_id, item.asset_file_lm, item.type);
					yield return m_HallScene.LoadFromFile(filePath, lmd_filePath, true, true);
				}else{
					//local load
					yield return LoadHallLayoutScene();
				}
			
				//load xml 
				filePath = ThingDownload.GetThingLocalFile(item.id, item.xml_file, item.type);
				yield return LoadHallFromXml(filePath, item);
				m_Hall3D.MakeHall3D ();
			}
			else if(item.is_layout){
				//dynamic
				m_IsHallLayoutMode = true;
				//For grow, use grow scene
				GrowHallManager.Instance.HasGrowHall = true;
				
				//load scene
				yield return LoadHallLayoutScene();
				
				//load xml 
				string filePath = ThingDownload.GetThingLocalFile(item.id, item.xml_file, item.type);
				yield return LoadHallFromXml(filePath, item);
				m_Hall3D.MakeHall3D ();
			}
			else
			{
				//load scene

				string filePath = ThingDownload.GetThingLocalFile(item.id, item.asset_file, item.type);
				string lmd_filePath = ThingDownload.GetThingLocalFile(item.id, item.asset_file_lm, item.type);
				yield return m_HallScene.LoadFromFile(filePath, lmd_filePath, true, false);
			}
		}
		
		UpdateHallScene ();
		
		DateTime endtime = DateTime.Now;
		
		int usedtime = (int)((endtime - starttime).TotalMilliseconds);
		HBLog.Debug ("*** load hall used time: " + usedtime/1000.0f);
	}

	private IEnumerator LoadHallLayoutScene()
	{
		string filePath = Utility.GetDLCPakPath() + "WeddingHall/diyhotel.unity3d";
		yield return m_HallScene.LoadFromFile(filePath, string.Empty, true, false);
	}

	/// <summary>
	/// Layout halls anchor the case areas from the 2D hall layout and tableNum. Other halls anchor
	/// from a "MakeScene" node if the scene has one.
	/// </summary>
	private void UpdateHallScene()
	{
		if(m_IsHallLayoutMode)
		{
			SetAreaAnchorFromHall2D(tableNum, false);
		}
		else
		{
			GameObject makeScene = GameObject.Find("MakeScene");
			if(makeScene)
			{
				m_CaseArea.SetAreaAnchorFromNode(makeScene.transform);
			}
		}
		
		// Preview mode hides the hall, the outside view, the hotel prefab and the skybox, and
		// clears the camera to a solid near-transparent black.
		if(MySettings.IsCasePreview)
		{
			m_Hall3D.transform.Find("hall").gameObject.SetActive(false);
			GameObject.Find("outView").SetActive(false);
			GameObject hotelPrefab = GameObject.Find("prefab_hotel_01");
			if(hotelPrefab)
			{
				hotelPrefab.SetActive(false);
			}
			RenderSettings.skybox = null;
			UnityEngine.Camera mainCamera = UnityEngine.Camera.main;
			mainCamera.clearFlags = CameraClearFlags.SolidColor;
			mainCamera.backgroundColor = new Color(0f, 0f, 0f, 0.019607844f);
		}
	}

	/// <summary>
	/// Reads the shared hallLayout that LoadHallFromXml filled, so it only works after a layout
	/// hall has loaded.
	/// </summary>
	private void SetAreaAnchorFromHall2D(int usedTableNum, bool bOnlyTables = false)
	{
		if(m_IsHallLayoutMode)
		{
			CRRegion region = CloseRegionManager.Instance.hallLayout.GetRegionWithType(true);
			List<CRThing> tableGroup = CloseRegionManager.Instance.hallLayout.GetMatchTableGroup(usedTableNum);
			// With a matched group of 20 tables, a request of 30 becomes 20, 0 or less becomes 20,
			// and 12 stays 12.
			tableNum = (usedTableNum > tableGroup.Count) ? tableGroup.Count : usedTableNum;
			tableNum = (tableNum <= 0) ? tableGroup.Count : tableNum;
			m_CaseArea.SetAreaAnchorFromHall2D(CloseRegionManager.Instance.hallLayout.thingList, tableGroup, region, tableNum, bOnlyTables);
			m_diyScene.SetTableInfo(tableNum, CloseRegionManager.Instance.hallLayout.GetMaxTableNum());
		}
	}

	private IEnumerator LoadCaseThings(RDCaseItem item)
	{
		DateTime starttime = DateTime.Now;
		this.SetLoadingTitle ("正在加载婚礼素材...");
		if(item.type == RDThingType.WeddingCase)
		{
			string filePath = ThingDownload.GetThingLocalFile(item.id, item.xml_file, item.type);
			yield return LoadCaseFromXml(filePath, item);
		}
		
		yield return null;
		
		// Settings are 1-based; subtracting one gives an index, and a negative index turns that
		// area off. For example, diySelectCeiling 0 gives -1, so no ceiling.
		int selectStage = MySettings.diySelectStage - 1;
		int selectCeiling = MySettings.diySelectCeiling - 1;
		int selectTCeiling = MySettings.diySelectTCeiling - 1;
		int selectWelcome = MySettings.diySelectWelcome - 1;
		int selectSign = MySettings.diySelectSign - 1;
		int selectFood = MySettings.diySelectFood - 1;
		
		// Stage index 1 excludes a ceiling. Stage index 0 with no ceiling moves the stage to index
		// 2.
		if(selectStage == 1)
		{
			selectCeiling = -1;
		}
		else if((selectStage == 0) && (selectCeiling < 0))
        {
            selectStage = 2; //..中间位置..
        }
		
		this.m_CaseArea.SetCaseType(item.caseType);
        m_CaseArea.SetCaseMusic(item);
		
		
		// A series setting of 1–3 picks a whole series and ignores the per-area choices; any other
		// value applies the per-area choices below.
		int selectSeries = MySettings.diySeriesIndex - 1;
		if(selectSeries >= 0 && selectSeries < 3){
			//use series setting
			this.m_CaseArea.SwitchCaseSeries((WeddingSeriesType)selectSeries);
		}else{
			WeddingAreaStageGroup stageGroup = m_CaseArea.GetStageGroup(WeddingAreaType.Stage);
			WeddingAreaStageGroup ceilingGroup = m_CaseArea.GetStageGroup(WeddingAreaType.Ceiling);
			WeddingAreaStageGroup tceilingGroup = m_CaseArea.GetStageGroup(WeddingAreaType.TCeiling);
			
			WeddingArea welcomeArea = m_CaseArea.GetArea(WeddingAreaType.Welcome, false);
			WeddingArea signArea = m_CaseArea.GetArea(WeddingAreaType.Sign, false);
			WeddingArea foodArea = m_CaseArea.GetArea(WeddingAreaType.Food, false);
			
			stageGroup.SwitchWorkingArea (selectStage);
			if (selectCeiling >= 0) {
				ceilingGroup.SwitchWorkingArea (selectCeiling);
			} else {
				ceilingGroup.IsAreaExist = false;
			}
			if (selectTCeiling >= 0) {
				tceilingGroup.SwitchWorkingArea (selectTCeiling);
			} else {
				tceilingGroup.IsAreaExist = false;
			}
			if(selectWelcome<0)
			welcomeArea.IsAreaExist = false;
			if(selectSign<0)
			signArea.IsAreaExist = false;
			if(selectFood<0)
			foodArea.IsAreaExist = false;
		}
        // The Hall area is made the working area last, after all other area choices.
        m_CaseArea.SwitchWorkingArea (WeddingAreaType.Hall);
		
		//hall light effect timeline
		if(!string.IsNullOrEmpty(this.m_HallScene.timelineName)){
			this.m_CaseArea.LoadTrussLightTimeline(this.m_HallScene.timelineName);
		}
		
		DateTime endtime = DateTime.Now;
		
		int usedtime = (int)((endtime - starttime).TotalMilliseconds);
		HBLog.Debug ("*** load things used time: " + usedtime/1000.0f);
    }
    
	private IEnumerator LoadCaseFromXml(string filePath, RDCaseItem item)
	{
		if(!File.Exists(filePath)){
			yield break;
		}

		XmlDocument xmlDoc = new XmlDocument();
		// A null resolver stops external DTDs and entities from being fetched while loading.
		xmlDoc.XmlResolver = null;
		xmlDoc.Load (filePath);
		// Children are handled in order, yielding once per child to spread the work over frames.
		// int.Parse throws if the Version text is not numeric.
		XmlNodeList nodeList = xmlDoc.SelectSingleNode ("WeddingCase").ChildNodes;
		foreach(XmlElement node in nodeList){
			if(node.Name == "WeddingHall"){
				foreach(XmlElement leaf in node){
					if(leaf.Name == "Scene"){
						this.m_HallScene.LoadFromXml (leaf);
					}
				}
			}else if(node.Name == "WeddingAreas"){
				yield return this.m_CaseArea.LoadFromXml (node, item);
			}else if(node.Name == "Version"){
				this.m_CaseArea.DataVersion = int.Parse(node.InnerText);
			}
			
			yield return null;
		}
	}
	private IEnumerator LoadHallFromXml(string filePath, RDHallItem item)
	{
		if(!File.Exists(filePath)){
			yield break;
		}
		
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.Load (filePath);
		XmlNodeList nodeList = xmlDoc.SelectSingleNode ("WeddingHall").ChildNodes;
		
		// init hall layout
		FenvoVan.CloseRegionManager.Instance.hallLayout.hallItem = item;
		FenvoVan.CloseRegionManager.Instance.hallLayout.LoadFromXml(nodeList);
		if(!string.IsNullOrEmpty(item.app_xml)){
			string path = ThingDownload.GetThingLocalFile(item.id, item.app_xml, item.type);
			FenvoVan.CloseRegionManager.Instance.hallLayout.LoadTableFromJson(path);
		}
		if(item.is_layout_hall)
		{
			FenvoVan.CloseRegionManager.Instance.hallLayout.usingHallModelId = item.layout_hall_id;
			FenvoVan.CloseRegionManager.Instance.hallLayout.hallModelAssetFile = item.asset_file;
			FenvoVan.CloseRegionManager.Instance.hallLayout.hallModelAssetFileLm = item.asset_file_lm;
		}
		
		foreach(XmlElement node in nodeList){
		 	if(node.Name == "WeddingAreas"){
				yield return this.m_CaseArea.LoadDecorateFromXml (node, item);
			}
			yield return null;
		}
	}
	//********* function.
	public void StartSwitchCase(string CaseId)
	{
		// Resets the stage accumulators so percentages restart from zero. Clearing the flag stops
		// a past failure from blocking this switch.
		caseId = CaseId;
		
		totalLoadingValue = 0;
		curLoadingValue = 0;
		isLoadFailed = false;
		
		StartCoroutine(SwitchCase());
	}
	/// <summary>
	/// Reuses the loaded hall. Stages run 5→45 for DownloadCase, 45→60 with no work, 60→98 for
	/// unloading, and 98→100 for the new case things.
	/// </summary>
	private IEnumerator SwitchCase()
	{
		HBLog.Info ("-- to switch case: " + caseId);
		
		m_EditCaseItem = new RDCaseItem(false);
		m_EditCaseItem.id = caseId;
		
		
		// The loader is shown again; its panel follows showLoadingUI, which a "sloading" message
		// can change.
		if(loader){
			loader.gameObject.SetActive (true);
			if (loadingGroup) {
				loadingGroup.SetActive (showLoadingUI);
			}
		}
		// Paused and disabled here; InitGameplay(true) re-enables and resumes it.
		m_diyScene.PauseGame();
		m_diyScene.enabled = false;
				
		this.SetLoadingStageValue(5);
		this.SetUpdateProgress(1);
		this.SetLoadingStageValue(45);
		this.SetUpdateProgress (0);
		if (!isLoadFailed) {
			yield return DownloadCase ();
		}
			
		this.SetLoadingStageValue(60);
		this.SetUpdateProgress (0);
		if (!isLoadFailed) {
			yield return SwitchLoadCase ();
		}
		
		if (!isLoadFailed) {
			this.SetLoadingTitle ("正在启动...");
			this.SetLoadingStageValue (100);
			this.SetUpdateProgress(1);
			yield return null;
			
			InitGameplay(true);
			yield return null;
			
			// Only a successful switch sends "loaded"; the first load does not.
			SDK.ActivateButton0("loaded");
		} else {
			//error
			SDK.ActivateButton0("loaderror");
			yield return new WaitForSeconds(2);
			
			SDK.ActivateButton0("back");
		}
        yield break;
	}
	
	/// <summary>
	/// Case things are dropped first, and the bundles a frame later.
	/// </summary>
	private IEnumerator UnloadCase()
	{
		HBLog.Debug ("--> to unload case");
		
		this.m_CaseArea.UnloadCaseThings();
		
		yield return null;
		
		ThingManager.UnloadAssetBundles();
	}
	
	private IEnumerator SwitchLoadCase()
	{
		yield return UnloadCase();
		
		//make all things as match wall things
		m_CaseArea.hallMatchMode=true;
		
		HBProfileManager.Instance.StartProfile ();
		
		m_IsLoadingCase = true;
		this.SetLoadingStageValue(98);
		this.SetUpdateProgress (0);
		yield return null;
		yield return LoadCaseThings (m_EditCaseItem);
		m_IsLoadingCase = false;
		
		HBProfileManager.Instance.EndProfile ();
		HBProfileManager.Instance.ShowProfile ();
	}
	
	/// <summary>
	/// Parses messages like "case=12|tables=8|sstage=2". Settings go to MySettings for the next
	/// case load; some changes apply at once and cancel the reload.
	/// </summary>
	private void GotoSwitch (string msg)
	{
		string caseId = string.Empty;
		bool bMatTypeChanged = false;
		bool bSwitchLoadCase = true;
		
		char[] charArray = new char[]{'|'};
		char[] valueArray = new char[]{'='};
		string[] replyArray = msg.Split (charArray);
		for(int i=0; i< replyArray.Length; i++){
			//param=value
			string[] paramValue = replyArray[i].Split (valueArray);
			// Pairs with no '=', more than one '=', or an empty value are skipped.
			if(paramValue.Length == 2 && !string.IsNullOrEmpty(paramValue[1]))
			{
				Debug.Log(paramValue[0]+"="+paramValue[1]);
				if(paramValue[0] == "case")
				{
					caseId = paramValue[1];
				}else if(paramValue[0]=="sloading"){
					// TryParse writes 0 on failure, so an unparsable value turns the flag off
					// instead of keeping its current value.
					int nFlag = showLoadingUI ? 1: 0;
					int.TryParse(paramValue[1], out nFlag);
					showLoadingUI = (nFlag > 0);
				}else if(paramValue[0]=="casegrow"){
					int nFlag = enableCaseGrow ? 1: 0;
					int.TryParse(paramValue[1], out nFlag);
					enableCaseGrow = (nFlag > 0);
				}else if(paramValue[0]=="tables"){
					int.TryParse(paramValue[1], out tableNum);
					if(m_IsHallLayoutMode){
						SetAreaAnchorFromHall2D(tableNum, true);
						this.m_CaseArea.SwitchWorkingArea (WeddingAreaType.Hall);
						bSwitchLoadCase = false;
					}
				}else if(paramValue[0]=="sstage"){
					// The default 1 is lost on bad input: "sstage=abc" stores 0, which becomes
					// index -1 at the next load.
					int nId = 1;
					int.TryParse(paramValue[1], out nId);
					MySettings.diySelectStage = nId;
				}else if(paramValue[0]=="sceiling"){
					int nId = 1;
					int.TryParse(paramValue[1], out nId);
					MySettings.diySelectCeiling = nId;
				}else if(paramValue[0]=="tceiling"){
					int nId = 1;
					int.TryParse(paramValue[1], out nId);
					MySettings.diySelectTCeiling = nId;
				}else if(paramValue[0]=="swelcome"){
					int nId = 1;
					int.TryParse(paramValue[1], out nId);
					MySettings.diySelectWelcome = nId;
					bMatTypeChanged = true;
				}else if(paramValue[0]=="ssign"){
					int nId = 1;
					int.TryParse(paramValue[1], out nId);
					MySettings.diySelectSign = nId;
					bMatTypeChanged = true;
				}else if(paramValue[0]=="sfood"){
					int nId = 1;
					int.TryParse(paramValue[1], out nId);
					MySettings.diySelectFood = nId;
					bMatTypeChanged = true;
				}else if(paramValue[0]=="series"){
					int nId = 1;
					int.TryParse(paramValue[1], out nId);
					MySettings.diySeriesIndex = nId;
					int selectSeries = MySettings.diySeriesIndex - 1;
					if(selectSeries >= 0 && selectSeries < 3){
						m_diyScene.SwitchCaseSeriesWithAni((WeddingSeriesType)selectSeries, true);
						bSwitchLoadCase = false;
					}
				}
			}
		}
		// Changing the welcome, sign or food choice resets the mipmap area.
		if (bMatTypeChanged) {
			m_diyScene.ResetMipmapArea();
		}
		
		GrowThingManager.Instance.EnableGrow = enableCaseGrow;
		
		// Reloads only when a positive case id arrived and no tables or series change cancelled
		// it; int.Parse throws on non-numeric ids.
		if(bSwitchLoadCase && !string.IsNullOrEmpty(caseId) && int.Parse (caseId) > 0)
		{
			StartSwitchCase(caseId);
		}
		
		
	}

	private void RegisteredExcept()
	{
		if(IsExceptHandler)
		{
			Application.logMessageReceived += ExceptHandler;
		}
	}
	/// <summary>
	/// Reacts only to exceptions, asserts and errors; warnings and ordinary logs are ignored.
	/// </summary>
	private void ExceptHandler(string logString, string stackTrace, LogType type)  
	{
		if(type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
		{
			if(IsLoadFromApp)
			{
				//send log info to server...
				string logInfo = ">> Device="+Utility.GetPlatformName ()+" Ver="+ MyGlobal.APP_Version +" [type]:"+ type.ToString() + " [log]:" + logString + " [stack]:" + stackTrace;
				StartCoroutine(PostExceptionLog(logInfo));
			}
			if(IsQuitWhenException)
			{
				Application.Quit ();
			}
		}
    }
	/// <summary>
	/// Sends the report to a chat-robot webhook as a JSON text message:
	/// {"msgtype":"text","text":{"content":…}}.
	/// </summary>
	private IEnumerator PostExceptionLog(string logInfo)
	{
		string url = "https://oapi.dingtalk.com/robot/send?access_token=YOUR_ACCESS_TOKEN";
		Dictionary<string, string> header = new Dictionary<string, string>();
		header["Content-Type"] = "application/json";
		header["charset"] = "utf-8";
		
		string text = logInfo;
		JsonData data = new JsonData ();
		JsonData dataText = new JsonData ();
		dataText ["content"] = text;
		data ["msgtype"] = "text";
		data ["text"] = dataText;

		byte[] postData = System.Text.Encoding.UTF8.GetBytes (data.ToJson());
		WWW www = new WWW(url, postData, header);
		yield return www;
		if (www.error != null)
		{
			HBLog.Warning ("error: " + www.error);
		}
		else if (www.isDone)
		{
			// Only the first 256 characters of the reply are logged.
			if(www.text.Length > 256){
				HBLog.Info (">>> " + www.text.Substring(0, 256));
			}else{
				HBLog.Info (">>> " + www.text);
			}
		}
		
	}
}
