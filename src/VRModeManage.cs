/*
 * Runs the walkthrough of a hall scene, switching between desktop and headset views. InitGameplay
 * looks up the hall scene, the case area and the player rig, and stores the walk path and the
 * light-off music URL. OpenVRMode then collects the stage colliders and turns XR on, and GameExit
 * turns it off again before handing back through FindUIObject.SetVRMode(false). The light state
 * isLightOn is shared by the key and controller input in Update, the IMGUI buttons in OnGUI, the
 * music and the tips. SwitchLightOn and the cookie animation use m_HallScene and m_CaseArea, which
 * InitGameplay assigns. LoadMusic, started once from Start, only loads URLs that SetMusicName has
 * set by then.
 */
using UnityEngine;
using UnityEngine.XR;
using System.Collections;
using System.Collections.Generic;

public class VRModeManage : MonoBehaviour
{
	public AudioSource lightOffMusic;
	public AudioSource lightOnMusic;
	/// <summary>
	/// Faded in by OpenVRMode and ResumeGame; only ResumeGame checks it for null.
	/// </summary>
	public VRCameraFade m_CameraFade;
    private bool m_isWaitCameraFade;
	public bool LightOffAtStart = false;
	/// <summary>
	/// When true, GameInit starts with the lights off and OnGUI draws no light buttons.
	/// </summary>
	private bool isOnlyLightOff = false;
	private bool isLightOn = true;
	private bool isVRMode = false;
    private SceneObject m_HallScene;
    private WeddingAreaCase m_CaseArea;
    private bool m_IsHallLayoutMode = false;
	private GameObject playerRoot;
	private Transform playerController;
    private bool m_IsPlayerMoving = false;

	/// <summary>
	/// Cookie light animation; while the lights are off and this is true, Update calls
	/// CookieLightUpdate every frame.
	/// </summary>
	private bool isLightAnim = true;
	public bool isUseMovePath = true;
	public bool autoMovePathAtStart = true;
	private float m_MovePathWaitForTime = 8.0f;
	private string m_MovePathName = string.Empty;
	private string m_MusicLightOnUrl = string.Empty;
	private string m_MusicLightOffUrl = string.Empty;

	/// <summary>
	/// Mesh colliders under the stage items, filled by GetStageThing and filtered by
	/// OpenCloseCollider.
	/// </summary>
	private List<MeshCollider> smallObjList = new List<MeshCollider>();
    /// <summary>
    /// Screens wider than this get a 180-pixel back button instead of a 120-pixel one, and never
    /// show the tips.
    /// </summary>
    private const float BigScreenWidth = 1800f;
	private Texture2D guitexBack;
	private Texture2D guitexLightOn;
	private Texture2D guitexLightOff;
	private Texture2D guitexLightRotate;
	private GUIStyle guiStyle;
	//隐藏按钮
	private float hudHideAlpha = 0.0f;
	
	private bool isShowTips = false;
	/// <summary>
	/// Step 9 is never entered: step 8 goes straight to 10.
	/// </summary>
	private int tipsStep = 0;       //0正常模式，1提示开始，2隐藏移动，3等待，4显示转动，5隐藏转动，6等待，7开启自动漫游，8隐藏自动漫游，最后隐藏提示
	/// <summary>
	/// One fade value shared by all tip steps, reset whenever the step changes.
	/// </summary>
	private float tipsAlpha = 1;
	private GameObject tipsGroup;
	private CanvasRenderer crMove;
	private CanvasRenderer crMoveChild;
	private CanvasRenderer crRotate;
	private CanvasRenderer crRotateChild;
	private CanvasRenderer crAuto;
	private CanvasRenderer crAutoChild;

    private MovePath m_MovePath;
    private int m_MovePathState = 0;        // 0未开始 1车移动中 2全路线移动中 3车中观看
	private float m_MovePathWaitTime = 0f;	// 播放完毕等待时间
    private TextAsset m_MovePathText;
    private bool m_UseMovePathName;

