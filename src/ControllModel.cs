/*
 * Drives the main camera as an orbit, pan and zoom viewer around a tracked pivot point, and
 * rebuilds or repaints the current region model when region or material events arrive. Start takes
 * Camera.main and registers PlaneEvent and DecorateMatEvent with the decorate layout, and
 * OnDestroy unregisters the same handlers under the same keys. Each frame, Update returns early in
 * some scene states, then decides from mouse presses whether the pointer is over UI, and routes
 * input through CameraFllowMouveRound, which picks a scheme from the static controllState. Panning
 * shifts centerPos by the camera's horizontal movement, so later rotations orbit the moved point.
 * The speed fields are static, so all instances share them, and they grow while input continues.
 */
using System.Linq;
using UnityEngine;
using FenvoVan;

/// <summary>
/// 模型操作控制
/// </summary>
public class ControllModel : MonoBehaviour {

    /// <summary>
    /// Degrees of RotateAround per unit of the mouse axis, used for both the yaw and the pitch
    /// step.
    /// </summary>
    private static float speedRotat = 4;    //镜头转速
	/// <summary>
	/// Shared by the arrow-axis move and the Q/E move. It starts at 5, grows by 10 per second while
	/// held until it passes 10, and is reset to 5.
	/// </summary>
	private static float moveSpeed = 5f;    //移动速度
	/// <summary>
	/// The initial 10 is overwritten with 40 on the first frame without scroll input. While
	/// scrolling over the scene it then grows by 40 per second until it is no longer below 80.
	/// </summary>
	private static float scrollSpeed = 10f; //滚轮速度
	/// <summary>
	/// Grows by 20 per moving pan frame while below 40: 15 becomes 35, then 55, then stays. It is
	/// reset to 15 when a pan button is held but the mouse is still.
	/// </summary>
	private static float transformSpeed = 15f;  //平移速度
	/// <summary>
	/// The last zoom step, equal to scroll axis times scrollSpeed. It is only read inside
	/// ZoomCameraDistance.
	/// </summary>
	private static float disatance; //缩放距离


	private Camera mainCamera;  //镜头

    /// <summary>
    /// 0 or 1 selects the mouse scheme in CameraFllowMouveRound. Any other value makes that method
    /// do nothing.
    /// </summary>
    private static int controllState = 0;   //操作方式


    /// <summary>
    /// Persists across frames. A press away from UI sets it, and a left or right press over UI
    /// clears it. Keyboard and scroll handling keep the last value after the buttons are released.
    /// </summary>
    private bool isControll = true;
    /// <summary>
    /// The orbit pivot. InitCameraPos resets it to the origin, and the panning methods move it.
    /// </summary>
    private Vector3 centerPos = Vector3.zero;

    /// <summary>
    /// The fraction used to push the camera sideways from the pivot, both at init and on each zoom
    /// step.
    /// </summary>
    private float cameraOffsetRatio = 0.15f;//观察中心和摄影机出现的偏移


	// Use this for initialization
	void Start () {
        mainCamera = Camera.main;

        CloseRegionManager.Instance.decorateLayout.RegisterRegionEvent(PlaneEvent, "3DPreview");
        CloseRegionManager.Instance.decorateLayout.RegisterMatEvent(DecorateMatEvent, "DecortateMat");
    }

