/*
 * Runs a walk-through of a decorated hall. On Start it finds the hall and case objects, places the
 * player at the hall camera anchor, and builds the IMGUI buttons, the minimap, the first-run tips
 * and an automatic camera tour. It then applies the first light state and streams the two music
 * tracks. Each frame, Update reads keys and HtcInput press flags, decides whether the player is
 * moving, steps the tips sequence and counts idle time toward the tour. The tour, the grow
 * animation, series switching and pause all lock the player the same way:
 * HtcInput.DisablePlayerMove, the joystick canvas and the minimap nodes. Each of them restores
 * these in its own end handler, while isLightOn, isShowTips and isPlayGrowAnimate decide which
 * AudioSource plays and when.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityStandardAssets.CrossPlatformInput;

public class diyScene : MonoBehaviour
{
	/// <summary>
	/// The light-off track plays while the lights are off and the light-on track while they are on.
	/// If either is left unassigned, Start looks it up by object name, and every use checks it for
	/// null.
	/// </summary>
	public AudioSource lightOffMusic;
	public AudioSource lightOnMusic;
	
	/// <summary>
	/// Optional. When null, the grow animation ends without a fade and ResumeGame skips its
	/// fade-in.
	/// </summary>
	public VRCameraFade m_CameraFade = null;
	/// <summary>
	/// True only between the end of a grow animation and the end of the fade-out it starts. This
	/// lets FadeFinished ignore the end of other fades, such as the fade-in that follows.
	/// </summary>
	private bool m_isWaitCameraFade = false;
	
	/// <summary>
	/// Either this flag or isOnlyLightOff makes GameInit start with the lights off.
	/// </summary>
	public bool LightOffAtStart;
	/// <summary>
	/// Replaces the light buttons with the tour button in OnGUI. Together with the hotel setting,
	/// it also blocks the light toggle input.
	/// </summary>
	public bool isOnlyLightOff;
	/// <summary>
	/// Written only by SwitchLightOn.
	/// </summary>
	private bool isLightOn;
	/// <summary>
	/// Together with m_IsHallLayoutMode, this turns on the minimap and hides the HUD tour button.
	/// </summary>
	public bool isHallMatchMode;
	
	/// <summary>
	/// test diy case id
	/// </summary>
	public string diyCaseId = string.Empty;
	/// <summary>
	/// InitMinimap copies these into the large and small minimap labels; the area, tables, height
	/// and pillar values each follow a fixed prefix.
	/// </summary>
	public string houseInfoName = string.Empty;
	public string houseInfoArea = string.Empty;
	public string houseInfoHeight = string.Empty;
	public string houseInfoTables = string.Empty;
	public string houseInfoPillars = string.Empty;
	
	/// <summary>
	/// hall scene
	/// </summary>
	SceneObject m_HallScene = null;
	WeddingAreaCase m_CaseArea = null;
	/// <summary>
	/// Set only by SetMovePathName. InitMinimap and InitTips read it during Start, so it must be
	/// set before Start to affect them.
	/// </summary>
	bool m_IsHallLayoutMode = false;
	
	/// <summary>
	/// The tour drives this root, and InitPlayerPosition places it at the hall anchor.
	/// </summary>
	GameObject playerRoot = null;
	/// <summary>
	/// The child the player actually moves, kept at a local offset under playerRoot.
	/// </summary>
	Transform playerController = null;
	/// <summary>
	/// Recomputed every frame from the input axes. It hides the HUD and resets or cancels the tour.
	/// </summary>
	bool m_IsPlayerMoving = false;
	
	/// <summary>
	/// Screens wider than this get larger HUD buttons, joysticks and minimap buttons, and never see
	/// the tips.
	/// </summary>
	const float BigScreenWidth = 1800;
	Texture2D guitexBack;
	Texture2D guitexLightOn;
	Texture2D guitexLightOff;
	Texture2D guitexLightRotate;
	Texture2D guitexAutoCamera;
	private GUIStyle guiStyle;
	/// <summary>
	/// Starts at 0, so the HUD fades in. OnGUI moves it between 0 and 1 by the frame's deltaTime on
	/// each call.
	/// </summary>
	private float hudHideAlpha = 0.0f;
	
	private bool isShowTips = false;
	/// <summary>
	/// Step 1 waits for NextTips with the move tip shown. Steps 2, 5 and 8 fade a tip out, and 3
	/// and 6 are short pauses. Steps 4 and 7 fade the next tip in and then wait for NextTips, and
	/// 10 fades the whole group. Step 0 means no sequence is running.
	/// </summary>
	private int tipsStep = 0;
	private float tipsAlpha = 0.0f;
	GameObject tipsGroup = null;
	/// <summary>
	/// Each tip renderer is faded together with its first child's renderer.
	/// </summary>
	CanvasRenderer crMove = null;
	CanvasRenderer crMoveChild = null;
	CanvasRenderer crRotate = null;
	CanvasRenderer crRotateChild = null;
	CanvasRenderer crAuto = null;
	CanvasRenderer crAutoChild = null;
	
	private MovePath m_MovePath;
	private Vector3 savePlayerPosition;
	private Quaternion savePlayerRotate;
	/// <summary>
	/// 0 is idle, 1 is start requested, 2 is playing (set by OnMovePathBegin) and 3 is stop
	/// requested. OnMovePathEnd returns it to 0.
	/// </summary>
	private int m_MovePathState = 0;
	/// <summary>
	/// Idle seconds counted toward starting the tour. The threshold on the next line defaults to 8
	/// and is replaced from PlayerPrefs in InitMovePath.
	/// </summary>
	private float m_MovePathWaitTime = 0.0f;
	private float m_MovePathWaitForTime = 8.0f;
	private TextAsset m_MovePathText = null;
	
	private string m_MovePathName = string.Empty;
	/// <summary>
	/// When true, or when m_MovePathText is set, the tour is loaded by name. Otherwise it is built
	/// from the case area anchors.
	/// </summary>
	private bool m_UseMovePathName = false;
	
	public bool isUseMovePath = true;
	/// <summary>
	/// Cleared the first time the player moves during the idle wait or interrupts a playing tour.
	/// After that the tour no longer starts by itself.
	/// </summary>
	public bool autoMovePathAtStart = true;
	
	/// <summary>
	/// minimap
	/// </summary>
	MipHallLayout m_SmallMipLayout = null;
	MipHallLayout m_LargeMipLayout = null;
	GameObject m_smalNode;
	GameObject m_largeNode;
	/// <summary>
	/// Sent with the table option message and shown by the minimap. SetTableInfo stores them
	/// without refreshing the map.
	/// </summary>
	int m_nowTables = 0;
	int m_maxTables = 0;
	
	CaseAniManageTime m_growAnimate = null;
	/// <summary>
	/// True while a grow animation or series switch holds the player. It hides the HUD, blocks the
	/// tour and holds music back.
	/// </summary>
	bool isPlayGrowAnimate = false; 
	HallAniManageTime m_hallGrowAnimate = null;
	/// <summary>
	/// Whether the cookie lights animate while the lights are off; LightAnim toggles it.
	/// </summary>
	bool isLightAnim = true;
	
	/// <summary>
	/// Empty means LoadMusic leaves that AudioSource's existing clip in place.
	/// </summary>
	string m_MusicLightOnUrl = string.Empty;
	string m_MusicLightOffUrl = string.Empty;
	
	void Awake()
	{
		// Awake runs before any Start, so the global mode is set before other objects initialize.
		MyGlobal.gameMode = MyGlobal.GameMode.Game;
		
		Debug.Log("---- screen size: " + Screen.width + " / " + Screen.height);
	}
	
	// Use this for initialization
	void Start()
	{
		// The scene must contain objects named WsHall and WaCase with these components; otherwise
		// these lookups throw and initialization stops.
		m_HallScene = GameObject.Find("WsHall").GetComponent<SceneObject>();
		m_CaseArea = GameObject.Find("WaCase").GetComponent<WeddingAreaCase>();
		GameObject growTester = GameObject.Find("GrowAnimate");
		// Both animation components sit on the same GrowAnimate object. OnDestroy undoes this
		// series event registration using the same key.
		if (growTester) {
			m_growAnimate = GameObject.Find("GrowAnimate").GetComponent<CaseAniManageTime>();
			m_hallGrowAnimate = GameObject.Find("GrowAnimate").GetComponent<HallAniManageTime>();
			m_growAnimate.RegisterAniEvent(OnSeriesAniEvent, "loaderdiy");
		}
		
		// find sound objects
		if (!lightOffMusic) {
			GameObject go = GameObject.Find("LightOffMusic");
			if (go != null) {
				lightOffMusic = go.GetComponent<AudioSource>();
			}
		}
		if (!lightOnMusic) {
			GameObject go = GameObject.Find("LightOnMusic");
			if (go != null) {
				lightOnMusic = go.GetComponent<AudioSource>();
			}
		}
		
		// GameInit runs before music loading, so isLightOn is already decided when the streamed
		// clips arrive and decide whether to play.
		GameInit();
		
		Debug.Log("platform: " + Application.platform);
		SDK.ActivateButton0("loaded");
		// LoadMusic reads the URL fields as it runs, so a URL assigned after it has been checked
		// is never loaded.
		StartCoroutine(LoadMusic());
	}
	
	void OnDestroy()
	{
		// Matches the registration in Start, so the animation component holds no callback into a
		// destroyed object.
		if (m_growAnimate != null) {
			m_growAnimate.UnregisterAniEvent(OnSeriesAniEvent, "loaderdiy");
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// The cookie lights advance only while the lights are off and their animation is enabled.
		if (!isLightOn && isLightAnim) {
			m_HallScene.CookieLightUpdate();
		}

		// Keys and HtcInput presses are read only on platforms whose enum value is at or below
		// WindowsEditor. The movement, tips and tour checks below run on every platform.
		if (Application.platform <= RuntimePlatform.WindowsEditor) {
			if (!isLightOn) {
				if (Input.GetButtonUp("Fire3") || Input.GetKeyUp(KeyCode.O) ) {
					LightAnim();
				}
			}
			// The light toggle is blocked only when both the hotel setting and isOnlyLightOff are
			// set.
			if (Input.GetButtonUp("Fire2") || HtcInput.pressLight) {
				if (!MySettings.IsHaloHotel || !isOnlyLightOff) {
					SwitchLightOn(!isLightOn);
				}
			}
			if (Input.GetKeyUp(KeyCode.R) || HtcInput.pressReset) {
				ResetPlayer();
			}
			if (Input.GetButtonUp("Cancel") || HtcInput.pressBack) {
				GameExit();
			}
			if (isShowTips && Input.GetKeyUp(KeyCode.Space)) {
				NextTips();
			}
			// P plays the tour when it is not playing and stops it otherwise, stopping the
			// light-off music first.
			if (isUseMovePath && m_MovePath && Input.GetKeyUp(KeyCode.P)) {
				MovePathToPlay(!m_MovePath.IsPlaying, true);
			}

			// Test path: hides the sign area, the stage beam lights and a named LED child of the
			// stage, then replays the grow animation.
			if (GrowThingManager.Instance.HasGrowThing && Input.GetKeyDown(KeyCode.M)) {
				WeddingArea signArea = m_CaseArea.GetArea(WeddingAreaType.Sign, false);
				signArea.gameObject.SetActive(false);
				WeddingArea stageArea = m_CaseArea.GetArea(WeddingAreaType.Stage, true);				
				BeamLightGroup[] lightGroups = stageArea.transform.GetComponentsInChildren<BeamLightGroup>();
				foreach (BeamLightGroup one in lightGroups) {
					one.gameObject.SetActive(false);
				}
				Transform stageLED = stageArea.transform.Find("婚礼秀LED屏");
				if (stageLED != null) {
					stageLED.gameObject.SetActive(false);
				}
				InitGrowAnimate(true);
			}
			
			// Clears the HtcInput press flags after every one of them has been read this frame.
			HtcInput.ClearAllPress();
		}
		
		// Movement is computed before the tips and tour checks because both use it.
		m_IsPlayerMoving = CheckPlayerMoving();
		if (isShowTips) {
			UpdateTips();
		}
		if (isUseMovePath) {
			CheckMovePath();
		}
	}
	
	void OnGUI()
	{
		// OnGUI can run more than once per frame, and each call moves the alpha by the frame's
		// deltaTime. From 1 at 60 calls a second, the alpha reaches the 0.01 threshold in about a
		// second, after which no buttons are drawn.
		float deltaSec = Time.deltaTime;
		bool hideHUD = false;
		// Movement, tips, a grow animation or a tour in any non-idle state hides the HUD.
		if (m_IsPlayerMoving || isShowTips || isPlayGrowAnimate || m_MovePathState > 0) {
			if (hudHideAlpha > 0.01f) {
				hudHideAlpha -= deltaSec;
				if (hudHideAlpha < 0.0f) {
					hudHideAlpha = 0.0f;
				}
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, hudHideAlpha);
			} else {
				hideHUD = true;
			}
		} else {
			if (hudHideAlpha < 0.99f) {
				hudHideAlpha += deltaSec;
				if (hudHideAlpha > 1) {
					hudHideAlpha = 1.0f;
				}
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, hudHideAlpha);
			}
		}
		
		if (!hideHUD) {
			// Buttons are 180 pixels on screens wider than 1800 and 120 otherwise. On a 1920-wide
			// screen the back button's left edge is 0.2*1920-180 = 204.
			float unit = (Screen.width > BigScreenWidth) ? 180.0f : 120.0f;
			// With the lights on, only the off button shows. With the lights off, the on button
			// shows with the cookie animation button 160 pixels below it.
			if (!isOnlyLightOff) {
				if (isLightOn) {
					if (GUI.Button(new Rect(Screen.width * 0.8f - 64.0f, Screen.height * 0.2f - 128.0f, 256, 256), guitexLightOff, guiStyle)) {
						SwitchLightOn(false);
					}
				} else {
					if (GUI.Button(new Rect(Screen.width * 0.8f - 64.0f, Screen.height * 0.2f - 128.0f, 256, 256), guitexLightOn, guiStyle)) {
						SwitchLightOn(true);
					}
					if (GUI.Button(new Rect(Screen.width * 0.8f - 64.0f, Screen.height * 0.2f + 32.0f, 256, 256), guitexLightRotate, guiStyle)) {
						LightAnim();
					}
				}
			} else {
				// The tour button is hidden while the minimap is in use (hall match plus layout
				// mode), except with the hotel setting.
				if (!isHallMatchMode || !m_IsHallLayoutMode || MySettings.IsHaloHotel) {
					if (isUseMovePath && m_MovePath) {
						if (GUI.Button(new Rect(Screen.width * 0.8f, Screen.height * 0.2f - unit * 0.5f, unit, unit), guitexAutoCamera, guiStyle)) {
							MovePathToPlay(!m_MovePath.IsPlaying, true);
						}
					}
				}
			}
			
			if (GUI.Button(new Rect(Screen.width * 0.2f - unit, Screen.height * 0.2f - unit * 0.5f, unit, unit), guitexBack, guiStyle)) {
				GameExit();
			}
		}
	}
	
	void GameInit()
	{
		// Uses the object tagged Player. FPSController is preferred, and FPSController PC is used
		// when FPSController is inactive.
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player) {
			playerRoot = player;
			playerController = player.transform.Find("FPSController");
			if (!playerController.gameObject.activeSelf) {
				playerController = player.transform.Find("FPSController PC");
			}
			
			// The root is placed before the controller gets its local offset.
			InitPlayerPosition();
			ResetPlayer();
			
			if (MySettings.IsHaloHotel) {
				if (playerController && Screen.height > 1380) {
					HtcInput.SlowPlayerRotate = true;
				}
			}
			if (MySettings.IsHaloVR) {
				playerController.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().WalkSpeed = 1.5f;
			}
		}
		
		// Order matters. InitMinimap needs playerController, InitTips reads m_IsHallLayoutMode,
		// and InitMovePath needs playerRoot. The light switch comes last so it sees isShowTips and
		// isPlayGrowAnimate and holds music back while either is set.
		InitUI();
		InitMinimap();
		InitTips();
		InitMovePath();

		InitGrowAnimate();
		
		if (LightOffAtStart || isOnlyLightOff) {
			SwitchLightOn(false);
		} else {
			SwitchLightOn(true);
		}
	}
	
	void InitPlayerPosition()
	{
		if (playerRoot) {
			// Takes the hall area anchor, forces its height to 0 and applies its Euler rotation to
			// the root. ResetPlayer sets the controller's offset separately.
			AnchorObject anchor = m_CaseArea.GetArea(WeddingAreaType.Hall, false).cameraAnchor;
			Vector3 APosition = anchor.position;
			APosition.y = 0.0f;
			playerRoot.transform.position = APosition;
			playerRoot.transform.rotation = Quaternion.Euler(anchor.rotation);
		}
	}
	
	/// <summary>
	/// The zero offset is used while a tour drives the root; otherwise the controller sits one unit
	/// above the root. Both cases clear the local rotation.
	/// </summary>
	void ResetPlayer(bool bZero = false)
	{
		if (playerController) {
			if (bZero) {
				playerController.localPosition = Vector3.zero;
			} else {
				playerController.localPosition = new Vector3(0, 1, 0);
			}
			playerController.localRotation = Quaternion.identity;
		}
	}
	
	void InitUI()
	{
		guiStyle = new GUIStyle();
		// Each texture loads from Resources; if the resource is missing, the cast leaves the field
		// null.
		guitexBack = Resources.Load("ui/back", typeof(Texture2D)) as Texture2D;
		guitexLightOn = Resources.Load("ui/lighton", typeof(Texture2D)) as Texture2D;
		guitexLightOff = Resources.Load("ui/lightoff", typeof(Texture2D)) as Texture2D;
		guitexLightRotate = Resources.Load("ui/anim", typeof(Texture2D)) as Texture2D;
		guitexAutoCamera = Resources.Load("ui/autocamera", typeof(Texture2D)) as Texture2D;

		GameObject joystickObject = GameObject.Find("MobileSingleStickControl/MobileJoystick");
		GameObject joystickObjectR = GameObject.Find("MobileSingleStickControl/MobileJoystickRight");
		// On wide screens both joysticks grow 1.5 times and move 30 units apart, and ResetStartPos
		// is called after the move.
		if (Screen.width > BigScreenWidth && joystickObject && joystickObjectR) {
			Vector3 joystickScale = new Vector3(1.5f, 1.5f, 1);
			Vector3 position = joystickObject.transform.localPosition;
			Vector3 positionR = joystickObjectR.transform.localPosition;
			
			position.x -= 30;
			positionR.x += 30;
			
			joystickObject.transform.localScale = joystickScale;
			joystickObject.transform.localPosition = position;
			joystickObjectR.transform.localScale = joystickScale;
			joystickObjectR.transform.localPosition = positionR;
			
			joystickObject.GetComponent<UnityStandardAssets.CrossPlatformInput.Joystick>().ResetStartPos();
			joystickObjectR.GetComponent<UnityStandardAssets.CrossPlatformInput.Joystick>().ResetStartPos();
		}
	}
	
	private bool CheckPlayerMoving()
	{
		bool moving = false;
		float mv = CrossPlatformInputManager.GetAxis("Horizontal");
		float mh = CrossPlatformInputManager.GetAxis("Vertical");
		float rv = CrossPlatformInputManager.GetAxis("Mouse X");
		float rh = CrossPlatformInputManager.GetAxis("Mouse Y");
		// Any of the two move axes or the two look axes beyond 0.01 counts as moving, so just
		// looking around also resets the tour timer and hides the HUD.
		if ((System.Math.Abs(mv) > 0.01f) || (System.Math.Abs(mh) > 0.01f)
			|| (System.Math.Abs(rv) > 0.01f) || (System.Math.Abs(rh) > 0.01f) ) {
			moving = true;
		}
		return moving;
	}
	
	private void GameExit()
	{
		// A tour in progress has blocked movement and hidden the joystick, so both are restored
		// before leaving.
		if (m_MovePathState > 0) {
			HtcInput.DisablePlayerMove = false;
			GameObject joystickControl = GameObject.Find("MobileSingleStickControl");
			if (joystickControl) {
				Canvas canvas = joystickControl.GetComponent<Canvas>();
				if (canvas) {
					canvas.enabled = true;
				}
			}
		}
		StartCoroutine(delayToBack());
	}
	
	IEnumerator delayToBack(float delayTime = 0.0f)
	{
		// Waits the optional delay and then one more frame before sending the back message through
		// SDK.ActivateButton0.
		if (delayTime > 0.01f) {
			yield return new WaitForSeconds(delayTime);
		}
		yield return null;
		
		SDK.ActivateButton0("back");
	}
	
	IEnumerator SwitchVRMode(bool isOn)
	{
		yield return null;
	}
	
	void SetPlayerWithVRMode()
	{
	}
	
	public void PauseGame()
	{
		// Pause stops both tracks, blocks input and deactivates the controller object; ResumeGame
		// reverses each of these.
		if (lightOffMusic != null && lightOffMusic.isPlaying) lightOffMusic.Stop();
		if (lightOnMusic != null && lightOnMusic.isPlaying) lightOnMusic.Stop();
		
		// Only a playing tour is stopped. A start or stop already requested (states 1 and 3) is
		// left as it is.
		if (m_MovePathState == 2) {
			MovePathToPlay(false, false);
		}
		
		HtcInput.DisablePlayerMove = true;
		playerController.gameObject.SetActive(false);
		GameObject joystickControl = GameObject.Find("MobileSingleStickControl");
		if (joystickControl) {
			Canvas canvas = joystickControl.GetComponent<Canvas>();
			if (canvas) {
				canvas.enabled = false;
			}
		}
	}
	
	public void ResumeGame()
	{
		// On resume the player goes back to the hall anchor.
		InitPlayerPosition();
		ResetPlayer();
		
		HtcInput.DisablePlayerMove = false;
		playerController.gameObject.SetActive(true);
		GameObject joystickControl = GameObject.Find("MobileSingleStickControl");
		if (joystickControl) {
			Canvas canvas = joystickControl.GetComponent<Canvas>();
			if (canvas) {
				canvas.enabled = true;
			}
		}
		
		// Hall growth is switched off before trying the grow animation. If none starts, music and
		// the fade-in happen here; otherwise the animation's end handlers do both.
		GrowHallManager.Instance.EnableGrow = false;
		if (!InitGrowAnimate()) {
			PlayMusic(isLightOn);
			if (m_CameraFade != null) {
				m_CameraFade.FadeIn(1.0f, false);
			}
		}
	}
	
	void InitMinimap()
	{
		// Both nodes must exist under Canvas. The map is built only in hall match plus layout mode
		// outside the hotel and VR settings. Otherwise both nodes are hidden and m_SmallMipLayout
		// stays null, which the grow and tour handlers check before touching the nodes.
		m_smalNode = transform.Find("Canvas/SmallMap").gameObject;
		m_largeNode = transform.Find("Canvas/Largemap").gameObject;
		if (isHallMatchMode && m_IsHallLayoutMode && !MySettings.IsHaloHotel && !MySettings.IsHaloVR) {
			Text infoName = m_largeNode.transform.Find("HallName").GetComponent<Text>();
			infoName.text = houseInfoName;
			Text infoArea = m_largeNode.transform.Find("HallInfo/InfoArea").GetComponent<Text>();
			infoArea.text = "面积：" + houseInfoArea;
			Text infoTables = m_largeNode.transform.Find("HallInfo/InfoTables").GetComponent<Text>();
			infoTables.text = "桌数：" + houseInfoTables;
			Text infoHeight = m_largeNode.transform.Find("HallInfo/InfoHeight").GetComponent<Text>();
			infoHeight.text = "层高：" + houseInfoHeight;
			Text infoPillars = m_largeNode.transform.Find("HallInfo/InfoPillars").GetComponent<Text>();
			infoPillars.text = "立柱：" + houseInfoPillars;
			
			Transform mipRoot = transform.Find("Canvas/Largemap/MipArea/MipRoot");
			if (mipRoot) {
				m_LargeMipLayout = mipRoot.GetComponent<MipHallLayout>();
				m_LargeMipLayout.SetPlayer(playerController.gameObject);
			}
			
			Text smallName = m_smalNode.transform.Find("BackNode/HallName").GetComponent<Text>();
			smallName.text = houseInfoName;
			Transform smallRoot = transform.Find("Canvas/SmallMap/BackNode/MipArea/MipRoot");
			if (smallRoot) {
				m_SmallMipLayout = smallRoot.GetComponent<MipHallLayout>();
				m_SmallMipLayout.SetPlayer(playerController.gameObject);
			}
			
			Button btnLarge = m_largeNode.GetComponent<Button>();
			// Removing before adding keeps a single listener if this runs again.
			btnLarge.onClick.RemoveListener(OnChangeSmallMipMap);
			btnLarge.onClick.AddListener(OnChangeSmallMipMap);
			
			// Clicking the small map's area opens the large map, and clicking the large node
			// closes it.
			Button btnSmall = m_SmallMipLayout.mipAreaRect.GetComponent<Button>();
			btnSmall.onClick.RemoveListener(OnChangeLargeMipMap);
			btnSmall.onClick.AddListener(OnChangeLargeMipMap);
			
			Button btnTask = m_smalNode.transform.Find("InputTables").GetComponent<Button>();
			btnTask.onClick.RemoveListener(OnMipInputTables);
			btnTask.onClick.AddListener(OnMipInputTables);

			Button btnCase = m_smalNode.transform.Find("SwitchCase").GetComponent<Button>();
			btnCase.onClick.RemoveListener(OnMipSwitchCase);
			btnCase.onClick.AddListener(OnMipSwitchCase);

			Button btnAuto = m_smalNode.transform.Find("AutoMove").GetComponent<Button>();
			btnAuto.onClick.RemoveListener(OnMipAutoMove);
			btnAuto.onClick.AddListener(OnMipAutoMove);
			
			// Screens wider than 2200 get doubled buttons with the side buttons moved 7 units
			// outward. Screens from 1800 to 2200 get 1.5 times and 3 units.
			if (Screen.width > BigScreenWidth) {
				Vector3 scaleBig = new Vector3(1.5f, 1.5f, 1);
				Vector3 posTask = btnTask.transform.localPosition;
				Vector3 posAuto = btnAuto.transform.localPosition;
				if (Screen.width > 2200) {
					scaleBig.x = 2.0f;
					scaleBig.y = 2.0f;
					posTask.x -= 7;
					posAuto.x += 7;
				} else {
					posTask.x -= 3;
					posAuto.x += 3;
				}
				btnTask.transform.localPosition = posTask;
				btnTask.transform.localScale = scaleBig;
				btnCase.transform.localScale = scaleBig;
				btnAuto.transform.localPosition = posAuto;
				btnAuto.transform.localScale = scaleBig;
			}
			
			// The small map shows first.
			OnChangeSmallMipMap();
			ResetMipmapArea();
		} else {
			m_largeNode.SetActive(false);
			m_smalNode.SetActive(false);
		}
	}
	
	public void OnChangeSmallMipMap()
	{
		m_largeNode.SetActive(false);
		m_smalNode.SetActive(true);
		// The right joystick image is shown with the small map and hidden with the large one.
		m_SmallMipLayout.ShowMipImage(m_nowTables, true);
		GameObject joystickObjectR = GameObject.Find("MobileSingleStickControl/MobileJoystickRight");
		if (joystickObjectR) {
			Image jImage = joystickObjectR.GetComponent<Image>();
			if (jImage) {
				jImage.enabled = true;
			}
		}
	}
	
	public void OnChangeLargeMipMap()
	{
		m_largeNode.SetActive(true);
		m_smalNode.SetActive(false);
		m_LargeMipLayout.ShowMipImage(m_nowTables, false);
		GameObject joystickObjectR = GameObject.Find("MobileSingleStickControl/MobileJoystickRight");
		if (joystickObjectR) {
			Image jImage = joystickObjectR.GetComponent<Image>();
			if (jImage) {
				jImage.enabled = false;
			}
		}
	}
	
	public void OnMipInputTables()
	{
		// Ignored while a tour start or stop is pending. With 12 of 30 tables the message reads
		// tableoption:now=12|max=30.
		if (m_MovePathState != 1 && m_MovePathState != 3) {
			SDK.ActivateButton0("tableoption:now=" + m_nowTables + "|max=" + m_maxTables);
		}
	}
	
	public void OnMipSwitchCase()
	{
		if (m_MovePathState != 1 && m_MovePathState != 3) {
			SDK.ActivateButton0("caseoption");
		}
	}
	
	public void OnMipAutoMove()
	{
		// Toggles the tour the same way the P key does. It needs m_MovePath to be set.
		MovePathToPlay(!m_MovePath.IsPlaying, true);
	}
	
	public void SetTableInfo(int nowTables, int maxTables)
	{
		m_nowTables = nowTables;
		m_maxTables = maxTables;
	}
	
	public void ResetMipmapArea()
	{
		// Each of the three optional areas shows on the small map only when its selection setting
		// equals 1.
		m_SmallMipLayout.ShowWelcomeArea(MySettings.diySelectWelcome == 1, WeddingAreaType.Welcome);
		m_SmallMipLayout.ShowWelcomeArea(MySettings.diySelectSign == 1, WeddingAreaType.Sign);
		m_SmallMipLayout.ShowWelcomeArea(MySettings.diySelectFood == 1, WeddingAreaType.Food);
	}
	
	void InitTips()
	{
		isShowTips = false;
		tipsStep = 0;
		// Alpha starts at 1 so the first tip shows fully.
		tipsAlpha = 1.0f;
		
		// 仅移动平台弹出，3D大厅不弹出，内置大厅弹出
		if (Application.platform >= RuntimePlatform.WindowsEditor && Screen.width < BigScreenWidth && !m_IsHallLayoutMode) {
			int isTipsDone = PlayerPrefs.GetInt("tipsdone", 0);
			if (isTipsDone == 0) {
				isShowTips = true;
				PlayerPrefs.SetInt("tipsdone", 1);
			}
		}
		
		if (isShowTips) {
			Transform tipsTransform = this.transform.Find("Canvas/TipGroup");
			if (tipsTransform) {
				tipsGroup = tipsTransform.gameObject;
				tipsGroup.SetActive(true);
				// Step 1 shows the move tip at full opacity. The rotate and auto tips start
				// transparent and fade in later.
				tipsStep = 1;
				Transform tipTransMove = tipsTransform.Find("TipMove");
				Transform tipTransRotate = tipsTransform.Find("TipRotate");
				Transform tipTransAuto = tipsTransform.Find("TipAuto");
				if (tipTransMove) {
					crMove = tipTransMove.gameObject.GetComponent<CanvasRenderer>();
					Transform childMove = tipTransMove.GetChild(0);
					if (childMove) {
						crMoveChild = childMove.gameObject.GetComponent<CanvasRenderer>();
					}
				}
				if (tipTransRotate) {
					crRotate = tipTransRotate.gameObject.GetComponent<CanvasRenderer>();
					Transform childRotate = tipTransRotate.GetChild(0);
					if (childRotate) {
						crRotateChild = childRotate.gameObject.GetComponent<CanvasRenderer>();
						crRotateChild.SetColor(new Color(1, 1, 1, 0));
						crRotate.SetColor(new Color(1, 1, 1, 0));
					}
				}
				if (tipTransAuto) {
					crAuto = tipTransAuto.gameObject.GetComponent<CanvasRenderer>();
					Transform childRotate = tipTransAuto.GetChild(0);
					if (childRotate) {
						crAutoChild = childRotate.gameObject.GetComponent<CanvasRenderer>();
						crAutoChild.SetColor(new Color(1, 1, 1, 0));
						crAuto.SetColor(new Color(1, 1, 1, 0));
					}
				}
			} else {
				// Without a TipGroup under Canvas, no tips run.
				isShowTips = false;
			}
		}
	}
	
	void CloseTips()
	{
		isShowTips = false;
		if (tipsGroup) {
			tipsGroup.gameObject.SetActive(false);
		}
		// Starts the music that SwitchLightOn held back while the tips were showing.
		PlayMusic(isLightOn);
	}
	
	void UpdateTips()
	{
		// Fades run at twice deltaTime per frame, so a full fade from 1 to 0 takes about half a
		// second.
		float tipsFade = Time.deltaTime * 2;
		if (isShowTips) {
			if (tipsStep == 2) {
				if (tipsAlpha > 0.01f) {
					tipsAlpha -= tipsFade;
					if (tipsAlpha < 0.0f) {
						tipsAlpha = 0.0f;
					}
					if (crMove && crMoveChild) {
						crMove.SetColor(new Color(1, 1, 1, tipsAlpha));
						crMoveChild.SetColor(new Color(1, 1, 1, tipsAlpha));
					}
				} else {
					tipsStep = 3;
					tipsAlpha = 1.0f;
				}
			} else if (tipsStep == 3) {
				if (tipsAlpha > 0.01f) {
					tipsAlpha -= tipsFade;
					if (tipsAlpha < 0.0f) {
						tipsAlpha = 0.0f;
					}
				} else {
					tipsStep = 4;
					tipsAlpha = 0.0f;
				}
			} else if (tipsStep == 4) {
				if (tipsAlpha < 0.99f) {
					tipsAlpha += tipsFade;
					if (tipsAlpha > 1.0f) {
						tipsAlpha = 1.0f;
					}
					if (crRotate && crRotateChild) {
						crRotate.SetColor(new Color(1, 1, 1, tipsAlpha));
						crRotateChild.SetColor(new Color(1, 1, 1, tipsAlpha));
					}
				}
			} else if (tipsStep == 5) {
				if (tipsAlpha > 0.01f) {
					tipsAlpha -= tipsFade;
					if (tipsAlpha < 0.0f) {
						tipsAlpha = 0.0f;
					}
					if (crRotate && crRotateChild) {
						crRotate.SetColor(new Color(1, 1, 1, tipsAlpha));
						crRotateChild.SetColor(new Color(1, 1, 1, tipsAlpha));
					}
				} else {
					tipsStep = 6;
					tipsAlpha = 1.0f;
				}
			} else if (tipsStep == 6) {
				if (tipsAlpha > 0.01f) {
					tipsAlpha -= tipsFade;
					if (tipsAlpha < 0.0f) {
						tipsAlpha = 0.0f;
					}
				} else {
					tipsStep = 7;
					tipsAlpha = 0.0f;
				}
			} else if (tipsStep == 7) {
				if (tipsAlpha < 0.99f) {
					tipsAlpha += tipsFade;
					if (tipsAlpha > 1.0f) {
						tipsAlpha = 1.0f;
					}
					if (crAuto && crAutoChild) {
						crAuto.SetColor(new Color(1, 1, 1, tipsAlpha));
						crAutoChild.SetColor(new Color(1, 1, 1, tipsAlpha));
					}
				}
			} else if (tipsStep == 8) {
				if (tipsAlpha > 0.01f) {
					tipsAlpha -= tipsFade;
					if (tipsAlpha < 0.0f) {
						tipsAlpha = 0.0f;
					}
					if (crAuto && crAutoChild) {
						crAuto.SetColor(new Color(1, 1, 1, tipsAlpha));
						crAutoChild.SetColor(new Color(1, 1, 1, tipsAlpha));
					}
				} else {
					// Step 9 is skipped. Step 10 fades the group's own CanvasRenderer and then
					// closes the tips.
					tipsStep = 10;
					tipsAlpha = 1.0f;
				}
			} else if (tipsStep == 10) {
				if (tipsAlpha > 0.01f) {
					tipsAlpha -= tipsFade;
					if (tipsAlpha < 0.0f) {
						tipsAlpha = 0.0f;
					}
					CanvasRenderer crGroup = tipsGroup.GetComponent<CanvasRenderer>();
					crGroup.SetColor(new Color(1, 1, 1, tipsAlpha));
				} else {
					CloseTips();
				}
			}
		}
	}
	
	public void NextTips()
	{
		// Advances only from the holding steps 1, 4 and 7, each time starting a fade-out from full
		// opacity, and closes the tips from step 0. Calls made during fades are ignored.
		if (tipsStep == 1) {
			tipsStep = 2;
			tipsAlpha = 1.0f;
		} else if (tipsStep == 4) {
			tipsStep = 5;
			tipsAlpha = 1.0f;
		} else if (tipsStep == 7) {
			tipsStep = 8;
			tipsAlpha = 1.0f;
		} else if (tipsStep == 0) {
			CloseTips();
		}
	}
	
	public bool InitGrowAnimate(bool forTest = false)
	{
		// 同编辑器先播宴会厅再播方案的生长（方案生长关闭时都不播），播放中锁定玩家，结束淡出淡入后恢复
		if (m_growAnimate == null || !GrowThingManager.Instance.EnableGrow
			|| (!GrowHallManager.Instance.HasGrowHall && !GrowThingManager.Instance.HasGrowThing)) {
			return false;
		}
		OnGrowAnimateBegin();
		if (m_CameraFade != null) {
			// Removing before adding keeps FadeFinished subscribed once across repeated calls.
			m_CameraFade.OnFadeComplete -= FadeFinished;
			m_CameraFade.OnFadeComplete += FadeFinished;
		}
		HallCaseAniManage.Instance.PlayCaseHallAni(m_growAnimate, m_hallGrowAnimate);
		// The end of playback leads to a fade-out and then OnGrowAnimateEnd.
		HallCaseAniManage.Instance.OnPlayEnd += OnGrowPlayEnd;
		return true;
	}
	
	private void OnGrowAnimateBegin()
	{
		// Straightens the camera, blocks movement, disables the first-person controller, and hides
		// the joystick canvas and both map nodes. OnGrowAnimateEndNoFade reverses each of these
		// steps.
		isPlayGrowAnimate = true;
		Camera.main.gameObject.transform.localRotation = Quaternion.identity;
		HtcInput.DisablePlayerMove = true;
		playerController.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().enabled = false;
		GameObject joystickControl = GameObject.Find("MobileSingleStickControl");
		if (joystickControl) {
			Canvas canvas = joystickControl.GetComponent<Canvas>();
			if (canvas) {
				canvas.enabled = false;
			}
		}
		if (m_SmallMipLayout) {
			m_largeNode.SetActive(false);
			m_smalNode.SetActive(false);
		}
	}
	
	private void OnGrowAnimateEnd()
	{
		// Unlocks the player, then fades back in after the fade-out started by OnGrowPlayEnd.
		OnGrowAnimateEndNoFade();
		if (m_CameraFade != null) {
			m_CameraFade.FadeIn(1.0f, false);
		}
	}
	
	private void OnGrowAnimateEndNoFade()
	{
		isPlayGrowAnimate = false;
		HtcInput.DisablePlayerMove = false;
		playerController.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().enabled = true;
		GameObject joystickControl = GameObject.Find("MobileSingleStickControl");
		if (joystickControl) {
			Canvas canvas = joystickControl.GetComponent<Canvas>();
			if (canvas) {
				canvas.enabled = true;
			}
		}
		if (m_SmallMipLayout) {
			OnChangeSmallMipMap();
		}
		// SwitchLightOn kept the cookie lights off during the animation, so they are restored
		// here.
		if (!isLightOn) {
			m_HallScene.SwitchCookieLight(isLightAnim);
		}
		PlayMusic(isLightOn);
		// When only the hall grew, all case areas are shown at once.
		if (GrowHallManager.Instance.HasGrowHall && !GrowThingManager.Instance.HasGrowThing) {
			GrowThingManager.Instance.ShowAllArea(false, true);
		}
	}
	
	private void OnGrowPlayEnd()
	{
		HBLog.Info("== grow animate end");
		// Fades out for 1 second; FadeFinished then runs OnGrowAnimateEnd, which fades back in.
		// Without a camera fade, or when a fade-out is already awaited, the animation ends
		// immediately.
		if (m_CameraFade != null && !m_isWaitCameraFade) {
			m_isWaitCameraFade = true;
			m_CameraFade.FadeOut(1.0f, false);
		} else {
			m_isWaitCameraFade = true;
			FadeFinished();
		}
	}
	
	void FadeFinished()
	{
		// Runs the end only once per awaited fade-out.
		if (m_isWaitCameraFade) {
			m_isWaitCameraFade = false;
			OnGrowAnimateEnd();
		}
	}
	
	/// <summary>
	/// Kept between the camera move and the animation callback.
	/// </summary>
	private WeddingSeriesType m_nextSeries;
	private WeddingArea m_growAniArea = null;
	public void SwitchCaseSeriesWithAni(WeddingSeriesType nextSeries, bool moveCamera)
	{
		// Resets the tour idle timer, locks the player and moves to the area closest to the camera
		// for the next series. The actual switch happens in OnSeriesMoveCameraEnd.
		m_MovePathWaitTime = 0.0f;
		m_nextSeries = nextSeries;
		OnGrowAnimateBegin();
		ToMoveCameraClosestArea(moveCamera, nextSeries);
	}
	
	private void ToMoveCameraClosestArea(bool moveCamera, WeddingSeriesType nextSeries)
	{
		m_growAniArea = m_CaseArea.FindClosestCameraArea(true, nextSeries);
		AnchorObject anchor = m_growAniArea.cameraAnchor;
		if (moveCamera) {
			Transform cameraTransform = Camera.main.transform;
			float distance = Vector3.Distance(cameraTransform.position, anchor.position);
			float angle = Quaternion.Angle(Quaternion.Euler(anchor.rotation), cameraTransform.rotation);
			// The duration is 0.08 s per unit of distance or 0.8 s per 90 degrees, whichever is
			// larger, clamped to 0.2-0.8 s. For example, 5 units and 45 degrees both give 0.4 s,
			// and 20 units gives 1.6, clamped to 0.8.
			float tweenA = distance * 0.8f / 10.0f;
			float tweenR = angle * 0.8f / 90.0f;
			float tween = Mathf.Clamp(Mathf.Max(tweenA, tweenR), 0.2f, 0.8f);
			playerController.DOMove(anchor.position, tween, false);
			// The rotation runs 0.1 s longer than the move, so its completion callback fires after
			// both have finished.
			playerController.DORotate(anchor.rotation, tween + 0.1f).OnComplete(OnSeriesMoveCameraEnd);
			cameraTransform.localRotation = Quaternion.identity;
			
			HtcInput.ResetPlayerCamera = true;
		} else {
			OnSeriesMoveCameraEnd();
		}
	}
	
	private void OnSeriesMoveCameraEnd()
	{
		// With grow things and an animation component, the case animation performs the switch and
		// reports back through OnSeriesAniEvent. Otherwise the series switches at once. Either way
		// the player is unlocked without a fade.
		WeddingSeriesType curSeries = m_CaseArea.currentSeries;
		if (curSeries != m_nextSeries) {
			if (GrowThingManager.Instance.HasGrowThing && m_growAnimate != null) {
				m_growAnimate.OnSetAnimat(m_growAniArea, (int)curSeries, (int)m_nextSeries);
			} else {
				m_CaseArea.SwitchCaseSeries(m_nextSeries);
				OnGrowAnimateEndNoFade();
			}
		} else {
			OnGrowAnimateEndNoFade();
		}
	}
	
	private void OnSeriesAniEvent(int aniState, int nextSeries)
	{
		// The series switches partway through the animation. At the end, the player is unlocked
		// 0.1 s later through Invoke by method name, so renaming OnGrowAnimateEndNoFade breaks
		// this call.
		if (aniState == (int)CaseAniManageTime.AnimationType.AnimationChangeSeries) {
			m_CaseArea.SwitchCaseSeries((WeddingSeriesType)nextSeries);
		} else if (aniState == (int)CaseAniManageTime.AnimationType.AnimationEnd) {
			Invoke("OnGrowAnimateEndNoFade", 0.1f);
		}
	}
	
	public void SetMovePathName(string name, bool usePathName, TextAsset pathAsset, bool IsHallLayout)
	{
		// Stores the tour source and layout mode. If the tour component already exists, the path
		// is rebuilt at once; otherwise InitMovePath uses these values during Start.
		m_MovePathName = name;
		m_UseMovePathName = usePathName;
		m_MovePathText = pathAsset;
		m_IsHallLayoutMode = IsHallLayout;
		if (m_MovePath != null) {
			if (m_UseMovePathName || m_MovePathText != null) {
				m_MovePath.InitMovePath(m_MovePathName, m_MovePathName, m_MovePathText);
			} else {
				m_CaseArea.SetMovePathWithAnchor(m_MovePath, m_IsHallLayoutMode, m_HallScene.IsOutdoorHall());
			}
		}
	}
	
	private void InitMovePath()
	{
		// Begin and end handlers are subscribed only here, and only when the player has a MovePath
		// and a name was set before Start. A path set later through SetMovePathName runs without
		// them.
		if (isUseMovePath && playerRoot) {
			m_MovePath = playerRoot.GetComponent<MovePath>();
			if (m_MovePath && !string.IsNullOrEmpty(m_MovePathName)) {
				m_MovePath.InitMoveObject(playerRoot.transform);
				m_MovePath.OnPlayBegin += OnMovePathBegin;
				m_MovePath.OnPlayEnd += OnMovePathEnd;
				if (m_UseMovePathName || m_MovePathText != null) {
					m_MovePath.InitMovePath(m_MovePathName, m_MovePathName, m_MovePathText);
				} else {
					m_CaseArea.SetMovePathWithAnchor(m_MovePath, m_IsHallLayoutMode, m_HallScene.IsOutdoorHall());
				}

				// Outdoor halls always skip both table stops. Indoor halls skip a table stop whose
				// area has no child things.
				if (m_HallScene.IsOutdoorHall() == true)
				{
					m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.MainTable, true);
					m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.GuestTable, true);
				}
				else
				{
					if (m_CaseArea.GetArea(WeddingAreaType.MainTable, true).ChildThings.Count <= 0)
					{
						m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.MainTable, true);
					}
					if (m_CaseArea.GetArea(WeddingAreaType.GuestTable, true).ChildThings.Count <= 0)
					{
						m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.GuestTable, true);
					}
				}

				// Optional areas with no child things are skipped.
				if (m_CaseArea.GetArea(WeddingAreaType.Welcome, true).ChildThings.Count <= 0) {
					m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.Welcome, true);
				}
				if (m_CaseArea.GetArea(WeddingAreaType.Sign, true).ChildThings.Count <= 0) {
					m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.Sign, true);
				}
				if (m_CaseArea.GetArea(WeddingAreaType.Food, true).ChildThings.Count <= 0) {
					m_MovePath.SetIgnoreAreaType(MovePath.PathAreaType.Food, true);
				}
				
				// Speed and wait time come from PlayerPrefs, with defaults of 0.6 and 8 seconds.
				float playSpeed = PlayerPrefs.GetFloat("movepath_speed", 0.6f);
				m_MovePath.SetPlaySpeed(playSpeed);
				m_MovePathWaitForTime = PlayerPrefs.GetFloat("movepath_wait", 8.0f);
				
				m_MovePath.InitVoicePlay(string.Empty, diyCaseId);
			}
			
			// The state and timer are reset even when no tour is wired.
			m_MovePathState = 0;
			m_MovePathWaitTime = 0.0f;
		}
	}
	
	private void OnMovePathBegin()
	{
		// Saves and zeroes the controller's local pose, so the path moving playerRoot alone sets
		// the view. It then locks input and marks the tour as playing.
		savePlayerPosition = playerController.localPosition;
		savePlayerRotate = playerController.localRotation;
		ResetPlayer(true);
		Camera.main.gameObject.transform.localRotation = Quaternion.identity;
		HtcInput.DisablePlayerMove = true;
		GameObject joystickControl = GameObject.Find("MobileSingleStickControl");
		if (joystickControl) {
			Canvas canvas = joystickControl.GetComponent<Canvas>();
			if (canvas) {
				canvas.enabled = false;
			}
		}
		if (m_SmallMipLayout) {
			m_largeNode.SetActive(false);
			m_smalNode.SetActive(false);
		}
		m_MovePathState = 2;
	}
	
	private void OnMovePathEnd()
	{
		// Re-anchors the root at the hall anchor and restores the saved local pose, so the player
		// returns to their pose from before the tour rather than where the path ended.
		InitPlayerPosition();
		playerController.localPosition = savePlayerPosition;
		playerController.localRotation = savePlayerRotate;
		HtcInput.DisablePlayerMove = false;
		GameObject joystickControl = GameObject.Find("MobileSingleStickControl");
		if (joystickControl) {
			Canvas canvas = joystickControl.GetComponent<Canvas>();
			if (canvas) {
				canvas.enabled = true;
			}
		}
		if (m_SmallMipLayout) {
			OnChangeSmallMipMap();
		}
		m_MovePathState = 0;
		m_MovePathWaitTime = 0.0f;
	}
	
	private void MovePathToPlay(bool bPlay, bool stopMusic)
	{
		// The state changes only when PlayMovePath accepts the request: 1 after a start and 3
		// after a stop. OnMovePathBegin and OnMovePathEnd then set 2 and 0.
		if (m_MovePath && m_MovePath.PlayMovePath(bPlay)) {
			if (bPlay) {
				m_MovePathState = 1;
				// With stopMusic, the light-off track is stopped. If the tour has no voice clips,
				// PlayMusic restarts the track matching the light state one second later.
				if (stopMusic && lightOffMusic != null && lightOffMusic.isPlaying) {
					lightOffMusic.Stop();
				}
				if (lightOffMusic != null) {
					if (stopMusic || !lightOffMusic.isPlaying) {
						if (m_MovePath.GetVoicePlayNum() == 0) {
							StartCoroutine(DelayPlayMusic(1.0f));
						}
					}
				}
			} else {
				m_MovePathState = 3;
			}
		}
	}
	
	private void CheckMovePath()
	{
		bool tryMovePath = false;
		if (m_MovePathState == 0) {
			// Auto start is attempted only while idle, while it is still allowed, and with no tips
			// or grow animation running.
			if (autoMovePathAtStart && !isShowTips && !isPlayGrowAnimate) {
				tryMovePath = true;
			}
		}
		if (tryMovePath) {
			// Any movement resets the timer and turns auto start off for good. With the default
			// 8-second wait, the tour starts on the first frame after 8 idle seconds.
			if (m_IsPlayerMoving) {
				m_MovePathWaitTime = 0.0f;
				autoMovePathAtStart = false;
			} else {
				m_MovePathWaitTime += Time.deltaTime;
			}
			if (m_MovePathWaitTime > m_MovePathWaitForTime) {
				m_MovePathWaitTime = 0.0f;
				MovePathToPlay(true, false);
			}
		} else if (m_MovePathState == 2) {
			// During playback, movement or a left mouse release stops the tour and disables auto
			// start.
			if (m_IsPlayerMoving || Input.GetMouseButtonUp(0)) {
				MovePathToPlay(false, false);
				autoMovePathAtStart = false;
			}
		}
	}
	
	/// <summary>
	/// switch light
	/// </summary>
	private void SwitchLightOn(bool bLightOn)
	{
		Debug.Log("switch light " + (bLightOn ? "on" : "off"));
		isLightOn = bLightOn;
		m_HallScene.SwitchLightOff(!isLightOn, false);
		// The cookie lights run only with the lights off, their animation enabled and no grow
		// animation playing.
		m_HallScene.SwitchCookieLight(!isLightOn && isLightAnim && !isPlayGrowAnimate);
		
		// Static flags read by light and thing objects; ForceResetWithLight then reapplies them to
		// the case.
		LightProperty.enableLight = !isLightOn;
		ThingObject.isLightOff = !isLightOn;
		m_CaseArea.ForceResetWithLight(true);
		m_CaseArea.PlayTrussLTimeline(!bLightOn);
		
		// Music is held back during the tips and the grow animation; CloseTips and
		// OnGrowAnimateEndNoFade start it later.
		if (!isShowTips && !isPlayGrowAnimate) {
			PlayMusic(bLightOn);
		}
	}
	
	void PlayMusic(bool lightOn)
	{
		// Stops the other track and starts the matching one only if it is not already playing, so
		// repeated calls do not restart it.
		if (lightOn) {
			if (lightOffMusic != null && lightOffMusic.isPlaying) lightOffMusic.Stop();
			if (lightOnMusic != null && !lightOnMusic.isPlaying) lightOnMusic.Play();
		} else {
			if (lightOnMusic != null && lightOnMusic.isPlaying) lightOnMusic.Stop();
			if (lightOffMusic != null && !lightOffMusic.isPlaying) lightOffMusic.Play();
		}
	}
	
	IEnumerator DelayPlayMusic(float delayTime)
	{
		// Waits the delay, or one frame when the delay is zero or less, then plays for the light
		// state at that moment.
		if (delayTime > 0.0f) {
			yield return new WaitForSeconds(delayTime);
		} else {
			yield return null;
		}
		
		PlayMusic(isLightOn);
	}
	
	void LightAnim()
	{
		// Ignored while the lights are on.
		if (!isLightOn) {
			isLightAnim = !isLightAnim;
			m_HallScene.SwitchCookieLight(isLightAnim);
		}
	}
	
	/// <summary>
	/// setup music file info
	/// </summary>
	public void SetMusicName(string fileName, bool isLightOff = true)
	{
		// Empty names and the value "good" leave the URL unchanged. A name with no "http" anywhere
		// is placed under streamingAssets/audio, and an extension is added by platform. For
		// example, "song" becomes streamingAssetsPath + "/audio/song.mp3" above WindowsEditor and
		// ends in .ogg otherwise.
		if (!string.IsNullOrEmpty(fileName) && fileName != "good") {
			string url = string.Empty;
			if (fileName.IndexOf("http") < 0) {
				url = Application.streamingAssetsPath + "/audio/" + fileName;
			} else {
				url = fileName;
			}
			if (Application.platform <= RuntimePlatform.WindowsEditor) {
				url = url + ".ogg";
			} else {
				url = url + ".mp3";
			}
			if (isLightOff) {
				m_MusicLightOffUrl = url;
			} else {
				m_MusicLightOnUrl = url;
			}
		}
	}
	
	public void LoadLocalMusicNane(string fileName, bool isLightOff = true)
	{
		string url = string.Empty;
		if (fileName.IndexOf("http") < 0) {
			url = "file://" + fileName;
		} else {
			url = fileName;
		}
		if (isLightOff) {
			m_MusicLightOffUrl = url;
		} else {
			m_MusicLightOnUrl = url;
		}
	}
	
	/// <summary>
	/// load music file
	/// </summary>
	IEnumerator LoadMusic()
	{
		// The light-on track loads fully before the light-off track. Each clip is cleared first,
		// so the source holds no clip during the download.
		if (lightOnMusic != null && m_MusicLightOnUrl.Length > 0) {
			lightOnMusic.clip = null;
			yield return MusicLightOnStartStream(m_MusicLightOnUrl);
		}
		
		if (lightOffMusic != null && m_MusicLightOffUrl.Length > 0) {
			lightOffMusic.clip = null;
			yield return MusicLightOffStartStream(m_MusicLightOffUrl);
		}
	}
	
	protected IEnumerator MusicLightOnStartStream(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		
		// On error this only logs. On success it assigns the clip and plays it only if the lights
		// are on now, since the state may have changed during the download.
		if (www.error != null) {
			Debug.Log("file open failed: " + url);
		} else if (www.isDone && lightOnMusic != null) {
			lightOnMusic.clip = www.GetAudioClip();
			if (isLightOn) {
				lightOnMusic.Play();
			}
		}
	}
	
	protected IEnumerator MusicLightOffStartStream(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		
		// Same as the light-on stream, but the clip plays only while the lights are off.
		if (www.error != null) {
			Debug.Log("file open failed: " + url);
		} else if (www.isDone && lightOffMusic != null) {
			lightOffMusic.clip = www.GetAudioClip();
			if (!isLightOn) {
				lightOffMusic.Play();
			}
		}
	}
}