	/// <summary>
	/// The textures and tips are prepared here, before Start and before the first OnGUI.
	/// </summary>
	void Awake(){
		InitUI();
		InitTips();
	}

	// Use this for initialization
	void Start () {
		// Falls back to finding scene objects by name when no AudioSource is assigned in the
		// Inspector.
		if(lightOffMusic == null){
			GameObject musicGo = GameObject.Find("LightOffMusic");
			if(musicGo != null){
				lightOffMusic = musicGo.GetComponent<AudioSource>();
			}
		}
		if(lightOnMusic == null){
			GameObject musicGo = GameObject.Find("LightOnMusic");
			if(musicGo != null){
				lightOnMusic = musicGo.GetComponent<AudioSource>();
			}
		}
        StartCoroutine(LoadMusic());
	}

	void Update () {
		if(!isLightOn && isLightAnim){
			m_HallScene.CookieLightUpdate();
		}
		// Input
		if(Application.platform <= RuntimePlatform.WindowsEditor){
			if(!isLightOn){
				if(Input.GetButtonUp("Fire3") || Input.GetKeyUp(KeyCode.O)){  // A
					LightAnim();
				}
			}
			if(Input.GetButtonUp("Fire2") || HtcInput.pressLight){ // B
				// Toggling is skipped only when both flags hold, i.e. on hotel builds that are
				// lights-off only.
				if (!MySettings.IsHaloHotel || ! isOnlyLightOff) { //显示热酒店　和　全关灯环境不执行开关灯操作
					SwitchLightOn(!isLightOn); 
				}
			}
			if(Input.GetKeyUp(KeyCode.R) || HtcInput.pressReset){ // C
				ResetPlayer (false);
			}
			if(Input.GetButtonUp("Cancel") || HtcInput.pressBack){ // Esc
				GameExit();
			}
			if(isShowTips && Input.GetKeyUp(KeyCode.Space)){
				NextTips();
			}
			// Press flags are cleared every frame, so each press is handled once.
			HtcInput.ClearAllPress();
		}

		if(isShowTips){
			UpdateTips();
		}
	}

	/// <summary>
	/// Activates GamePlay1, keeps one of the two rigs active according to XR, places the player at
	/// the hall anchor and sets the initial light state.
	/// </summary>
	private void GameInit(){
		GameObject gamePlayer = FindUIObject.vrGamePlayer.transform.Find("GamePlay1").gameObject;
			gamePlayer.SetActive(true);
            GameObject player = gamePlayer.transform.Find("Player").gameObject;
			if(player){
				playerRoot = player;
				playerController = player.transform.Find("FPSController");
                if (XRSettings.enabled)
                {
                    playerController.gameObject.SetActive(false);
                    playerController = player.transform.Find("FPSController PC");
                    playerController.gameObject.SetActive(true);
                } else {
                    playerController.gameObject.SetActive(true);
                    player.transform.Find("FPSController PC").gameObject.SetActive(false);
                }

				InitPlayerPosition();
                ResetPlayer(false);
				// Slower rotation only on hotel builds whose screen is taller than 1380 pixels.
				if (MySettings.IsHaloHotel && playerController && Screen.height > 1380) {
					HtcInput.SlowPlayerRotate = true;
				}
			}
		if(LightOffAtStart || isOnlyLightOff){
			SwitchLightOn(false);
		}else{
			SwitchLightOn(true);
		}
	}
	private void InitPlayerPosition(){
		if(playerRoot){
			// The anchor's height is dropped so the root stands at y 0; ResetPlayer then raises
			// the controller by one unit.
			AnchorObject anchor = m_CaseArea.GetArea (WeddingAreaType.Hall).cameraAnchor;
			Vector3 p = anchor.position;
			p.y = 0;
			playerRoot.transform.position = p;
			playerRoot.transform.rotation = Quaternion.Euler(anchor.rotation);
        }
	}
    /// <summary>
    /// With bZero the controller sits at the root, otherwise one unit above it. Its local rotation
    /// is cleared, so its facing comes from the root, which InitPlayerPosition sets from the
    /// anchor.
    /// </summary>
    private void ResetPlayer(bool bZero)
    {
        if (playerController)
        {
            if (bZero)
            {
                playerController.localPosition = Vector3.zero;
            }
            else
            {
                playerController.localPosition = new Vector3 (0f, 1f, 0f);
            }
            playerController.localRotation = Quaternion.identity;
        }
    }