    void Update () {
		//控制摄影机
        if (FindUIObject.scenenState == ControllFuction.ScenenState.Null ||
            FindUIObject.scenenState == ControllFuction.ScenenState.Case3D ||
           (!PreviewHotelPlane.isOperating && FindUIObject.scenenState == ControllFuction.ScenenState.AreaDivide)) { return; }

        // Any button, middle included, re-enables control when the pointer is off UI. The next
        // block runs after this one, so a left or right press over UI wins in the same frame.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) ||
           Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2)) {
            
            if (!SelectModelElement.IsPointOverGameObject(Input.mousePosition)) { 
                isControll = true;
            }
        }

        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) ||
            Input.GetMouseButton(0) || Input.GetMouseButton(1)) {

            if (SelectModelElement.IsPointOverGameObject(Input.mousePosition)) {
                isControll = false;
            }
        }

		//对话框调整后的操作影响
		if (DragWindowSize.isClick) { return; }

        // Runs only after the drag-window check, so resizing a dialog never moves the camera.
        if (isControll) {
            CameraFllowMouveRound();
        }
		
	}

    void OnDestroy() {
        CloseRegionManager.Instance.decorateLayout.UnregisterRegionEvent(PlaneEvent, "3DPreview");
        CloseRegionManager.Instance.decorateLayout.UnregisterMatEvent(DecorateMatEvent, "DecortateMat");
    }


	/// <summary>
	/// 初始化摄影机的位置
	/// </summary>
    public void InitCameraPos(Vector3 boundSize) {

        if (mainCamera == null) { 
            mainCamera = Camera.main;
        }

        // Positioning always restarts from the world origin, dropping any pivot moved by earlier
        // panning.
        centerPos = Vector3.zero;

        float borderSize = Mathf.Max(boundSize.x, Mathf.Max(boundSize.y, boundSize.z));

        // Example: boundSize (4,2,6) gives borderSize 6 and an offset of (4.2, 4.2, -4.2), a
        // diagonal view from above.
        Vector3 position = new Vector3(borderSize, borderSize, -borderSize) * 0.7f;

        mainCamera.transform.position = centerPos + position;
        mainCamera.transform.LookAt(centerPos);

        // This equals the absolute value of borderSize. With 6, offset = 0.9 and the camera moves
        // 0.9 to its own left after LookAt, so the pivot sits right of the screen centre.
        float maxSize = Mathf.Sqrt(borderSize * borderSize);

        float offset = maxSize * cameraOffsetRatio;
        mainCamera.transform.Translate(Vector3.left * offset);
    }

    public static void SetControllMode(int value) {
        controllState = value;
    }

    void CameraFllowMouveRound() {
        if (controllState == 0) { //0为左键旋转，滚轮缩放，中键和右键平移

            if (Input.GetMouseButton(0)) {      
                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0) {
                    // Yaws around the world up axis through the pivot first, then pitches around
                    // the camera's current right axis, so the horizon stays level.
                    mainCamera.transform.RotateAround(centerPos, Vector3.up, Input.GetAxis("Mouse X") * speedRotat);
                    mainCamera.transform.RotateAround(centerPos, mainCamera.transform.right, -Input.GetAxis("Mouse Y") * speedRotat);
                }
            }

            // In mode 0, both the middle and the right button pan, and they share transformSpeed
            // within the frame.
            MiddleMove(2);      //中键平移
            MiddleMove(1);      //右键平移
            ControllCameraMove();
            ControllCarmeraUpDown();

            ZoomCameraDistance();   //滚轮缩放
        } else if (controllState == 1) { //1为右键旋转，中键平移，滚轮缩放

            // In mode 1, the right button rotates, so only the middle button pans.
            if (Input.GetMouseButton(1)) {
                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0) {
                    mainCamera.transform.RotateAround(centerPos, Vector3.up, Input.GetAxis("Mouse X") * speedRotat);
                    mainCamera.transform.RotateAround(centerPos, mainCamera.transform.right, -Input.GetAxis("Mouse Y") * speedRotat);
                }
            }

            MiddleMove(2);
            ControllCameraMove();
            ControllCarmeraUpDown();

            ZoomCameraDistance();
        }

    }//摄像机围绕旋转


	//控制摄影机的滚轮移动
	void ZoomCameraDistance() {
		if (Input.GetAxis("Mouse ScrollWheel") != 0) {
			// Scrolling over UI is ignored and leaves scrollSpeed unchanged.
			if (!SelectModelElement.IsPointOverGameObject(Input.mousePosition)) {
				// Example: a scroll of 0.1 with scrollSpeed 40 gives 4. The camera moves 4 forward
				// and 0.6 to its right.
				disatance = Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;

				mainCamera.transform.Translate(Vector3.forward * disatance);


                float offset = disatance * cameraOffsetRatio;
                mainCamera.transform.Translate(Vector3.right * offset);

				if (scrollSpeed < 80) {
					scrollSpeed += Time.deltaTime * 40;
				}
			}
		} else if(Input.GetAxis("Mouse ScrollWheel") == 0) {
			// Any frame without scroll resets the ramp, so each new scroll gesture starts at 40.
			scrollSpeed = 40;
		}
	}

    // 中键摄影机移动
    void MiddleMove(int butIndex) {
		if (Input.GetMouseButton(butIndex)) {

			// Pan is skipped while the cursor is outside the game window.
			if (Input.mousePosition.x < 0 || Input.mousePosition.x > Screen.width || Input.mousePosition.y < 0 || Input.mousePosition.y > Screen.height) {
				return;
			}

			if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0) {
                Vector3 start = mainCamera.transform.position;
				if (transformSpeed < 40) {
					transformSpeed += 20;
				}
				// Translate works in the camera's local axes, so mouse X pans sideways and mouse Y
				// moves along the view direction.
				mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
				mainCamera.transform.Translate(Vector3.forward * Input.GetAxis("Mouse Y") * Time.deltaTime * -transformSpeed);

                Vector3 ends = mainCamera.transform.position;
                // Drops any height change from the local move, so panning stays in the horizontal
                // plane.
                ends.y = start.y;

                mainCamera.transform.position = ends;

                // Moves the pivot by the same horizontal delta, so the view keeps orbiting the
                // point under the pan.
                centerPos += ends - start;


            } else {
				transformSpeed = 15;
			}

		}
	}//摄像机左右通移动

	//y移动
	void ControllCarmeraUpDown() {
		// Releasing either key resets the ramp. ControllCameraMove runs first each frame and sets
		// moveSpeed to 5 whenever there is no axis input, so Q/E alone barely accumulate speed.
		if (Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.E)) {
			moveSpeed = 5;
		} else if (Input.GetKey(KeyCode.E)) {
			// E moves up and Q moves down along the camera's local up axis. centerPos is not
			// changed, so the pivot stays behind.
			mainCamera.transform.Translate(new Vector3(0, Time.deltaTime * moveSpeed, 0));
			if (moveSpeed < 10) {
				moveSpeed += Time.deltaTime * 10;
			}
		} else if (Input.GetKey(KeyCode.Q)) {
			mainCamera.transform.Translate(new Vector3(0, -Time.deltaTime * moveSpeed, 0));
			if (moveSpeed < 10) {
				moveSpeed += Time.deltaTime * 10;
			}
		}
	}

    //箭头控制上下左右移动
    public void ControllCameraMove() {
        float X = Input.GetAxis("Horizontal");
        float Y = Input.GetAxis("Vertical");

        if (X != 0 || Y != 0) {

            Vector3 start = mainCamera.transform.position;
            // This move uses local axes and the camera's height is not restored. Only the pivot
            // update ignores the vertical part.
            mainCamera.transform.Translate(new Vector3(X * Time.deltaTime * moveSpeed, 0, Y * Time.deltaTime * moveSpeed));
            if (moveSpeed < 10) {
                moveSpeed += Time.deltaTime * 10;
            }

            Vector3 ends = mainCamera.transform.position;
            ends.y = start.y;

            // Only the horizontal part of the move shifts the pivot, matching MiddleMove.
            centerPos += ends - start;

        } else {
            moveSpeed = 5;
        }
    }





    /// <summary>
    /// Registered under "3DPreview". Add, Delete and Modify all rebuild the current model from its
    /// region data, and Attribute only updates its height.
    /// </summary>
    public void PlaneEvent(CRRegion cRRegion, CREventType type) {
        switch (type) {
            case CREventType.Add:
            case CREventType.Delete:
            case CREventType.Modify:
                {
                    if (FindUIObject.modelDataManage != null) {

                        ModelDataManage m = FindUIObject.modelDataManage;

                        // isSame is true when the current model already has elements. In that case
                        // it is replaced and destroyed after the new one is built. An empty model
                        // is left in the scene, and only the reference moves.
                        bool isSame = false;
                        GameObject newWallModel = null;

                        if (m.modelList.Count > 0) {
                            isSame = true;
                        }

                        // Divide types other than Wall, SkyBoard and Floor leave newWallModel
                        // null, so the current model reference becomes null at the assignment
                        // below.
                        if (m.divideType == DivideAreaType.Wall) {
                            newWallModel = HotelGeneraterManage.instance.UpdataWallData(m);
                        } else if (m.divideType == DivideAreaType.SkyBoard || m.divideType == DivideAreaType.Floor) {
                            newWallModel = HotelGeneraterManage.instance.UpdataUDPlaneData(m);
                        } 

                        if (isSame) {
                            HotelGeneraterManage.instance.hallModelManage.RemoveItem(m);
                            SelectModelElement.HideCurrSelectState(m.transform);
                            GameObject.Destroy(m.gameObject);
                        }

                        // From here on, the rebuilt model is the current one that later events act
                        // on.
                        FindUIObject.modelDataManage = (newWallModel!=null)? newWallModel.GetComponent<ModelDataManage>() : null;


                        // In the area-divide view, each UI plane reapplies its region's texture,
                        // if one is set, and recomputes its UVs to reflect the change.
                        if (FindUIObject.scenenState == ControllFuction.ScenenState.AreaDivide) {
                            for (int i = 0; i < FindUIObject.DivPlaneRect.childCount; i++) {
                                UIPlane plane = FindUIObject.DivPlaneRect.GetChild(i).GetComponent<UIPlane>();
                                if (plane) {
                                    if (plane.cregion.material.material) {
                                        plane.SetPlaneTexture(plane.cregion.material.material.mainTexture,true);
                                    }
                                    plane.SetUV();
                                }
                            }
                        }
                    }
                }
                break;

            // Height changes are applied in place without rebuilding the model.
            case CREventType.Attribute:
                if (FindUIObject.modelDataManage != null) {
                    HotelGeneraterManage.instance.UpdataModelHeight(FindUIObject.modelDataManage,cRRegion);
                }
                break;

        }
        
    }

    /// <summary>
    /// Registered under "DecortateMat". Only Modify is handled: the first element bound to r1
    /// refreshes its own and its parent's materials, and then the first UI plane with the same
    /// region gets the new texture.
    /// </summary>
    void DecorateMatEvent(CRDecorate decorate, CRRegion r1, CREventType type) {
        if (type == CREventType.Modify) {
            if (FindUIObject.modelDataManage != null) {
                ModelDataManage m = FindUIObject.modelDataManage;

                for (int i = 0; i < m.modelList.Count; i++) {
                    ModelElement e = m.modelList[i];

                    if (r1 == e.cRRegion) {
                        e.UpdataMaterial();
                        m.UpdataChildMaterial();
                        for (int k = 0; k < FindUIObject.DivPlaneRect.childCount; k++) {
                            UIPlane plane = FindUIObject.DivPlaneRect.GetChild(k).GetComponent<UIPlane>();
                            if (plane && plane.cregion != null && plane.cregion == r1) {
                                plane.SetPlaneTexture(r1.material.material.mainTexture, true);
                                plane.SetUV();
                                break;
                            }
                        }
                        // Stops after the first matching element, so only that element is
                        // refreshed.
                        break;
                    }
                }

            } else {
                // Reached only when there is no current model, not when r1 matches no element.
                Debug.Log ("___object is null or don't math r1" + r1.ToString());
            }
        }
    }

}
