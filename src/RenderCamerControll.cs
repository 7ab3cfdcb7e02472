/*
 * Each frame that RenderImageManage.largeCamera exists, turns mouse and keyboard input into camera
 * moves or 2D map moves. A mouse press is classified by a UI raycast: a target rated 1 starts a 3D
 * drag, 2 starts a 2D drag, anything else neither, and releasing any button ends both. With no
 * drag, the wheel zooms the camera over a type-1 target or scales the 2D canvas around the cursor
 * over a type-2 target. During a 3D drag, left drag orbits, right drag pans flat, middle drag
 * slides the camera in its view plane, and WASD/QE move it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 相机控制
/// </summary>
public class RenderCamerControll : MonoBehaviour
{
    /// <summary>
    /// The vertical orbit angle is clamped to this range in degrees. The fields are static, so
    /// every instance shares them.
    /// </summary>
    public static float camerMinAngle = -40; //观察角度最小值限制
    public static float camerMaxAngle = 45;//观察角度最大值限制
    /// <summary>
    /// Orbit speed rises by 10 on each frame the mouse moves while it is at most 200, so it peaks
    /// at 210. It drops to 100 on any still frame.
    /// </summary>
    private float cameraRotSpeed = 150.0f;//数值越大物体移动速度越快
    private float cameraRotHAngle = 0.0f; //观察角度Y             
    private float cameraRotVAngle = 0.0f; //观察角度X              
    private bool isCameraRotating = false; //是否处在旋转状态             
    private float camearMoveSpeed = 2f;//数值越大相机移动速度越快
    private float scrollSpeed = 5.0f;//数值越大滚轮移动速度越快
    private float transformSpeed = 10f; //数值越大相机位移速度越快           
    private float disatance = 0; //滚轮imputdistance            
    private Camera mainCamera; //改变的相机          
    private bool isScrollWheel = false; //滚轮是否启动           
    private bool isFirstScrollWheel = false;//第一次滚滚轮      
    /// <summary>
    /// Holds the current canvas scale. The wheel adds its axis value here, and ScaleCanvas clamps
    /// the result to 0.3–3 and writes it back.
    /// </summary>
    public float scaleVaule = 1.0f;//整个建筑的放大倍速       
    /// <summary>
    /// 0 means no target, 1 a 3D target and 2 a 2D target. It is set only on frames where the wheel
    /// moves and no drag is active.
    /// </summary>
    private int mouseOverObject;//鼠标当前位置
    /// <summary>
    /// Marks that the current 2D drag has captured its start positions. It is cleared on any button
    /// release.
    /// </summary>
    private bool isMiddle = false;//选择是切换视角还是移动平移
    private bool is2DOperatoring = false;//是否在进行2D平台的操作
    private bool is3DOperatoring = false;//是否在进行3D操作
    private Vector3 map2dStartPos = Vector3.zero;//2D平台地图初始化时候的位置
    private Vector3 mouseStartPos = Vector3.zero;//鼠标在开始滑动时候的屏幕位置

    // Update is called once per frame
    public void Update()
    {
        if (RenderImageManage.largeCamera != null)
        {
            mainCamera = RenderImageManage.largeCamera;
            // A press is classified only on the frame a button goes down, so a drag keeps its mode
            // even after the cursor leaves the target.
            if (Input.GetMouseButtonDown(2) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0))
            {
                int type = IsPointOverGameObject(Input.mousePosition);
                if (type == 1)
                {
                    is3DOperatoring = true;
                }
                else if (type == 2)
                { 
                    is2DOperatoring = true;
                }
                else
                {
                    is3DOperatoring = false;
                    is2DOperatoring = false;
                } 
            }
            if (Input.GetMouseButtonUp(2) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(0))
            {
                isMiddle = false;
                // On release, both modes are cleared wherever the cursor is, and a rotation drag
                // ends so the next one starts from the camera's current angles.
                is3DOperatoring = false;
                isCameraRotating = false;
                is2DOperatoring = false;
            }
            if (!is3DOperatoring && !is2DOperatoring)
            {
                if (Input.GetAxis("Mouse ScrollWheel") != 0)
                {
                    // True only on the first frame of a run of non-zero wheel frames. For example,
                    // three wheel frames in a row give true, false, false; a frame with zero input
                    // ends the run.
                    isFirstScrollWheel = !isScrollWheel;
                    isScrollWheel = true;
                    mouseOverObject = IsPointOverGameObject(Input.mousePosition);
                }
                else
                {
                    isScrollWheel = false;
                    isFirstScrollWheel = false;
                    mouseOverObject = 0;
                }
            }
            else
            {
                isScrollWheel = false;
                isFirstScrollWheel = false;
                mouseOverObject = 0;
            }
            // The 3D step runs first, then the 2D drag or wheel scaling. During a drag
            // mouseOverObject is 0, so wheel zoom and wheel scaling are both skipped.
            CheckPerspectControll();
            if (is2DOperatoring)
            {
                OnMoveMeshBackGround();
            }
            else if (mouseOverObject == 2)
            {
                OnScrollWheelControll();
            }
        }
    }
    /// <summary>
    /// 拖拽移动2D平台地图
    /// </summary>
    public void OnMoveMeshBackGround()
    {
        if (is2DOperatoring)
        {
            if (!isMiddle)
            {
                isMiddle = true;
                map2dStartPos = FindUIObject.renderImageManage.GetBackNode().position;
                mouseStartPos = Input.mousePosition;
            }
            // The map follows the screen delta of the mouse. For example, a map that started at
            // (100,50) with the mouse at (400,300) moves to (120,40) when the mouse reaches
            // (420,290).
            Vector3 currMapPosition = Input.mousePosition - mouseStartPos + map2dStartPos;
            FindUIObject.renderImageManage.GetBackNode().position = currMapPosition;
        }
    }
    /// <summary>
    /// 处理滚轮
    /// </summary>
    public void OnScrollWheelControll()
    {
        if (isScrollWheel)
        {
            scaleVaule += Input.GetAxis("Mouse ScrollWheel");
            if (isFirstScrollWheel)
            {
                // On the first wheel frame the scaling centre moves to the cursor. The back node's
                // world position is saved and restored around that move, so the map does not jump
                // on screen.
                Vector3 localPos = FindUIObject.renderImageManage.GetBackNode().position;
                FindUIObject.renderImageManage.SetCenterNodePosition(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                FindUIObject.renderImageManage.GetBackNode().position = localPos;
            }
            ScaleCanvas(scaleVaule);
        }
    }
    /// <summary>
    /// 设置整个建筑体的放大倍速
    /// </summary>
    /// <param name="value">0.3f-3f</param>
    public void ScaleCanvas(float value)
    {

        // Clamps the scale: 0.1 becomes 0.3 and 3.4 becomes 3. The clamped value is written back
        // to scaleVaule, so wheel input cannot build up past the limits. Both branches apply the
        // same x/y scale with z fixed at 1.
        if (value < 1.0f)
        {
            if (value < 0.3f)
            {
                value = 0.3f;
            }
            FindUIObject.renderImageManage.SetCenterNodeScale(new Vector3(value, value, 1.0f));
        }
        else if (value >= 1f)
        {
            if (value > 3f)
            {
                value = 3.0f;
            }
            FindUIObject.renderImageManage.SetCenterNodeScale(new Vector3(value, value, 1.0f));
        }
        // The flag is set on every call, even when the clamped scale did not change.
        UILableChange.IsChange = true;
        scaleVaule = value;
    }
    /// <summary>
    /// 判断鼠标是否在对象上
    /// </summary>
    /// <param name="screenPos">鼠标在屏幕中的位置</param>
    /// <returns>是否在对象上</returns>
    public static int IsPointOverGameObject(Vector2 screenPos)
    {
        int where = 0;
        PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = screenPos;
        eventDataCurrentPosition.pressPosition = screenPos;
        List<RaycastResult> results = new List<RaycastResult>();
        // Only results[0], the front-most hit in the event system's sorted list, decides the type;
        // objects behind it are ignored.
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        if (results.Count > 0)
        {
            if (RenderImageManage.IsCanOperator(results[0].gameObject)==1)
            {
                where = 1;
            }
            else if (RenderImageManage.IsCanOperator(results[0].gameObject) == 2)
            {
                where = 2;
            }
        }
        return where;
    }
    /// <summary>
    /// 相机的视角改变，拖拽，滚动改变距离
    /// </summary>
    private void CheckPerspectControll()
    {
        // A 3D drag takes priority. Wheel zoom needs a type-1 target under the cursor and no drag
        // active.
        if (is3DOperatoring)
        {
            CameraFllowMouveRound();
        }
        else if(mouseOverObject==1)
        {
            ZoomCameraDistance();
        }
    }
    /// <summary>
    /// 相机视角变化
    /// </summary>
    private void CameraFllowMouveRound()
    {
        if (Input.GetMouseButton(0))
        {
            if (!isCameraRotating)
            {//第一次进入上一次旋转角度
                isCameraRotating = true;
                // On the first frame of a left drag the angles are read from the camera rather
                // than changed. An X angle above 180 is shifted, so 350 becomes -10 and the
                // -40..45 clamp works. Yaw is stored minus 180 because the rotation step adds 180
                // back.
                cameraRotVAngle = mainCamera.transform.rotation.eulerAngles.x;
                cameraRotHAngle = mainCamera.transform.rotation.eulerAngles.y - 180;
                cameraRotVAngle = cameraRotVAngle > 180 ? cameraRotVAngle - 360 : cameraRotVAngle;
            }
            else
            {
                ObjectTrackMouseRoundWithSelf();
            }
        }
        else if (Input.GetMouseButton(1))
        {
            // Clearing this makes the next left drag re-read its angles from the camera.
            isCameraRotating = false;
            MiddleMove(1);
        }
        // These steps run on every frame of a 3D drag, whatever button is held, so the middle drag
        // and the keys work alongside orbiting.
        CameraTransform(2);
        ControllCameraMove();
        ControllCarmeraUpDown();
    }
    /// <summary>
    /// 以物体为中心点周围旋转
    /// </summary> 
    private void ObjectTrackMouseRoundWithSelf()
    {
        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
        {
            if (cameraRotSpeed <= 200)
            {
                cameraRotSpeed += 10.0f;
            }
            cameraRotHAngle += Input.GetAxis("Mouse X") * Time.deltaTime * cameraRotSpeed; //已积累的Y轴转动
            cameraRotVAngle -= Input.GetAxis("Mouse Y") * Time.deltaTime * cameraRotSpeed; //已积累的X轴转动        
            cameraRotVAngle = Mathf.Clamp(cameraRotVAngle, camerMinAngle, camerMaxAngle); //角度限制
            // A Slerp with t = 1 gives the target rotation directly.
            mainCamera.transform.rotation = Quaternion.Slerp(mainCamera.transform.rotation, 
                Quaternion.Euler(cameraRotVAngle, 180 + cameraRotHAngle, 0), 1);
            FindUIObject.renderImageManage.GetPositionAndAngle();
        }
        else
        {
            cameraRotSpeed = 100;
        }

    }
    /// <summary>
    ///  平移相机
    /// </summary>
    /// <param name="butIndex"> 0 鼠标左键 1鼠标右键 2鼠标中键3 4 为辅助键</param>
    private void MiddleMove(int butIndex)
    {
        if (Input.GetMouseButton(butIndex))
        {
            // Panning stops while the cursor is outside the screen.
            if (Input.mousePosition.x < 0
                || Input.mousePosition.x > Screen.width
                || Input.mousePosition.y < 0
                || Input.mousePosition.y > Screen.height)
            {
                return;
            }
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                Vector3 fromPosition = mainCamera.transform.position;//获取相机的之前的位置
                // Pan speed climbs from 10 at 10 per second while the mouse moves, stopping once
                // it reaches 15 or slightly above. It resets to 10 on a still frame.
                if (transformSpeed < 15f)
                {
                    transformSpeed += (Time.deltaTime * 10f);
                }
                mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);//鼠标左右移动，相机也左右移动
                mainCamera.transform.Translate(Vector3.forward * Input.GetAxis("Mouse Y") * Time.deltaTime * -transformSpeed);//鼠标上下移动，相机前后移动
                Vector3 toPositon = mainCamera.transform.position;//获取平移后相机的位置
                // Restoring the old height keeps the pan horizontal; a forward move on a tilted
                // camera would otherwise change y.
                toPositon.y = fromPosition.y;//让相机的Y轴不变，平移后相机的位置
                mainCamera.transform.position = toPositon;//让相机平移
                FindUIObject.renderImageManage.GetPositionAndAngle();
            }
            else
            {
                transformSpeed = 10.0f;
            }
        }
    }
    /// <summary>
    /// 按一次鼠标滚轮，相机就会缩放一次
    /// </summary>
    private void ZoomCameraDistance()
    {
        if (isScrollWheel)
        {
            disatance = Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;//获取鼠标值
            // Moves along the camera's forward axis by wheel × speed. For example, wheel 0.1 at
            // speed 5 moves 0.5 units forward, and a negative wheel value moves back.
            mainCamera.transform.position = mainCamera.transform.rotation * new Vector3(0, 0, disatance) + mainCamera.transform.position;
            if (scrollSpeed < 15)
            {
                scrollSpeed += Time.deltaTime * 5f;
            }          
            FindUIObject.renderImageManage.GetPositionAndAngle();
        }
        else
        {
            scrollSpeed = 5;
        }
    }
    /// <summary>
    /// 直接移动camera位置
    /// </summary>
    /// <param name="button">2为中键滚动</param>
    private void CameraTransform(int button)
    {
        if (Input.GetMouseButton(button))
        {
            if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            {
                // Middle drag uses a fixed speed of 10. It writes transformSpeed, which MiddleMove
                // also reads.
                transformSpeed = 10;
                mainCamera.transform.Translate(Vector3.left * Input.GetAxis("Mouse X") * Time.deltaTime * transformSpeed);//鼠标左右移动，相机也左右移动
                mainCamera.transform.Translate(Vector3.up * Input.GetAxis("Mouse Y") * Time.deltaTime * -transformSpeed);//鼠标上下移动，相机也上下移动 
                FindUIObject.renderImageManage.GetPositionAndAngle();
            }
        }
    }
    /// <summary>
    /// 键盘监听，相机移动：W S向前，向后移动，A D向左，向右移动
    /// </summary>
    public void ControllCameraMove()
    {
        // While either Ctrl key is held, WASD movement is skipped entirely.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            return;
        }
        var horizontalSpeed = Input.GetAxis("Horizontal");//获取水平
        var verticalSpeed = Input.GetAxis("Vertical");//获取垂直
        if (horizontalSpeed != 0 || verticalSpeed != 0)
        {
            // Translate works in local space, so movement follows the camera's facing, including
            // its tilt.
            mainCamera.transform.Translate(new Vector3((horizontalSpeed *
                 Time.deltaTime * camearMoveSpeed), 0, (verticalSpeed *
                  Time.deltaTime * camearMoveSpeed)));
            if (camearMoveSpeed < 10)
            {
                camearMoveSpeed += Time.deltaTime * 10f;
            }
            FindUIObject.renderImageManage.GetPositionAndAngle();
        }
        else
        {
            camearMoveSpeed = 2;
        }
    }
    /// <summary>
    /// 相机上下移动，键盘Q，E
    /// </summary>
    private void ControllCarmeraUpDown()
    {
        // camearMoveSpeed is shared with WASD movement, so ramping either one affects the other.
        // Q/E ramps it by 15 per second, stopping once it reaches 15 or slightly above, and a key
        // release resets it to 2.
        if (Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.E))
        {
            camearMoveSpeed = 2;
        }
        else if (Input.GetKey(KeyCode.E))
        {
            mainCamera.transform.Translate(new Vector3(0, Time.deltaTime * camearMoveSpeed, 0));
            if (camearMoveSpeed < 15)
            {
                camearMoveSpeed += Time.deltaTime * 15f;
            }
        }
        else if (Input.GetKey(KeyCode.Q))
        {
            mainCamera.transform.Translate(new Vector3(0, -Time.deltaTime * camearMoveSpeed, 0));
            if (camearMoveSpeed < 15)
            {
                camearMoveSpeed += Time.deltaTime * 15f;
            }
        }
    }
}
