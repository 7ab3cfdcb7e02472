/*
 * Moves the main camera from mouse and keyboard input each frame in the 3D scene state, and
 * handles editor hotkeys for selection, clipboard, undo, axis display and brush size. Update
 * branches on the camera type. The perspective path orbits, pans, dollies and flies the camera;
 * the orthographic path pans it and changes orthographicSize. A mouse press that is not over UI
 * sets isControll, a left or right press over UI clears it, and camera movement and the Update
 * hotkeys only run while it is set. Speeds and angles are static fields shared by every instance
 * and both paths, and several methods ramp a speed up while input lasts and reset it once input
 * stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MouseControl : MonoBehaviour {
    /// <summary>
    /// Yaw offset and pitch in degrees for free-look. They are seeded from the camera's Euler
    /// angles on the first frame of a rotate drag and accumulated by ObjectTrackMouseRoundWithSelf.
    /// hPos holds yaw minus 180, which is added back when the rotation is rebuilt.
    /// </summary>
    private static float hPos = 0f;
    private static float vPos= 0f;
    /// <summary>
    /// CameraFllowMouveRound overwrites this every frame with the mode's base value (150 or 200)
    /// before ObjectTrackMouseRoundWithSelf adds 10, so a moving frame rotates at 160 or 210.
    /// </summary>
    private static float speedRotat = 200f;
    /// <summary>
    /// Shared by WASD flight and Q/E vertical movement; each of them ramps it up while keys are
    /// held and resets it to 2.
    /// </summary>
    private static float moveSpeed = 2f;
    /// <summary>
    /// Pitch clamp range in degrees, applied to vPos after every mouse step.
    /// </summary>
    private static float camerMinAngle = -40f;
    private static float camerMaxAngle = 45f;
    /// <summary>
    /// True while a rotate drag is in progress. The drag's first frame only seeds hPos and vPos
    /// from the camera, so the view does not jump to stale angles.
    /// </summary>
    private bool isCameraRotating = false;
    /// <summary>
    /// Shared zoom step multiplier. The perspective dolly, orthographic wheel zoom, Alt-right zoom
    /// and Alt-right dolly each assign their own value before using it.
    /// </summary>
    private static float scrollSpeed = 5f;
    /// <summary>
    /// Last zoom or dolly step; it is recomputed before every use.
    /// </summary>
    private static float disatance = 0f;
    /// <summary>
    /// Pan speed shared by the pan methods. Some set a fixed value, one ramps it, and the
    /// orthographic pan uses orthographicSize.
    /// </summary>
    private static float transformSpeed = 10f;

    /// <summary>
    /// Guard around F-key framing; it is set and cleared within the same call.
    /// </summary>
    private bool isCalcuCenterPos = false;

    // 控制模式 0-Maya 1-WASD
    private static int controllState = 0;
    // 摄像机
    private Camera mainCamera;
    // 是否控制区域
    private bool isControll = true;

    void Awake()
    {
        // Cached once, so a camera tagged MainCamera must exist at Awake or every Update call
        // dereferences null.
        mainCamera = Camera.main;
    }
    void Start() {
    }
    // 设置控制模式
    public static void SetControllMode(int value)
    {
        // 0 selects the Maya-style branch and 1 the WASD branch of CameraFllowMouveRound; any
        // other value matches neither branch, so perspective camera movement stops.
        controllState = value;
    }
    void Update()
    {
        // All input here is ignored outside the 3D case scene state.
        if (FindUIObject.scenenState != ControllFuction.ScenenState.Case3D)
        {
            return;
        }
        if (!mainCamera.orthographic)
        {
            CheckPerspectControll();
        }
        else
        {
            CheckOthograhicControll();
        }
        // Axis and brush hotkeys follow the same gate as camera movement, so they are ignored
        // after the last click landed on UI.
        if(isControll)
        {
            // The else-if chain handles at most one of Space, 1, 2, 3 per frame, checked in that
            // order.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                FindUIObject.axisTrans.GetComponent<CoordAxisControl>().ChangeCoorTypeShow();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                FindUIObject.topPanelManage.controllFuction.ChangeAxisShowToggle(CoordTypeValue.Positon);
            }
            else if(Input.GetKeyDown(KeyCode.Alpha2))
            {
                FindUIObject.topPanelManage.controllFuction.ChangeAxisShowToggle(CoordTypeValue.Rotation);
            }
            else if(Input.GetKeyDown(KeyCode.Alpha3))
            {
                FindUIObject.topPanelManage.controllFuction.ChangeAxisShowToggle(CoordTypeValue.Scale);
            }
            // While brush picking is active, 8 shrinks the brush: sizes at or below 0.1 are set to
            // 0.1, and larger ones drop by 0.1.
            if(SelectThing.pickUPType==PickUPType.ThingBrush)
            {
                if(Input.GetKeyDown(KeyCode.Alpha8))
                {
                    if(FindUIObject.toolBrushThing.brushSize<=0.1f)
                    {
                        FindUIObject.toolBrushThing.brushSize = 0.1f;
                    }
                    else
                    {
                        FindUIObject.toolBrushThing.brushSize -= 0.1f;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Editor hotkeys, active only when nothing is being picked and a WeddingManager instance
    /// exists. Both camera paths call it before the isControll check, so these keys work even after
    /// a click on UI. In perspective, P toggles path playback unless edit mode is on, and while
    /// playback runs every later hotkey here is skipped.
    /// </summary>
    void ThingControllMethod()
    {
        if (SelectThing.pickUPType == PickUPType.NoPickUp && WeddingManager.Instance != null)
        {
            if(!mainCamera.orthographic)
            {

                if(Input.GetKeyDown(KeyCode.P))
                {
                    if(!WeddingManager.Instance.IsEditThingMode)
                    {
                        WeddingManager.Instance.MovePathToPlay(!WeddingManager.Instance.IsMovePathPlaying());
                    }
                }
                if(WeddingManager.Instance.IsMovePathPlaying())
                {
                    return;
                }
            }
            if(Input.GetKeyDown(KeyCode.L))
            {
                FindUIObject.topPanelManage.controllFuction.ChangeDayNightShow();
            }
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                SelectThing.DestroySelectObject();
            }
            // Only the left Control key is checked for these shortcuts, while the camera movement
            // methods treat either Control key as a modifier.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.D))
            {
                SelectThing.CloneSelectCurrentThingObject();
            }
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.C))
            {
                SelectThing.CopyThing();
            }
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.X))
            {
                SelectThing.CutThing();
            }
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.V))
            {
                SelectThing.PasteThing();
            }
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
            {
                // Selection highlights are cleared only when undo succeeds; a failed undo shows a
                // bubble tip instead.
                if(UndoManager.Instance.Undo())
                {
                    SelectThing.HideAllSelectState();
                }
                else
                {
                    FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法撤销");
                }
            }
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Y))
            {
                // Same pattern as undo: success clears selection highlights, failure shows a tip.
                if(UndoManager.Instance.Redo())
                {
                    SelectThing.HideAllSelectState();
                }
                else
                {
                    FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState("无法恢复");
                }
            }
        }
    }
    /// <summary>
    /// Orthographic frame: hotkeys, then the isControll update, then movement, then F framing.
    /// Framing runs even when isControll is false.
    /// </summary>
    void CheckOthograhicControll()
    {
        ThingControllMethod();
        // This block sets the flag and the next one clears it. A middle press over UI matches
        // neither, so the flag keeps its previous value.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
        {
            if (!SelectThing.IsPointOverGameObject(Input.mousePosition))
            {
                isControll = true;
            }
        }
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            if (SelectThing.IsPointOverGameObject(Input.mousePosition))
            {
                isControll = false;
            }
        }
        if (isControll)
        {
            OthographicMove();
        }
        OthograhicAlignAtView();
    }
    /// <summary>
    /// Without Alt, a middle drag pans at a rate scaled by orthographicSize. When the pointer is
    /// also off UI, CameraTransform(2) adds a second fixed-speed pan on the same drag, and WASD and
    /// wheel zoom run. With Alt held and the pointer off UI, middle pans and right drags zoom.
    /// </summary>
    private void OthographicMove()
    {
        if (!Input.GetKey(KeyCode.LeftAlt))
        {
            OthograhicCameraTransform();
        }
        if (!Input.GetKey(KeyCode.LeftAlt))
        {
            if (!SelectThing.IsPointOverGameObject(Input.mousePosition))
            {
                CameraTransform(2);
                ControllOthograhicMove();
                OthrographicScrollWheelZoom();
            }
        }
        else if (Input.GetKey(KeyCode.LeftAlt) && !SelectThing.IsPointOverGameObject(Input.mousePosition))
        {
            OthograhicCameraTransform();
            OthrographicMouseRightZoom();
        }
    }
    /// <summary>
    /// Same flow as the orthographic check, except that dragging the title bar also counts as UI:
    /// it blocks setting isControll and clears it on a left or right press.
    /// </summary>
    void CheckPerspectControll()
    {
        ThingControllMethod();
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
        {
            if (!SelectThing.IsPointOverGameObject(Input.mousePosition) && !FindUIObject.uITitleBar.IsMoving)
            {
                isControll = true;
            }
        }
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
        AlignAtView();
    }
    // 根据鼠标绕目标物旋转相机
    private void CameraFllowMouveRound()
    {
        // Maya mode: left drag free-looks unless a gizmo axis is being dragged, right drag pans on
        // the ground plane, the wheel dollies, middle drag pans in the view plane, and WASD and
        // Q/E fly. Holding Alt disables all of these in this mode.
        if (controllState == 0)
        {
            speedRotat = 150f;
            if (Input.GetMouseButton(0) && !Input.GetKey(KeyCode.LeftAlt))
            {
                if (!isCameraRotating)
                {
                    isCameraRotating = true;

                    // Euler x comes back in 0 to 360, so it is converted to signed before
                    // clamping: 350 becomes -10, which lies inside -40 to 45. Yaw 90 stores hPos
                    // -90, and the rebuild uses 180 + hPos = 90.
                    vPos = mainCamera.transform.rotation.eulerAngles.x;
                    hPos = mainCamera.transform.rotation.eulerAngles.y - 180;
                    vPos = vPos > 180 ? vPos - 360 : vPos;
                }
                else
                {
                    // Skipping free-look while a gizmo axis is dragged stops the camera from
                    // turning under the object being edited.
                    if (!SelectThing.IsControllAxis())
                    {
                        ObjectTrackMouseRoundWithSelf();
                    }
                }
            }
            else if (Input.GetMouseButton(1) && !Input.GetKey(KeyCode.LeftAlt))
            {
                // A right drag ends any rotate drag, so the next left drag reseeds its angles.
                isCameraRotating = false;
                MiddleMove(1);
            }
            else
            {
                isCameraRotating = false;
            }
            // 距离缩放
            if (!Input.GetKey(KeyCode.LeftAlt))
            {
                ZoomCameraDistance();
            }
            if (!Input.GetKey(KeyCode.LeftAlt))
            {
                // 滚轮平移
                CameraTransform(2);
                // Fly movement runs every frame in this mode, not only while dragging.
                ControllCameraMove();
                // 上下
                ControllCarmeraUpDown();
            }
        }
        else if (controllState == 1)
        {
            // WASD mode: right drag free-looks and keyboard flight continues. Without the right
            // button, flight also runs along with the Alt-based orbit, dolly and pan in
            // PerspectCameraRoundMouse. Unlike Maya mode, free-look does not check for a gizmo
            // drag.
            speedRotat = 200f;
            if (Input.GetMouseButton(1) && !Input.GetKey(KeyCode.LeftAlt))
            {
                if (!isCameraRotating)
                {
                    isCameraRotating = true;
                    vPos = mainCamera.transform.rotation.eulerAngles.x;
                    hPos = mainCamera.transform.rotation.eulerAngles.y - 180;
                    vPos = vPos > 180 ? vPos - 360 : vPos;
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
            if (!Input.GetKey(KeyCode.LeftAlt))
            {
                ZoomCameraDistance();
                CameraTransform(2);
            }
        }
    }
    // 控制左右移动
    private void MiddleMove(int butIndex)
    {
        // Pans on the horizontal plane: the camera moves along its local left and forward axes,
        // and then its original height is restored. This stops a pitched camera's forward axis
        // from raising or lowering it. Nothing happens while the pointer is outside the screen
        // rectangle.
        if (Input.GetMouseButton(butIndex))
        {
            if (Input.mousePosition.x < 0 || Input.mousePosition.x > Screen.width || Input.mousePosition.y < 0 || Input.mousePosition.y > Screen.height)
            {
                return;
            }
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                Vector3 tempPos = mainCamera.transform.position;
                // The speed ramps by 10 per second while the mouse moves and is reset to 10 on a
                // still frame. Because of the check before adding, it can end slightly above 15.
                if (transformSpeed < 15f)
                {
                    transformSpeed += Time.deltaTime * 10f;
                }
                mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
                // The negated speed makes upward mouse motion move the camera backward.
                mainCamera.transform.Translate(Vector3.forward * Input.GetAxis("Mouse Y") * Time.deltaTime * -transformSpeed);
                Vector3 pos = mainCamera.transform.position;
                pos.y = tempPos.y;
                mainCamera.transform.position = pos;
            }
            else
            {
                transformSpeed = 10f;
            }
        }
    }
    // 上下
    private void ControllCarmeraUpDown()
    {
        // Releasing Q or E resets the speed to 2. When both keys are held, E wins. Both directions
        // use the camera's local y, so a tilted camera moves along its own up axis.
        if (Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.E))
        {
            moveSpeed = 2f;
        }
        else if (Input.GetKey(KeyCode.E))
        {
            mainCamera.transform.Translate(new Vector3(0, Time.deltaTime * moveSpeed, 0));
            // moveSpeed is shared with ControllCameraMove, which runs first and resets it to 2 on
            // frames without WASD input. With Q or E alone, each frame therefore starts again from
            // 2.
            if (moveSpeed < 15f)
            {
                moveSpeed += Time.deltaTime * 15f;
            }
        }
        else if (Input.GetKey(KeyCode.Q))
        {
            mainCamera.transform.Translate(new Vector3(0, -Time.deltaTime * moveSpeed, 0));
            if (moveSpeed < 15f)
            {
                moveSpeed += Time.deltaTime * 15f;
            }
        }
    }
    // 缩放
    private void ZoomCameraDistance()
    {
        // Dollies along the view direction by wheel times scrollSpeed: a wheel value of 0.1 at
        // speed 5 moves 0.5 units forward. It is skipped over UI.
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            if (!SelectThing.IsPointOverGameObject(Input.mousePosition))
            {
                disatance = Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
                mainCamera.transform.position = mainCamera.transform.rotation * new Vector3(0, 0, disatance) + mainCamera.transform.position;
                // Consecutive scrolling frames raise the step multiplier by 5 per second; a frame
                // with no wheel input resets it to 5.
                if (scrollSpeed < 15f)
                {
                    scrollSpeed += Time.deltaTime * 5f;
                }
            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") == 0)
        {
            scrollSpeed = 5f;
        }
    }
    private void OthrographicScrollWheelZoom()
    {
        // The step is finer below size 1, and the size never drops below 0.05. For example, size 2
        // with wheel 0.1 uses a step of 0.5 and becomes 1.5, and size 0.3 with wheel 0.1 uses a
        // step of 0.05 and becomes 0.25.
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            if (mainCamera.orthographicSize < 1)
            {
                scrollSpeed = 0.5f;
            }
            else
            {
                scrollSpeed = 5f;
            }
            disatance = Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
            if (mainCamera.orthographicSize - disatance < 0.05f)
            {
                mainCamera.orthographicSize = 0.05f;
            }
            else
            {
                mainCamera.orthographicSize = mainCamera.orthographicSize - disatance;
            }
        }
    }
    private void OthrographicMouseRightZoom()
    {
        // Right-drag zoom uses steps of 0.1 below size 1 and 0.5 otherwise. Horizontal motion
        // takes precedence, and vertical motion is used only when there is no horizontal motion in
        // the frame.
        if (Input.GetMouseButton(1))
        {
            if (mainCamera.orthographicSize < 1)
            {
                scrollSpeed = 0.1f;
            }
            else
            {
                scrollSpeed = 0.5f;
            }
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                if (Input.GetAxis("Mouse X") != 0)
                {
                    disatance = Input.GetAxis("Mouse X") * scrollSpeed;
                    if (mainCamera.orthographicSize - disatance < 0.05f)
                    {
                        mainCamera.orthographicSize = 0.05f;
                    }
                    else
                    {
                        mainCamera.orthographicSize = mainCamera.orthographicSize - disatance;
                    }
                }
                else
                {
                    disatance = Input.GetAxis("Mouse Y") * scrollSpeed;
                    if (mainCamera.orthographicSize - disatance < 0.05f)
                    {
                        mainCamera.orthographicSize = 0.05f;
                    }
                    else
                    {
                        mainCamera.orthographicSize = mainCamera.orthographicSize - disatance;
                    }
                }
            }
        }
    }
    /// <summary>
    /// F frames the last selected transform. Only selections carrying a SceneObjectRecordUIItem
    /// with a thing object count. A light is centred on its pivot, with the camera turned to it and
    /// placed 3 units away along the current line of sight. Any other object uses its renderer
    /// bounds.
    /// </summary>
    public void AlignAtView()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            if (isCalcuCenterPos)
            {
                return;
            }
            isCalcuCenterPos = true;
            List<Transform> selectObject = SelectThing.GetCurrSelectList();
            if (selectObject.Count > 0)
            {
                Vector3 center = Vector3.zero;
                SceneObjectRecordUIItem recordUIItem = selectObject[selectObject.Count - 1].GetComponent<SceneObjectRecordUIItem>();
                if (recordUIItem && recordUIItem.objectListItem != null && recordUIItem.objectListItem.GetThingObject() != null)
                {
                    if (recordUIItem.objectListItem.GetThingObject().IsLight)
                    {
                        center = selectObject[selectObject.Count - 1].position;
                        mainCamera.transform.LookAt(center);
                        Vector3 dir = (center - mainCamera.transform.position).normalized;
                        mainCamera.transform.position = center - dir * 3;
                    }
                    else
                    {
                        Bounds bd = CalculatSelectObjCenterPos(selectObject[selectObject.Count - 1]);
                        center = bd.center;
                        // The camera distance is 1.5 times the larger of the x and y extents,
                        // measured along the object's own rotated forward axis. For example,
                        // bounds of 2 by 1 place the camera 3 units out, and it then looks back at
                        // the centre.
                        float size = bd.size.x > bd.size.y ? bd.size.x : bd.size.y;
                        size = size > 0 ? size : -size;
                        Vector3 pos = center + selectObject[selectObject.Count - 1].rotation * (Vector3.forward * (size * 1.5f));
                        mainCamera.transform.position = pos;
                        mainCamera.transform.LookAt(center);
                    }
                }
            }
            isCalcuCenterPos = false;
        }
    }
    /// <summary>
    /// Orthographic F framing uses the same selection rules. A light only sets the size to 3 and
    /// leaves the camera position unchanged. Any other object sets the size to its larger x or y
    /// extent and moves the camera over the bounds centre in x and z, keeping its height.
    /// </summary>
    public void OthograhicAlignAtView()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            if (isCalcuCenterPos)
            {
                return;
            }
            isCalcuCenterPos = true;
            List<Transform> selectObject = SelectThing.GetCurrSelectList();
            if (selectObject.Count > 0)
            {
                Vector3 center = Vector3.zero;
                SceneObjectRecordUIItem recordUIItem = selectObject[selectObject.Count - 1].GetComponent<SceneObjectRecordUIItem>();
                if (recordUIItem && recordUIItem.objectListItem != null && recordUIItem.objectListItem.GetThingObject() != null)
                {
                    if (recordUIItem.objectListItem.GetThingObject().IsLight)
                    {
                        center = selectObject[selectObject.Count - 1].position;
                        mainCamera.orthographicSize = 3;
                    }
                    else
                    {
                        Bounds bd = CalculatSelectObjCenterPos(selectObject[selectObject.Count - 1]);
                        center = bd.center;
                        float size = bd.size.x > bd.size.y ? bd.size.x : bd.size.y;
                        mainCamera.orthographicSize = size;
                        mainCamera.transform.position = new Vector3(center.x, mainCamera.transform.position.y, center.z);
                    }
                }
            }
            isCalcuCenterPos = false;
        }
    }
    /// <summary>
    /// Builds combined world bounds from child renderers, leaving out names ending in _view or
    /// _shadow and any renderer with a ParticleSystem. The bounds start at the average of those
    /// centres, which lies inside their union, so encapsulating does not drag in the world origin.
    /// If no renderer qualifies, the result has zero size at the origin.
    /// </summary>
    private Bounds CalculatSelectObjCenterPos(Transform trans)
    {
        Vector3 centerPos = Vector3.zero;
        Renderer[] renderers = trans.GetComponentsInChildren<Renderer>();
        List<Renderer> tempRenderers = new List<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (!renderers[i].name.EndsWith("_view") && !renderers[i].name.EndsWith("_shadow")
                && renderers[i].transform.GetComponent<ParticleSystem>() == null)
            {
                centerPos += renderers[i].bounds.center;
                tempRenderers.Add(renderers[i]);
            }
        }
        if (tempRenderers.Count > 0)
        {
            centerPos /= tempRenderers.Count;
        }
        Bounds bounds = new Bounds(centerPos, Vector3.zero);
        foreach (var renderer1 in tempRenderers)
        {
            bounds.Encapsulate(renderer1.bounds);
        }
        return bounds;
    }
    /// <summary>
    /// Alt gestures in WASD mode. Left drag orbits the average render centre of all selected
    /// objects: first yaw around world up, then pitch around the camera's right axis. With nothing
    /// selected, the camera first looks at a point 3 units ahead and orbits that point.
    /// </summary>
    private void PerspectCameraRoundMouse()
    {
        if (Input.GetKey(KeyCode.LeftAlt))
        {
            if (Input.GetMouseButton(0))
            {
                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
                {
                    // 先获取当前模型的中点
                    Vector3 center = Vector3.zero;
                    List<Transform> selectObject = SelectThing.GetCurrSelectList();
                    if (selectObject.Count > 0)
                    {
                        for (int i = 0; i < selectObject.Count; i++)
                        {
                            center+=CalculatSelectObjCenterPos(selectObject[i]).center;
                        }
                        center /= selectObject.Count;
                        // 围绕已选模型旋转
                        mainCamera.transform.RotateAround(center, Vector3.up, Input.GetAxis("Mouse X") * Time.deltaTime * speedRotat);
                        mainCamera.transform.RotateAround(center, mainCamera.transform.right, -Input.GetAxis("Mouse Y") * Time.deltaTime * speedRotat);
                    }
                    else
                    {
                        // 围绕中点
                        center = mainCamera.transform.position + mainCamera.transform.forward * 3;
                        mainCamera.transform.LookAt(center);
                        mainCamera.transform.RotateAround(center, Vector3.up, Input.GetAxis("Mouse X") * Time.deltaTime * speedRotat);
                        mainCamera.transform.RotateAround(center, mainCamera.transform.right, -Input.GetAxis("Mouse Y") * Time.deltaTime * speedRotat);
                    }
                }
            }
            else if (Input.GetMouseButton(1))
            {
                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
                {
                    scrollSpeed = 0.07f;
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
                // GetMouseButtonDown starts one coroutine per press. After that press, the pan
                // continues while the middle button is held, even if Alt is released.
                StartCoroutine(MiddleMove());
            }
        }
    }
    /// <summary>
    /// Pans in the view plane at a fixed speed of 5 once per frame, and ends on the first frame the
    /// middle button is up.
    /// </summary>
    IEnumerator MiddleMove()
    {
        while (Input.GetMouseButton(2))
        {
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                transformSpeed = 5f;
                mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
                mainCamera.transform.Translate(Vector3.up * Input.GetAxis("Mouse Y") * Time.deltaTime * -transformSpeed);
            }
            yield return null;
        }
    }
    /// <summary>
    /// Pans in the view plane at a fixed speed of 10 while the given button is held and the pointer
    /// is off UI. This also resets the shared pan speed used by the ramp in MiddleMove.
    /// </summary>
    private void CameraTransform(int button)
    {
        if (Input.GetMouseButton(button))
        {
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                if (!SelectThing.IsPointOverGameObject(Input.mousePosition))
                {
                    transformSpeed = 10f;
                    mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
                    mainCamera.transform.Translate(Vector3.up * Input.GetAxis("Mouse Y") * Time.deltaTime * -transformSpeed);
                }
            }
        }
    }
    private void OthograhicCameraTransform()
    {
        if (Input.GetMouseButton(2))
        {
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                // The pan speed equals orthographicSize, so panning covers a similar share of the
                // view at any zoom. At size 10, the same mouse motion pans twice as far as at size
                // 5.
                transformSpeed = mainCamera.orthographicSize;
                mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);
                mainCamera.transform.Translate(Vector3.up * Input.GetAxis("Mouse Y") * Time.deltaTime * -transformSpeed);
            }
        }
    }
    private void ObjectTrackMouseRoundWithSelf()
    {
        // Each moving frame adds 10 to the rotation speed while it is at or below 200; a still
        // frame sets it to 100. The pitch is clamped, and the rotation is rebuilt with zero roll.
        // A Slerp factor of 1 returns the target rotation directly.
        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
        {
            if (speedRotat <= 200)
            {
                speedRotat += 10f;
            }
            hPos += Input.GetAxis("Mouse X") * Time.deltaTime * speedRotat;
            vPos -= Input.GetAxis("Mouse Y") * Time.deltaTime * speedRotat;
            vPos = Mathf.Clamp(vPos, camerMinAngle, camerMaxAngle);
            mainCamera.transform.rotation = Quaternion.Slerp(mainCamera.transform.rotation, Quaternion.Euler(vPos, 180 + hPos, 0), 1f);
        }
        else
        {
            speedRotat = 100;
        }
    }
    public void ControllCameraMove()
    {
        // Holding either Control key disables flight, so Ctrl+D and similar shortcuts do not also
        // move the camera.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            return;
        }
        float W = Input.GetAxis("Horizontal");
        float D = Input.GetAxis("Vertical");
        if (W != 0 || D != 0)
        {
            // Translation is in local space, so forward follows the view pitch. The speed ramps by
            // 10 per second toward 10 and resets to 2 when both axes are zero.
            mainCamera.transform.Translate(new Vector3(W * Time.deltaTime * moveSpeed, 0, D * Time.deltaTime * moveSpeed));
            if (moveSpeed < 10f)
            {
                moveSpeed += Time.deltaTime * 10f;
            }
        }
        else
        {
            moveSpeed = 2f;
        }
    }
    public void ControllOthograhicMove()
    {
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            return;
        }
        float W = Input.GetAxis("Horizontal");
        float D = Input.GetAxis("Vertical");
        if (W != 0 || D != 0)
        {
            // Translation is in world space, so WASD moves along world x and z whatever the
            // camera's tilt. The speed ramps by 1 per second toward 5 and resets to 2 when idle.
            mainCamera.transform.Translate(new Vector3(W * Time.deltaTime * moveSpeed, 0, D * Time.deltaTime * moveSpeed), Space.World);
            if (moveSpeed < 5f)
            {
                moveSpeed += Time.deltaTime;
            }
        }
        else
        {
            moveSpeed = 2f;
        }
    }
}
