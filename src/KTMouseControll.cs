/*
 * Drives the main camera of a perspective view from mouse and keyboard input each frame. Update
 * hands off to CheckPerspectControll. That method latches whether camera control is active from
 * where the last mouse press landed, then runs one of two input schemes picked by the static
 * controllState set through SetControllMode, and always checks the F key for framing the loaded
 * model. The schemes combine rotation about the camera itself, panning, wheel zoom, key movement
 * and Alt-modified orbiting; speed fields ramp up while an input continues and drop back when it
 * stops. All fields except mainCamera, isCameraRotating, isControll and isCalcuCenterPos are
 * static, so every instance shares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KTMouseControll : MonoBehaviour
{
	#region ====普通=====
	/// <summary>
	/// Yaw and pitch in degrees, accumulated by ObjectTrackMouseRoundWithSelf and reseeded from the
	/// camera's current rotation at the start of each rotate drag.
	/// </summary>
	private static float hPos = 0.0f;
	private static float vPos = 0.0f;
	/// <summary>
	/// Set to 150 or 200 by the active scheme each frame, raised by 10 per moving frame while it is
	/// at most 200 (so it tops out at 210), and dropped to 100 when the mouse is still.
	/// </summary>
	static float speedRotat = 200.0f;
	static float moveSpeed = 5.0f;

	/// <summary>
	/// Pitch limits for vPos in degrees; vPos is kept in signed form so this range applies
	/// directly.
	/// </summary>
	private static float camerMinAngle = -40.0f;
	private static float camerMaxAngle = 45.0f;
	/// <summary>
	/// Wheel zoom multiplier: ramps from 5 toward 15 while the wheel keeps turning, reset to 5 when
	/// it stops, and forced to 0.07 during an Alt plus right drag.
	/// </summary>
	private static float scrollSpeed = 5.0f;

	/// <summary>
	/// Pan speed: ramped up to 15 by MiddleMove(int), fixed at 10 by CameraTransform and at 5 by
	/// the MiddleMove coroutine.
	/// </summary>
	private static float transformSpeed = 10.0f;

	private bool isCameraRotating = false;
	private static float disatance;
	private bool isControll = true;
	/// <summary>
	/// Set and cleared inside one synchronous call of AlignAtView.
	/// </summary>
	private bool isCalcuCenterPos = false;

	/// <summary>
	/// Compared against ControllType values; until SetControllMode runs it holds 0.
	/// </summary>
	static int controllState;

	private Camera mainCamera;
	#endregion

	void Awake()
	{
		// Camera.main is read once here, so a later change of main camera is not followed.
		mainCamera = Camera.main;
	}

	// Use this for initialization
	void Start()
	{

	}

	/// <summary>
	/// Static, so one call switches the scheme for every instance.
	/// </summary>
	public static void SetControllMode(int value)
	{
		controllState = value;
	}

	// Update is called once per frame
	void Update()
	{
		// Orthographic cameras get no handling from this component at all.
		if (!mainCamera.orthographic)
		{
			CheckPerspectControll();
		}
	}

	private void CheckPerspectControll()
	{
		// Any button press that lands off a selectable object while the title bar is not moving
		// turns control back on.
		if ((Input.GetMouseButtonDown(0) | Input.GetMouseButtonDown(1) | Input.GetMouseButtonDown(2)) && !SelectThing.IsPointOverGameObject(Input.mousePosition) && !FindUIObject.uITitleBar.IsMoving)
		{
			isControll = true;
		}

		// A left or right press over an object or during a title bar move turns control off until
		// the next qualifying press; a middle press never turns it off.
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			if (SelectThing.IsPointOverGameObject(Input.mousePosition) || FindUIObject.uITitleBar.IsMoving)
			{
				isControll = false;
			}
		}
		if (isControll)
		{
			CameraFllowMouveRound();
		}

		// Runs even when control is off, so F framing always works.
		AlignAtView();
	}

	private void CameraFllowMouveRound()
	{
		// Left drag rotates in place, right drag pans on the horizontal plane, middle drag pans in
		// the view plane.
		if (controllState == (int)ControllType.RotatSelfCenterMouse)
		{
			speedRotat = 150;
			if (Input.GetMouseButton(0) && !Input.GetKey(KeyCode.LeftAlt))
			{
				if (!isCameraRotating)
				{
					// The first drag frame only captures angles and applies no rotation. hPos is
					// stored minus 180 because the rotation is rebuilt with 180 + hPos, and an x
					// of 350 becomes -10 so the pitch clamp works.
					isCameraRotating = true;
					vPos = mainCamera.transform.rotation.eulerAngles.x;
					hPos = mainCamera.transform.rotation.eulerAngles.y - 180;
					vPos = (vPos > 180) ? vPos - 360 : vPos;
				}
				else
				{
					// Rotation is skipped while SelectThing.IsControllAxis reports true.
					if (!SelectThing.IsControllAxis())
					{
						ObjectTrackMouseRoundWithSelf();
					}
				}
			}
			else if (Input.GetMouseButton(1) && !Input.GetKey(KeyCode.LeftAlt))
			{
				isCameraRotating = false;
				MiddleMove(1);
			}
			else
			{
				isCameraRotating = false;
			}
			#region ==位移控制==
			// With LeftAlt held, this scheme ignores zoom, pan and key movement.
			if (!Input.GetKey(KeyCode.LeftAlt))
			{
				ZoomCameraDistance();
				CameraTransform(2);
				ControllCameraMove();
				ControllCarmeraUpDown();
			}
			#endregion
		}
		else if (controllState == (int)ControllType.RotatMouseCenter)
		{
			speedRotat = 200;
			if (Input.GetMouseButton(1) && !Input.GetKey(KeyCode.LeftAlt))
			{
				if (!isCameraRotating)
				{
					isCameraRotating = true;

					vPos = mainCamera.transform.rotation.eulerAngles.x;
					hPos = mainCamera.transform.rotation.eulerAngles.y - 180;

					vPos = (vPos > 180) ? vPos - 360 : vPos;
				}
				else
				{
					ObjectTrackMouseRoundWithSelf();
				}
				ControllCameraMove();
				ControllCarmeraUpDown();
			}
			else
			{
				isCameraRotating = false;
				ControllCameraMove();
				ControllCarmeraUpDown();
				PerspectCameraRoundMouse();
			}

			#region ==位移控制==
			if (!Input.GetKey(KeyCode.LeftAlt))
			{
				ZoomCameraDistance();
				CameraTransform(2);
			}
			#endregion
		}
	}

	/// <summary>
	/// 俯视角相机位移
	/// </summary>
	/// <param name="butIndex"></param>
	void MiddleMove(int butIndex)
	{
		if (Input.GetMouseButton(butIndex))  // 鼠标拖动
		{
			// Input is ignored while the cursor is outside the game window.
			if (Input.mousePosition.x < 0 || Input.mousePosition.x > Screen.width || Input.mousePosition.y < 0 || Input.mousePosition.y > Screen.height)
			{
				return;
			}
			if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
			{
				// The height is saved and restored after both translations, so moving along the
				// pitched forward axis changes only the horizontal position.
				Vector3 currTPosition = mainCamera.transform.position;
				if (transformSpeed < 15)
				{
					transformSpeed += Time.deltaTime * 10;
				}
				mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
				mainCamera.transform.Translate(Vector3.forward * Input.GetAxis("Mouse Y") * Time.deltaTime * (-transformSpeed));

				Vector3 newTPosition = mainCamera.transform.position;
				newTPosition.y = currTPosition.y;
				mainCamera.transform.position = newTPosition;
			}
			else
			{
				// A still mouse resets the ramp, so each new drag starts at 10.
				transformSpeed = 10;
			}
		}
	}

	private void ControllCarmeraUpDown()
	{
		// moveSpeed is shared with ControllCameraMove, which also resets and ramps it.
		if (Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.E))
		{
			moveSpeed = 2;
		}
		else if (Input.GetKey(KeyCode.E))
		{
			mainCamera.transform.Translate(new Vector3(0, Time.deltaTime * moveSpeed, 0));
			if (moveSpeed < 15)
			{
				moveSpeed += Time.deltaTime * 15;
			}
		}
		else if (Input.GetKey(KeyCode.Q))
		{
			mainCamera.transform.Translate(new Vector3(0, -Time.deltaTime * moveSpeed, 0));
			if (moveSpeed < 15)
			{
				moveSpeed += Time.deltaTime * 15;
			}
		}
	}

	/// <summary>
	/// Moves along the camera's forward axis by wheel axis times scrollSpeed; for example a wheel
	/// value of 0.1 at speed 5 moves 0.5 units. Nothing happens while the cursor is over an object.
	/// </summary>
	private void ZoomCameraDistance()
	{
		if (Input.GetAxis("Mouse ScrollWheel") != 0)
		{
			if (SelectThing.IsPointOverGameObject(Input.mousePosition))
			{
				return;
			}
			disatance = Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
			mainCamera.transform.position = mainCamera.transform.rotation * new Vector3(0, 0, disatance) + mainCamera.transform.position;
			if (scrollSpeed < 15)
				scrollSpeed += Time.deltaTime * 5;
		}
		else if (Input.GetAxis("Mouse ScrollWheel") == 0)
		{
			scrollSpeed = 5;
		}
	}

	/// <summary>
	/// Places the camera 1.5 times the larger of the bounds' x and y sizes from the bounds centre,
	/// along the first loaded model's forward axis, then looks at the centre. For example a size of
	/// (4, 2, z) gives radius 4 and a distance of 6.
	/// </summary>
	public void AlignAtView()
	{
		if (Input.GetKeyDown(KeyCode.F))
		{
			if (isCalcuCenterPos) return;

			isCalcuCenterPos = true;

			// Only the first child of ktLoadModelTrans is framed; with no children the key does
			// nothing.
			if (FindUIObject.ktLoadModelTrans.childCount > 0)
			{
				Vector3 objCenterPos = Vector3.zero;
				Transform objTrans = FindUIObject.ktLoadModelTrans.GetChild(0);
				Bounds modelBounds = CalculatSelectObjCenterPos(objTrans);

				objCenterPos = modelBounds.center;
				float radius = modelBounds.size.x > modelBounds.size.y ? modelBounds.size.x : modelBounds.size.y;
				radius = radius > 0 ? radius : -radius;

				Vector3 cameraPos = objCenterPos + objTrans.rotation * (Vector3.forward * (radius * 1.5f));

				mainCamera.transform.position = cameraPos;

				mainCamera.transform.LookAt(objCenterPos);
			}
			isCalcuCenterPos = false;
		}
	}

	/// <summary>
	/// Ignores renderers whose names end in _view or _shadow and renderers with a ParticleSystem.
	/// If none remain, the result is a zero-size box at the origin.
	/// </summary>
	private Bounds CalculatSelectObjCenterPos(Transform trans)
	{
		Vector3 sumVector = Vector3.zero;           //声明个三位向量，用来统计中心点
		Renderer[] renders = trans.GetComponentsInChildren<Renderer>();
		List<Renderer> rendererList = new List<Renderer>();
		for (int i = 0; i < renders.Length; i++)
		{
			if (renders[i].name.EndsWith("_view") || renders[i].name.EndsWith("_shadow") || renders[i].transform.GetComponent<ParticleSystem>())
			{
				continue;
			}
			sumVector += renders[i].bounds.center;            //遍历获取到的渲染器们
			rendererList.Add(renders[i]);
		}
		if (rendererList.Count > 0)
		{
			sumVector /= rendererList.Count;            //中心等于所有渲染器中心点相加除以数量
		}
		Bounds carBounds = new Bounds(sumVector, Vector3.zero);          //参数1，中心点；参数2，创建个默认大小
		foreach (Renderer render in rendererList)
		{
			carBounds.Encapsulate(render.bounds);               //关键是这句包围盒整合，开始以渲染器们的中心创建一个小包围盒
																//然后Encapsulate以这个小包围盒为基础进行扩张，包到参数bounds
		}

		return carBounds;
	}

	private void PerspectCameraRoundMouse()
	{
		// Alt plus left drag orbits, Alt plus right drag dollies, and Alt plus a middle press
		// starts a coroutine pan.
		if (Input.GetKey(KeyCode.LeftAlt))
		{
			if (Input.GetMouseButton(0))
			{
				if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
				{
					Vector3 findObjCenterPos = Vector3.zero;
					// The pivot is the mean of the bounds centres of all selected objects.
					List<Transform> selectList = SelectThing.GetCurrSelectList();
					if (selectList.Count > 0)
					{
						for (int i = 0; i < selectList.Count; i++)
						{
							findObjCenterPos += CalculatSelectObjCenterPos(selectList[i]).center;
						}
						findObjCenterPos /= selectList.Count;
						mainCamera.transform.RotateAround(findObjCenterPos, Vector3.up, Input.GetAxis("Mouse X") * Time.deltaTime * speedRotat);
						mainCamera.transform.RotateAround(findObjCenterPos, mainCamera.transform.right, -Input.GetAxis("Mouse Y") * Time.deltaTime * speedRotat);
					}
					else
					{
						// With nothing selected, the pivot is 3 units ahead; LookAt on a point
						// along the camera's own forward axis keeps the direction but rebuilds it
						// with world up, which drops any roll.
						findObjCenterPos = mainCamera.transform.position + mainCamera.transform.forward * 3;
						mainCamera.transform.LookAt(findObjCenterPos);
						mainCamera.transform.RotateAround(findObjCenterPos, Vector3.up, Input.GetAxis("Mouse X") * Time.deltaTime * speedRotat);
						mainCamera.transform.RotateAround(findObjCenterPos, mainCamera.transform.right, -Input.GetAxis("Mouse Y") * Time.deltaTime * speedRotat);
					}
				}
			}
			else if (Input.GetMouseButton(1))
			{
				if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
				{
					scrollSpeed = 0.07f;
					// Only one axis is used per frame, X taking priority; either moves along the
					// camera's forward axis scaled by 0.07.
					if (Input.GetAxis("Mouse X") != 0)
					{
						disatance = Input.GetAxis("Mouse X") * scrollSpeed;
						mainCamera.transform.position = mainCamera.transform.rotation * new Vector3(0, 0, disatance) + mainCamera.transform.position;
					}
					else
					{
						disatance = Input.GetAxis("Mouse Y") * scrollSpeed;
						mainCamera.transform.position = mainCamera.transform.rotation * new Vector3(0, 0, disatance) + mainCamera.transform.position;
					}
				}
			}
			else if (Input.GetMouseButtonDown(2))
			{
				StartCoroutine(MiddleMove());
			}
		}
	}

	/// <summary>
	/// Pans in the camera's local left/up plane once per frame until the middle button is released;
	/// it is started only on the press frame, so one runs per press.
	/// </summary>
	IEnumerator MiddleMove()
	{
		while (Input.GetMouseButton(2))
		{
			if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
			{
				transformSpeed = 5;
				mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
				mainCamera.transform.Translate(Vector3.up * Input.GetAxis("Mouse Y") * Time.deltaTime * (-transformSpeed));
			}
			yield return null;
		}
	}

	/// <summary>
	/// Unlike MiddleMove(int), this pan keeps the camera's pitch, so it can change height.
	/// </summary>
	private void CameraTransform(int button)
	{
		if (Input.GetMouseButton(button))  // 鼠标中间拖动
		{
			if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
			{
				if (SelectThing.IsPointOverGameObject(Input.mousePosition))
				{
					return;
				}
				transformSpeed = 10;
				mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
				mainCamera.transform.Translate(Vector3.up * Input.GetAxis("Mouse Y") * Time.deltaTime * (-transformSpeed));
			}
		}
	}

	/// <summary>
	/// Slerp with t = 1 returns the target rotation directly. For example Mouse X 2, a frame time
	/// of 0.02 and a speed ramped from 150 to 160 add 6.4 degrees of yaw.
	/// </summary>
	private void ObjectTrackMouseRoundWithSelf()
	{
		if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
		{
			if (speedRotat <= 200)
			{
				speedRotat += 10;
			}
			hPos += Input.GetAxis("Mouse X") * Time.deltaTime * speedRotat;
			vPos -= Input.GetAxis("Mouse Y") * Time.deltaTime * speedRotat;
			vPos = Mathf.Clamp(vPos, camerMinAngle, camerMaxAngle);
			mainCamera.transform.rotation = Quaternion.Slerp(mainCamera.transform.rotation, Quaternion.Euler(vPos, 180 + hPos, 0), 1);
		}
		else
		{
			speedRotat = 100;
		}
	}

	/// <summary>
	/// Holding either Ctrl key blocks movement. Horizontal and Vertical axes move along local x and
	/// z, ramping 10 per second up to 20, and reset to 2 when both axes are idle.
	/// </summary>
	public void ControllCameraMove()
	{
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			return;
		}
		float horizontalValue = Input.GetAxis("Horizontal");
		float verticalValue = Input.GetAxis("Vertical");
		if ((horizontalValue != 0) || (verticalValue != 0))
		{
			mainCamera.transform.Translate(new Vector3(horizontalValue * Time.deltaTime * moveSpeed, 0, verticalValue * Time.deltaTime * moveSpeed));
			if (moveSpeed < 20)
			{
				moveSpeed += Time.deltaTime * 10;
			}
		}
		else
		{
			moveSpeed = 2;
		}
	}
}