	/****************** USER INTERFACE ***********************/
	
	void InitUI(){
		// A missing Resources texture loads as null.
		smallObjList.Clear ();
		guiStyle = new GUIStyle();
		guitexBack = Resources.Load("ui/back", typeof(Texture2D)) as Texture2D;
		guitexLightOn = Resources.Load("ui/lighton", typeof(Texture2D)) as Texture2D;
		guitexLightOff = Resources.Load("ui/lightoff", typeof(Texture2D)) as Texture2D;
		guitexLightRotate = Resources.Load("ui/anim", typeof(Texture2D)) as Texture2D;
	}
	void OnGUI(){
		// Hide Layer
        float dt = Time.deltaTime;
        bool hideHud = false;
        // The HUD fades out while the player moves, tips show or a move path runs, and fades back
        // in otherwise.
        if (m_IsPlayerMoving || isShowTips || m_MovePathState > 0)
        {
            if (hudHideAlpha > 0.01f)
            {
                hudHideAlpha -= dt;
                if (hudHideAlpha < 0f)
                {
                    hudHideAlpha = 0f;
                }
                // GUI.color's alpha applies to every button drawn later in this call.
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, hudHideAlpha);
            }
            else
            {
                // Once fully faded, the buttons are not drawn at all, so they cannot be clicked.
                hideHud = true;
            }
        }
        else
        {
            if (hudHideAlpha < 0.99f)
            {
                hudHideAlpha += dt;
                if (hudHideAlpha > 1f)
                {
                    hudHideAlpha = 1f;
                }
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, hudHideAlpha);
            }
        }
        if (!hideHud)
        {
            // The back button is a square of this width placed left of 20% of the screen width: at
            // 1920 wide it is 180 pixels starting at x 204.
            float buttonWidth = Screen.width > BigScreenWidth ? 180f : 120f;
            // Light 
            if (!isOnlyLightOff)
            {
                if (isLightOn)
                {
                    // On a 1920x1080 screen this 256-pixel button sits at (1472, 88), and the
                    // rotate button below it at (1472, 248). The texture shows the state a click
                    // switches to.
                    if (GUI.Button(new Rect(Screen.width * 0.8f - 64f, Screen.height * 0.2f - 128f, 256f, 256f), guitexLightOff, guiStyle))
                    {
                        SwitchLightOn(false);
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(Screen.width * 0.8f - 64f, Screen.height * 0.2f - 128f, 256f, 256f), guitexLightOn, guiStyle))
                    {
                        SwitchLightOn(true);
                    }
                    if (GUI.Button(new Rect(Screen.width * 0.8f - 64f, Screen.height * 0.2f + 32f, 256f, 256f), guitexLightRotate, guiStyle))
                    {
                        LightAnim();
                    }
                }
            }
            // Back To Main
            if (GUI.Button(new Rect(Screen.width * 0.2f - buttonWidth, Screen.height * 0.2f - buttonWidth * 0.5f, buttonWidth, buttonWidth), guitexBack, guiStyle))
            {
                GameExit();
            }
        }
	}

	/// <summary>
	/// Movement is re-enabled only if a move path was running. The exit itself runs as a coroutine
	/// because XR switching needs frame waits.
	/// </summary>
	public void GameExit(){
        if (m_MovePathState > 0)
        {
            HtcInput.DisablePlayerMove = false;
        }
		StartCoroutine (delayToBack (0f));
	}
	/// <summary>
	/// Clears isVRMode and waits a frame before turning XR off. SwitchVRMode waits one more frame
	/// and swaps the rigs, and only then is the editor view restored.
	/// </summary>
	IEnumerator delayToBack(float delayTime = 0f){
		if (delayTime > 0.01f) {
			yield return new WaitForSeconds(delayTime);
		}
		isVRMode = false;
		yield return null;
		// 关闭头显并回到编辑器界面
		yield return SwitchVRMode(false);
		FindUIObject.SetVRMode(false);
	}

	/// <summary>
	/// Small stage colliders are disabled before XR turns on, so the walk is not blocked by them.
	/// </summary>
	public void OpenVRMode(){
		m_CameraFade.FadeIn(true);

		isVRMode = true;
		GetStageThing();
		StartCoroutine(SwitchVRMode(true));
	}
	IEnumerator SwitchVRMode(bool isOn = true){
		// The headset takes over on the next frame; the player rig follows once it has.
		XRSettings.enabled = isOn;
		yield return null;
		// Runs after the wait, so it reads the XRSettings.enabled value that was just applied.
		SetPlayerWithVRMode();
	}
	/// <summary>
	/// Starts from the hall's UI list item and walks all its sibling items. For each item in the
	/// Stage area it gathers the mesh colliders under that thing's children. The list stays empty
	/// if the hall is missing or has no record UI item.
	/// </summary>
	void GetStageThing(){
		smallObjList.Clear ();

		ThingObject thingObj = WeddingManager.Instance.GetArea(WeddingAreaType.Hall);
        if (thingObj == null  ||  ! thingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem>()) {
			return;
		}
		ObjectListItem thisObjectListItem = thingObj.gameOjbect.GetComponent<SceneObjectRecordUIItem> ().objectListItem;
		Transform trans = thisObjectListItem.transform.parent;
        for (int i = 0; i < trans.childCount; i++)
        {
            ObjectListItem item = trans.GetChild(i).GetComponent<ObjectListItem>();
            ThingObject t_thingObject = item.GetThingObject();
            WeddingAreaType itemType = WeddingAreaCase.GetThingArea(t_thingObject).AreaType;

            if (itemType == WeddingAreaType.Stage)
            {
                foreach (ThingObject t_child in t_thingObject.ChildThings)
                {
                    MeshCollider[] cs = t_child.gameObject.GetComponentsInChildren<MeshCollider>();
                    if (cs.Length > 0)
                    {
                        smallObjList.AddRange(cs);
                    }
                }
            }
        }
		OpenCloseCollider (false);
	}

	/// <summary>
	/// Only colliders whose GameObject holds a ThingObject are considered, and colliders that are
	/// not selected keep their state whatever isOpen is. A collider is selected if its category's
	/// parent id is in 15..20, or if its bounds are small. For example, 1.0 x 0.03 x 0.5 is
	/// selected because 0.03 &lt; 0.05, and 0.5 on every side is selected because 0.5 &lt; 0.6.
	/// </summary>
	void OpenCloseCollider(bool isOpen=false){
		foreach (MeshCollider meshCollider in smallObjList) {
            if (meshCollider)
            {
                bool hideCollider = false;
                Vector3 size = meshCollider.bounds.size;
                ThingObject t_child = meshCollider.gameObject.GetComponent<ThingObject>();
                if (t_child != null)
                {
                    if (t_child != null && t_child.CategoryId > 0)
                    {
                        int t_catid = t_child.CategoryId;
                        // Categories 34 and 43 skip the parent-id test but can still be selected
                        // by size.
                        if (t_catid != 34 && t_catid != 43)
                        {
                            ThingCategoryItem t_categoryItem = ThingCategoryManager.GetCategoryItem(t_child.CategoryId);
                            if (t_categoryItem.Parent != null)
                            {
                                int t_parentCatId = t_categoryItem.Parent.Id;
                                if (t_parentCatId >= 15 && t_parentCatId <= 20)
                                {
                                    hideCollider = true;
                                }
                            }
                        }
                    }

                    if (!hideCollider)
                    {
                        float minSize = Mathf.Min(Mathf.Min(size.x, size.y), size.z);
                        float maxSize = Mathf.Max(Mathf.Max(size.x, size.y), size.z);
                        if (minSize < 0.05f || maxSize < 0.6f)
                        {
                            hideCollider = true;
                        }
                    }

                    if (hideCollider)
                    {
                        meshCollider.enabled = isOpen;
                    }
                }
            }
		}
	}


	// Same rig choice as GameInit: with XR on "FPSController PC" is kept, otherwise "FPSController".
	// The new rig takes over the old one's place and facing.
	private void SetPlayerWithVRMode(){
		if (playerRoot == null) {
			return;
		}
		Transform pcRig = playerRoot.transform.Find("FPSController PC");
		Transform rig = playerRoot.transform.Find("FPSController");
		Transform to = XRSettings.enabled ? pcRig : rig;
		Transform from = XRSettings.enabled ? rig : pcRig;
		// Returns when either rig is missing or the target is already the controller, so repeated
		// calls do nothing.
		if (to == null || from == null || to == playerController) {
			return;
		}
		// The world pose is copied so the view does not jump when the rigs swap.
		to.position = from.position;
		to.rotation = from.rotation;
		from.gameObject.SetActive(false);
		to.gameObject.SetActive(true);
		playerController = to;
	}

    /// <summary>
    /// Puts the player back at the anchor, re-enables movement and restarts the music that matches
    /// the current light state.
    /// </summary>
    public void ResumeGame()
    {
        InitPlayerPosition();
        ResetPlayer(false);
        HtcInput.DisablePlayerMove = false;
        // Needs playerController, which InitGameplay or GameInit sets.
        playerController.gameObject.SetActive(true);
		PlayMusic(isLightOn);
		if(m_CameraFade){
			m_CameraFade.FadeIn(1.0f, false);
		}
    }

	/// <summary>
	/// Shows the tips only on the first run: the PlayerPrefs flag "tipsdone" is set to 1 as soon as
	/// they are chosen, so later runs skip them. They appear only on platforms at or above
	/// WindowsEditor in enum order and on screens narrower than BigScreenWidth.
	/// </summary>
	void InitTips(){
		isShowTips = false;
		tipsStep = 0;
		tipsAlpha = 1.0f;

		if(Application.platform >= RuntimePlatform.WindowsEditor && Screen.width < BigScreenWidth){
			int firstTimeFlag = PlayerPrefs.GetInt("tipsdone", 0);
			if (firstTimeFlag == 0){
				isShowTips = true;
				PlayerPrefs.SetInt("tipsdone", 1);
			} 
		}
		if(isShowTips){
			// Without a TipGroup under Canvas, the tips are turned off again.
			Transform groupTf = transform.Find("Canvas/TipGroup");
			if(groupTf){
				tipsGroup = groupTf.gameObject;
				tipsGroup.SetActive(true);
                tipsStep = 1;

				Transform moveTf = groupTf.Find("TipMove");
				Transform rotateTf = groupTf.Find("TipRotate");
				Transform autoTf = groupTf.Find("TipAuto");
				
				if(moveTf){
					crMove = moveTf.gameObject.GetComponent<CanvasRenderer>();
					Transform childTf = moveTf.GetChild(0);
					if(childTf){
						crMoveChild = childTf.gameObject.GetComponent<CanvasRenderer>();
					}
				}
				if(rotateTf){
					crRotate = rotateTf.gameObject.GetComponent<CanvasRenderer>();
					Transform childTf = rotateTf.GetChild(0);
					if(childTf){
						crRotateChild = childTf.gameObject.GetComponent<CanvasRenderer>();
						// The rotate and auto tips start transparent; the move tip starts visible.
						crRotateChild.SetColor(new Color(1,1,1,0));
						crRotate.SetColor(new Color(1,1,1,0));
					}
				}
				if(autoTf){
					crAuto = autoTf.gameObject.GetComponent<CanvasRenderer>();
					Transform childTf = autoTf.GetChild(0);
					if(childTf){
						crAutoChild = childTf.gameObject.GetComponent<CanvasRenderer>();
						crAutoChild.SetColor(new Color(1,1,1,0));
						crAuto.SetColor(new Color(1,1,1,0));
					}
				}
			}else{
				isShowTips = false;
			}
		}
	}
	void CloseTips(){
		isShowTips = false;
		if(tipsGroup){
            tipsGroup.gameObject.SetActive (false);
		}
		// Music starts here because SwitchLightOn plays none while the tips show.
		PlayMusic(isLightOn);
	}

	void UpdateTips(){
		// Alpha moves by 2 per second, so each fade or pause takes about half a second.
		float tipsSpeedAlpha = Time.deltaTime*2;
		if(isShowTips){
			// Steps 2, 5 and 8 fade out the current tip. Steps 3 and 6 are pauses that count alpha
			// down with nothing drawn. Steps 4 and 7 fade the next tip in and then wait for
			// NextTips. Step 10 fades the whole group and closes it.
			if(tipsStep == 2){
				if(tipsAlpha > 0.01f){
					tipsAlpha -= tipsSpeedAlpha;
					if(tipsAlpha < 0){
						tipsAlpha = 0;
					}
					if(crMove && crMoveChild){
						crMove.SetColor(new Color(1,1,1,tipsAlpha));
						crMoveChild.SetColor(new Color(1,1,1,tipsAlpha));
					}
				}else{
					tipsStep = 3;
					tipsAlpha = 1.0f;
				}
			}else if(tipsStep == 3){
				if(tipsAlpha > 0.01f){
					tipsAlpha -= tipsSpeedAlpha;
					if(tipsAlpha < 0){
						tipsAlpha = 0;
					}
				}else{
					tipsStep = 4;
					tipsAlpha = 0.0f;
				}
			}else if(tipsStep == 4){
				if(tipsAlpha < 0.99f){
					tipsAlpha += tipsSpeedAlpha;
					if(tipsAlpha > 1){
						tipsAlpha = 1;
					}
					if(crRotate && crRotateChild){
						crRotate.SetColor(new Color(1,1,1,tipsAlpha));
						crRotateChild.SetColor(new Color(1,1,1,tipsAlpha));
					}
				}
			}else if(tipsStep == 5){
				if(tipsAlpha > 0.01f){
					tipsAlpha -= tipsSpeedAlpha;
					if(tipsAlpha < 0){
						tipsAlpha = 0;
					}
					if(crRotate && crRotateChild){
						crRotate.SetColor(new Color(1,1,1,tipsAlpha));
						crRotateChild.SetColor(new Color(1,1,1,tipsAlpha));
					}
				}else{
					tipsStep = 6;
					tipsAlpha = 1.0f;
				}
			}else if(tipsStep == 6){
				if(tipsAlpha > 0.01f){
					tipsAlpha -= tipsSpeedAlpha;
					if(tipsAlpha < 0){
						tipsAlpha = 0;
					}
				}else{
					tipsStep = 7;
					tipsAlpha = 0.0f;
				}
			}else if(tipsStep == 7){
				if(tipsAlpha < 0.99f){
					tipsAlpha += tipsSpeedAlpha;
					if(tipsAlpha > 1){
						tipsAlpha = 1;
					}
					if(crAuto && crAutoChild){
						crAuto.SetColor(new Color(1,1,1,tipsAlpha));
						crAutoChild.SetColor(new Color(1,1,1,tipsAlpha));
					}
				}
			}else if(tipsStep == 8){
				if(tipsAlpha > 0.01f){
					tipsAlpha -= tipsSpeedAlpha;
					if(tipsAlpha < 0){
						tipsAlpha = 0;
					}
					if(crAuto && crAutoChild){
						crAuto.SetColor(new Color(1,1,1,tipsAlpha));
						crAutoChild.SetColor(new Color(1,1,1,tipsAlpha));
					}
				}else{
					tipsStep = 10;
					tipsAlpha = 1.0f;
				}
			}else if(tipsStep == 10){
				if(tipsAlpha > 0.01f){
					tipsAlpha -= tipsSpeedAlpha;
					if(tipsAlpha < 0){
						tipsAlpha = 0;
					}
					// Fades the group's own renderer, and with it the whole tips panel.
					CanvasRenderer cr = tipsGroup.GetComponent<CanvasRenderer>();
					cr.SetColor(new Color(1,1,1,tipsAlpha));
				}else{
					CloseTips();
				}
			}
		}
	}
	/// <summary>
	/// Advances only from the waiting steps 1, 4 and 7; input during a fade is ignored. Step 0
	/// closes the tips.
	/// </summary>
	public void NextTips(){
		if(tipsStep == 1){
			tipsStep = 2;
			tipsAlpha = 1.0f;
		}else if(tipsStep == 4){
			tipsStep = 5;
			tipsAlpha = 1.0f;
		}else if(tipsStep == 7){
			tipsStep = 8;
			tipsAlpha = 1.0f;
		}else if(tipsStep == 0){
			CloseTips();
		}
	}

	/// <summary>
	/// A null case item skips everything. The hall and the case area are found by the object names
	/// WsHall and WaCase. The PC rig is taken here whatever the XR state; SetPlayerWithVRMode swaps
	/// it later.
	/// </summary>
	public void InitGameplay(RDCaseItem m_EditCaseItem){
        if (m_EditCaseItem != null)
        {
            m_HallScene = GameObject.Find("WsHall").GetComponent<SceneObject>();
            m_CaseArea = GameObject.Find("WaCase").GetComponent<WeddingAreaCase>();

            GameObject player = FindUIObject.vrGamePlayer.transform.Find("GamePlay1/Player").gameObject;
            if (player)
            {
                playerRoot = player;
                playerController = player.transform.Find("FPSController PC");
                InitPlayerPosition();
                ResetPlayer(false);
            }

			string moveName = "diy_"+m_HallScene.SceneName;
			// Case id "984" makes SetMovePathName use the named path.
			bool useMoveName = m_EditCaseItem.id == "984" ? true : false;
			SetMovePathName(moveName, useMoveName, m_HallScene.GetMovePath(), m_IsHallLayoutMode);

			// "good" is the default name, and SetMusicName ignores it, so without a hall music
			// name the light-off source keeps its current clip.
			string lightoffMuicName = "good";
			if(!string.IsNullOrEmpty(m_HallScene.lightOffMusicName)){
				lightoffMuicName = m_HallScene.lightOffMusicName;
			}
			SetMusicName(lightoffMuicName, true);
        }
	}

    /// <summary>
    /// A named path or a text asset goes to InitMovePath; otherwise the path is built from the case
    /// area's anchors. Nothing is applied while m_MovePath is null.
    /// </summary>
    public void SetMovePathName(string name, bool usePathName, TextAsset pathAsset, bool IsHallLayout)
    {
        m_MovePathName = name;
        m_UseMovePathName = usePathName;
        m_MovePathText = pathAsset;
		m_IsHallLayoutMode = IsHallLayout;

        if (m_MovePath != null)
        {
            if (m_UseMovePathName || m_MovePathText != null)
            {
                m_MovePath.InitMovePath(m_MovePathName, m_MovePathName, m_MovePathText);
            }
            else
            {
                m_CaseArea.SetMovePathWithAnchor(m_MovePath, m_IsHallLayoutMode, m_HallScene.IsOutdoorHall());
            }
        }
    }

	/// <summary>
	/// Pushes the state to the hall lights and to the static flags, then forces the case area to
	/// reset. The cookie light runs only when the lights are off and isLightAnim is true.
	/// </summary>
	public void SwitchLightOn(bool bLightOn){
		Debug.Log("switch light "+(bLightOn?"on":"off"));
		isLightOn = bLightOn;
        m_HallScene.SwitchLightOff(!isLightOn, false);
		m_HallScene.SwitchCookieLight(!isLightOn && isLightAnim);
        LightProperty.enableLight = !isLightOn;
        ThingObject.isLightOff = !isLightOn;
        m_CaseArea.ForceResetWithLight(true);
		if(!isShowTips){
			PlayMusic(bLightOn);
		}
	}
	/// <summary>
	/// Stops the other source and starts this one only if it is not already playing, so repeated
	/// calls do not restart the track.
	/// </summary>
	private void PlayMusic(bool lightOn){
		if(lightOn){
			if(lightOffMusic != null && lightOffMusic.isPlaying){
				lightOffMusic.Stop();
			}
			if(lightOnMusic != null && lightOnMusic.isPlaying == false){
				lightOnMusic.Play();
			}
		}else{
			if(lightOnMusic != null && lightOnMusic.isPlaying){
				lightOnMusic.Stop();
			}
			if(lightOffMusic != null && lightOffMusic.isPlaying == false){
				lightOffMusic.Play();
			}
		}
	}
	/// <summary>
	/// Waits the delay, or one frame if there is none, then plays the music for the light state at
	/// that moment.
	/// </summary>
	IEnumerator DelayPlayMusic(float delayTime){
		if(delayTime > 0){
			yield return new WaitForSeconds (delayTime);
		}else {
			yield return null;
		}
		PlayMusic(isLightOn);
	}

	/// <summary>
	/// Has no effect while the lights are on.
	/// </summary>
	private void LightAnim(){
		if(!isLightOn){
			isLightAnim = !isLightAnim;
			m_HallScene.SwitchCookieLight(isLightAnim);
		}
	}

    /// <summary>
    /// Names without "http" anywhere in them are resolved under StreamingAssets/audio, and an
    /// extension is appended by platform. For example, "song" in the editor becomes
    /// streamingAssetsPath + "/audio/song.ogg". Empty names and "good" leave the stored URL
    /// unchanged.
    /// </summary>
    public void SetMusicName(string fileName, bool isLightOff = true)
    {
        if (!string.IsNullOrEmpty(fileName) && fileName != "good")
        {
            string fileUrl = string.Empty;
            if (fileName.IndexOf("http") < 0)
            {
                fileUrl = Application.streamingAssetsPath + "/audio/" + fileName;
            }
            else
            {
                fileUrl = fileName;
            }
            // .ogg on platforms up to WindowsEditor in enum order, .mp3 on all others.
            if (Application.platform <= RuntimePlatform.WindowsEditor)
            {
                fileUrl += ".ogg";
            }
            else
            {
                fileUrl += ".mp3";
            }
            if (isLightOff)
            {
                m_MusicLightOffUrl = fileUrl;
            }
            else
            {
                m_MusicLightOnUrl = fileUrl;
            }
        }
    }

    /// <summary>
    /// Loads the two tracks one after the other. Each clip is cleared before its download, so if
    /// the download fails that source is left with no clip.
    /// </summary>
    private IEnumerator LoadMusic()
    {
        if (lightOnMusic != null && m_MusicLightOnUrl.Length > 0)
        {
            lightOnMusic.clip = null;
            yield return MusicLightOnStartStream(m_MusicLightOnUrl);
        }
        if (lightOffMusic != null && m_MusicLightOffUrl.Length > 0)
        {
            lightOffMusic.clip = null;
            yield return MusicLightOffStartStream(m_MusicLightOffUrl);
        }
    }

    /// <summary>
    /// After a download error it only logs. On success it assigns the clip and plays it only if the
    /// lights are on at that moment.
    /// </summary>
    protected IEnumerator MusicLightOnStartStream(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log ("file open failed: " + url);
        }
        else if (www.isDone)
        {
            if (lightOnMusic != null)
            {
                lightOnMusic.clip = www.GetAudioClip();
                if (isLightOn == true) {
                    lightOnMusic.Play();
                }
            }
        }
    }

    /// <summary>
    /// Same as MusicLightOnStartStream, but it plays only while the lights are off.
    /// </summary>
    protected IEnumerator MusicLightOffStartStream(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log("file open failed: " + url);
        }
        else if (www.isDone)
        {
            if (lightOffMusic != null)
            {
                lightOffMusic.clip = www.GetAudioClip();
                if (isLightOn == false) {
                    lightOffMusic.Play();
                }
            }
        }
    }
}
