/*
 * Shows a clone of chosen scene objects in a separate preview rig loaded from a prefab, and saves
 * that preview, the main camera or the screen to PNG files. ToDisplay builds or reactivates the
 * rig and clones, centres and scales the selection. It then runs ResetThingSize,
 * AutoGetUpAngleAndShadow, SetUpAngleAndShadow and AdjustDistance in that order, filling static
 * state that SetViewAngle, AdjustDistance and the turn methods read later, so those need ToDisplay
 * first. Update on an attached instance advances the turn and shows or hides the debug box.
 * SaveHall2DToPng2 can keep one screen frame and stack it under a later one before cropping to
 * non-background pixels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class RTShowThing : MonoBehaviour
{
    /// <summary>
    /// Root of the instantiated RTCamera prefab. It is null until the first ToDisplay; after that
    /// this class only activates or deactivates it and never destroys it.
    /// </summary>
    private static GameObject m_RTCameraRoot = null;
    /// <summary>
    /// Child named "Camera" of the rig; ToDisplay limits its culling mask to the preview layer.
    /// </summary>
    private static Camera m_RTCamera = null;
    /// <summary>
    /// Child named "Workbench"; it holds the clone root, the shadow camera and the shadow plane,
    /// and its yaw carries both the turn and the view-angle offset.
    /// </summary>
    private static GameObject m_Workbench = null;
    /// <summary>
    /// "ThingRoot" holding the clones of the current selection; ToHide destroys it.
    /// </summary>
    private static GameObject m_CloneObject = null;
    /// <summary>
    /// Camera pitch choice: 0 looks down 20 degrees with a -30 degree workbench yaw and may show
    /// the ground shadow, 1 is level, 2 looks up 20 degrees.
    /// </summary>
    private static int m_UpAngle = 0; // 0,1,2
    /// <summary>
    /// Set when a Thing or Background object has a child whose name contains "_shadow" after its
    /// first character; it hides the shadow camera and plane.
    /// </summary>
    private static bool m_HasSelfShadow = false;

    /// <summary>
    /// Last clamped distance factor in [-1, 1], kept so SetViewAngle can re-place the camera
    /// without changing the zoom.
    /// </summary>
    private static float m_CameraDistFactor = 0;

    /// <summary>
    /// Combined bounds centre from ResetThingSize. It places the rig and is then zeroed, because
    /// the clones are re-centred on the clone root's origin.
    /// </summary>
    private static Vector3 m_ThingCenter;
    /// <summary>
    /// Combined bounds size, multiplied by the same factor as the clone root when the object is
    /// enlarged.
    /// </summary>
    private static Vector3 m_ThingSize;
    /// <summary>
    /// While true, Update rotates the workbench; TurnStart and TurnStop only flip these flags.
    /// </summary>
    private static bool m_IsTurnning = false;
    private static bool m_IsTurnLeft = false;
    /// <summary>
    /// Accumulated turn in degrees, never wrapped. ToDisplay resets it to 0, and
    /// SetUpAngleAndShadow does not.
    /// </summary>
    private static float m_TurnAngle = 0;

    /// <summary>
    /// Shared target loaded once from Resources for the single main-camera render in ToDisplayCase.
    /// </summary>
    private static RenderTexture m_TargetTexture = null;
    /// <summary>
    /// Capture buffer reused by SaveHall2DToPng while the capture region keeps the same size.
    /// </summary>
    private static Texture2D m_Hall2DTexture = null;
    /// <summary>
    /// Frame kept by a stepOne call of SaveHall2DToPng2 when its bottom row holds content; the next
    /// call stacks it and then destroys it.
    /// </summary>
    private static Texture2D m_Hall2DAppTexture = null;
    private static bool m_Hall2DAppHasMore = false;
    public static bool hall2DAppHasMore { get { return m_Hall2DAppHasMore; } }
    /// <summary>
    /// Name prefixes; a Thing whose first child starts with one of these keeps the level view
    /// (angle 1).
    /// </summary>
    private static string[] middleThingPre = new string[]
    {"kt-", "fabric-", "chairback-", "photo-", "cakedecorate-", "photoframel-"};

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Turning runs only while the rig exists and is active, so ToHide pauses it without
        // clearing the flag.
        if (m_IsTurnning && m_RTCameraRoot && m_RTCameraRoot.activeSelf)
        {
            // Degrees per second; at 60 fps one frame adds about 20 * 0.0167 = 0.33 degrees.
            float speed = 20;
            if (!m_IsTurnLeft)
            {
                speed = -speed;
            }

            // The rotation is applied before the angle is advanced, so each frame shows the
            // previous frame's angle. The left offset keeps view 0 yawed by -30 degrees while it
            // turns.
            m_Workbench.transform.rotation = Quaternion.Euler(new Vector3(0, m_TurnAngle + GetLeftOffsetAngle(), 0));
            m_TurnAngle += speed * Time.deltaTime;
        }

        // debug
        if (m_DebugBoundBox)
        {
            // Acts only when the flag and the box state differ, so SetActive is not called every
            // frame.
            if (m_ShowDebugBound && !m_DebugBoundBox.activeSelf)
            {
                m_DebugBoundBox.SetActive(true);
            }
            else if (!m_ShowDebugBound && m_DebugBoundBox.activeSelf)
            {
                m_DebugBoundBox.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only sets state; the rotation itself happens in Update.
    /// </summary>
    public static void TurnStart(bool isLeft)
    {
        m_IsTurnning = true;
        m_IsTurnLeft = isLeft;
    }

    public static void TurnStop()
    {
        m_IsTurnning = false;
    }

    /// <summary>
    /// Values outside 0..2 fall back to 0. The camera pitch and shadows are re-applied, then the
    /// camera is placed again with the stored distance factor.
    /// </summary>
    public static void SetViewAngle(int upAngle)
    {
        if (upAngle < 0 || upAngle > 2)
        {
            upAngle = 0;
        }

        m_UpAngle = upAngle;
        SetUpAngleAndShadow();
        AdjustCamera(m_CameraDistFactor);
    }

    /// <summary>
    /// Maps a slider value 0..1, clamped, to a reversed factor: 0 -&gt; 1 (farthest), 0.5 -&gt; 0,
    /// 1 -&gt; -1 (nearest).
    /// </summary>
    public static void AdjustDistance(float factor)
    {
        if (factor < 0)
        {
            factor = 0;
        }
        else if (factor > 1)
        {
            factor = 1;
        }

        // [-1, 1]
        float distFactor = 1 - factor * 2;

        AutoCenter(distFactor);
    }

    /// <summary>
    /// Raises the workbench by the centre height and lowers every child except the shadow camera by
    /// the same amount. After ToDisplay the centre is zero, so both offsets are 0. The shadow plane
    /// goes to 0.51 of the object height below the centre, just under the bounds: a height of 4
    /// puts it at -2.04 against a bottom at -2.
    /// </summary>
    private static void AutoCenter(float distFactor)
    {
        m_Workbench.transform.localPosition = new Vector3(0, m_ThingCenter.y, 0);
        for (int i = 0; i < m_Workbench.transform.childCount; ++i)
        {
            GameObject child = m_Workbench.transform.GetChild(i).gameObject;
            if (child.name != "ShadowCamera")
            {
                if (child.name == "ShadowPlane")
                {
                    child.transform.localPosition = new Vector3(0, -m_ThingSize.y * 0.51f, 0);
                }
                else
                {
                    child.transform.localPosition = new Vector3(0, -m_ThingCenter.y, 0);
                }
            }
        }

        AdjustCamera(distFactor);
    }

    /// <summary>
    /// Places the camera on its own view axis behind the centre at distance maxSize*2.4 +
    /// camDistFix*factor, where camDistFix is 1.2*maxSize and is quadrupled for positive factors.
    /// Only the x and y sizes count. With maxSize 2: factor 0 gives 4.8, factor 1 gives 4.8 + 9.6 =
    /// 14.4, factor -1 gives 4.8 - 2.4 = 2.4.
    /// </summary>
    private static void AdjustCamera(float distFactor)
    {
        if (distFactor < -1)
        {
            distFactor = -1;
        }
        else if (distFactor > 1)
        {
            distFactor = 1;
        }

        m_CameraDistFactor = distFactor;

        // camera dist
        Vector3 rot = m_RTCamera.transform.localRotation.eulerAngles;
        // The direction is rebuilt from the pitch alone with yaw 180. Subtracting its forward
        // vector therefore puts the camera on the +z side of the centre, raised for a downward
        // pitch and lowered for an upward one.
        Quaternion qSelf = Quaternion.Euler(rot.x, 180, 0);

        float maxSize = m_ThingSize.x > m_ThingSize.y ? m_ThingSize.x : m_ThingSize.y;
        float camDistFix = maxSize * 1.2f;
        if (m_CameraDistFactor > 0)
        {
            camDistFix *= 4;
        }

        // min
        Vector3 newPos = m_ThingCenter - qSelf * (Vector3.forward * (maxSize * 2.4f + camDistFix * m_CameraDistFactor));
        m_RTCamera.transform.localPosition = newPos;
    }

    /// <summary>
    /// The first call instantiates the rig prefab; later calls only reactivate it. The selection is
    /// cloned under a new root, measured and centred, enlarged if small, and parented to the
    /// workbench. The view angle, shadow props and default distance are then set from what was
    /// measured.
    /// </summary>
    public static void ToDisplay(List<GameObject> selectedObjects, bool usePrintbox, Vector3 printboxPos)
    {
        if (m_RTCameraRoot == null)
        {
            m_RTCameraRoot = (GameObject)Object.Instantiate(Resources.Load("Prefabs/RTCamera", typeof(GameObject)));
            m_RTCamera = m_RTCameraRoot.transform.Find("Camera").GetComponent<Camera>();
            m_Workbench = m_RTCameraRoot.transform.Find("Workbench").gameObject;

            // One bit per layer, so the preview camera draws only objects on the preview layer.
            m_RTCamera.cullingMask = (1 << MyGlobal.Layer_RTShowThing);
            m_RTCamera.transform.rotation = Quaternion.Euler(20, 180, 0);
        }
        else
        {
            m_RTCameraRoot.SetActive(true);
        }

        // A null selection leaves the rig active with nothing new loaded.
        if (selectedObjects != null && m_RTCameraRoot)
        {
            // clone objects
            m_CloneObject = new GameObject("ThingRoot");
            foreach (var go in selectedObjects)
            {
                GameObject cloneGo = GameObject.Instantiate(go) as GameObject;
                cloneGo.transform.parent = m_CloneObject.transform;
                // The new root sits at the world origin with identity rotation and unit scale, so
                // copying world values into local ones keeps each clone where its source is.
                cloneGo.transform.localPosition = go.transform.position;
                cloneGo.transform.localRotation = go.transform.rotation;
                cloneGo.transform.localScale = go.transform.lossyScale;
                // Only the clone's root layer is set here; ThingObject components below it receive
                // the same layer through ForceLayerValue.
                cloneGo.layer = MyGlobal.Layer_RTShowThing;

                var thingObjects = cloneGo.GetComponentsInChildren<ThingObject>();
                foreach (var thing in thingObjects)
                {
                    thing.ForceLayerValue(MyGlobal.Layer_RTShowThing, false);
                }
            }

            // 尺寸计算
            ResetThingSize();

            // 中心点和相机位置
            if (usePrintbox)
            {
                // With a print box, the rig goes to the given position; otherwise it goes to the
                // measured bounds centre.
                m_RTCameraRoot.transform.localPosition = printboxPos;
            }
            else
            {
                m_RTCameraRoot.transform.localPosition = m_ThingCenter;
            }
            // ResetThingSize has already shifted the clones so the bounds centre sits at the clone
            // root's origin, so from here on the centre is zero in workbench space.
            m_ThingCenter = Vector3.zero;

            // 根据尺寸放大，限制在一定范围中
            float length = m_ThingSize.x > m_ThingSize.z ? m_ThingSize.x : m_ThingSize.z;
            // Largest of the three extents.
            length = length > m_ThingSize.y ? length : m_ThingSize.y;
            // Objects under 10 units are enlarged: below 2 by 10, from 2 up to 10 by 2. For
            // example 1.5 becomes 15, 6 becomes 12 and 12 stays. The size is scaled as well, so
            // the camera and shadow choices use the enlarged numbers.
            if (length < 10)
            {
                float scaleFactor = length < 2 ? 10.0f : 2.0f;
                m_CloneObject.transform.localScale = Vector3.one * scaleFactor;
                m_ThingSize *= scaleFactor;
            }

            // Clears any previous turn and workbench pose before the clone root is attached and
            // zeroed to it.
            m_TurnAngle = 0;
            m_Workbench.transform.rotation = Quaternion.identity;
            m_Workbench.transform.localPosition = Vector3.zero;

            // After parenting, the local rotation and position are zeroed so the clone root sits
            // exactly at the workbench origin.
            m_CloneObject.transform.SetParent(m_Workbench.transform);
            m_CloneObject.transform.localRotation = Quaternion.identity;
            m_CloneObject.transform.localPosition = Vector3.zero;

            // 标准摆放角和阴影
            AutoGetUpAngleAndShadow();
            // Picks the view angle and self-shadow flag from the clone names, then applies them to
            // the camera, the workbench yaw and the shadow objects.
            SetUpAngleAndShadow();

            // 计算阴影相机的参数 ortho，plane-scale
            Transform shadowCamera = m_Workbench.transform.Find("ShadowCamera");
            Transform shadowPlane = m_Workbench.transform.Find("ShadowPlane");
            // Sizes the shadow camera and plane from the enlarged horizontal extent (x or z):
            // below 1 gives ortho 1 and plane 0.2, above 10 gives 20 and 4, anything else gives 5
            // and 1. The negative x and z scales mirror the plane on those axes.
            if (shadowCamera != null && shadowPlane != null)
            {
                Camera shadowComp = shadowCamera.GetComponent<Camera>();
                length = m_ThingSize.x > m_ThingSize.z ? m_ThingSize.x : m_ThingSize.z;
                if (length < 1)
                {
                    shadowComp.orthographicSize = 1;
                    shadowPlane.localScale = new Vector3(-0.2f, 0.2f, -0.2f);
                }
                else if (length > 10)
                {
                    shadowComp.orthographicSize = 20;
                    shadowPlane.localScale = new Vector3(-4, 4, -4);
                }
                else
                {
                    shadowComp.orthographicSize = 5;
                    shadowPlane.localScale = new Vector3(-1, 1, -1);
                }
            }

            // 默认摆放距离
            AdjustDistance(0.5f);

            // 调试用的物件包围盒显示
            if (m_ShowDebugBound)
            {
                // Removes a box left by an earlier display before a new one is built.
                GameObject debugObj = GameObject.Find("RTCamera/Workbench/rtBoundCube");
                if (debugObj)
                {
                    Destroy(debugObj);
                }

                // The box spans the bounds around the zeroed centre, using the enlarged size.
                m_DebugBoundBox = CreateCube("rtBoundCube", m_ThingCenter - m_ThingSize * 0.5f, m_ThingCenter + m_ThingSize * 0.5f);
                m_DebugBoundBox.transform.SetParent(m_Workbench.transform);
                m_DebugBoundBox.layer = MyGlobal.Layer_RTShowThing;
                // Sets the Standard shader to premultiplied transparency with blend factors, depth
                // writes off and render queue 3000, so the faint blue box shows without hiding the
                // object.
                Material mat = new Material(Shader.Find("Standard"));
                if (mat)
                {
                    mat.color = new Color(0.2f, 0.2f, 0.8f, 0.1f);
                    mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                    mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    mat.SetInt("_ZWrite", 0);
                    mat.DisableKeyword("_ALPHATEST_ON");
                    mat.DisableKeyword("_ALPHABLEND_ON");
                    mat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                    mat.renderQueue = 3000;

                    m_DebugBoundBox.GetComponent<Renderer>().material = mat;
                }
            }
        }
    }

    /// <summary>
    /// Wraps a single object in a list for the list overload.
    /// </summary>
    public static void ToDisplay(GameObject selectedObject, bool usePrintbox, Vector3 printboxPos)
    {
        List<GameObject> gos = new List<GameObject>();
        gos.Add(selectedObject);
        ToDisplay(gos, usePrintbox, printboxPos);
    }

    /// <summary>
    /// If the rig exists, it is only deactivated. Otherwise the main camera gets back the clear
    /// flags and colour saved by ToDisplayCase, or Skybox and default colour if ToDisplayCase never
    /// ran. The clones are destroyed in either case.
    /// </summary>
    public static void ToHide()
    {
        if (m_RTCameraRoot)
        {
            m_RTCameraRoot.SetActive(false);
        }
        else
        {
            // from hall2d
            var cam = Camera.main;
            cam.clearFlags = mainCameraFlags;
            cam.backgroundColor = mainCameraColor;
        }

        if (m_CloneObject != null)
        {
            // DestroyImmediate removes the clones within this frame rather than at the end of it.
            DestroyImmediate(m_CloneObject);
            m_CloneObject = null;
        }
    }

    public static bool IsShow()
    {
        return m_RTCameraRoot == null ? false : m_RTCameraRoot.activeSelf;
    }

    /// <summary>
    /// Renders the preview twice into a 512x512 texture, over black and then over white, and
    /// recovers each pixel's alpha from the difference. It writes the result as a PNG and then
    /// hides the preview; ToHide runs even when there is no preview camera.
    /// </summary>
    public static void SaveToPng(string filePath)
    {
        if (m_RTCamera)
        {
            // The active render texture, the camera target and the background colour are saved
            // here and restored after both renders.
            RenderTexture rt = RenderTexture.active;
            RenderTexture camRt = m_RTCamera.targetTexture;
            Color camColor = m_RTCamera.backgroundColor;

            // black
            RenderTexture rtTexture = new RenderTexture(512, 512, 0);
            m_RTCamera.targetTexture = rtTexture;
            m_RTCamera.backgroundColor = Color.black;
            m_RTCamera.Render();
            // ReadPixels copies from the active render texture, so it is switched first; the white
            // render reuses it while it is still active.
            RenderTexture.active = rtTexture;
            Texture2D blackShot = new Texture2D(rtTexture.width, rtTexture.height, TextureFormat.ARGB32, false);
            blackShot.ReadPixels(new Rect(0, 0, rtTexture.width, rtTexture.height), 0, 0);

            // white
            m_RTCamera.backgroundColor = Color.white;
            m_RTCamera.Render();
            Texture2D whiteShot = new Texture2D(rtTexture.width, rtTexture.height, TextureFormat.ARGB32, false);
            whiteShot.ReadPixels(new Rect(0, 0, rtTexture.width, rtTexture.height), 0, 0);

            // Restores the active render texture, the camera target and the background colour so
            // the live preview keeps drawing as before; the 512x512 render texture made here is
            // released.
            RenderTexture.active = rt;
            m_RTCamera.targetTexture = camRt;
            m_RTCamera.backgroundColor = camColor;
            rtTexture.Release();
            Destroy(rtTexture);

            // alpha
            for (int w = 0; w < whiteShot.width; ++w)
            {
                for (int h = 0; h < whiteShot.height; ++h)
                {
                    Color cBlack = blackShot.GetPixel(w, h);
                    Color cWhite = whiteShot.GetPixel(w, h);
                    // Pixels equal to Color.clear in the black render keep the white render's
                    // colour unchanged.
                    if (cBlack != Color.clear)  // black
                    {
                        // Over black a pixel renders as c*a and over white as c*a + (1 - a), so a
                        // = 1 + black - white. Dividing the black value by a un-premultiplies it.
                        // For example, black r 0.3 and white r 0.8 give a 0.5 and r 0.6.
                        float newAlpha = 1.0f + cBlack.r - cWhite.r;
                        Color cNew = new Color(cBlack.r / newAlpha, cBlack.g / newAlpha, cBlack.b / newAlpha, newAlpha);
                        whiteShot.SetPixel(w, h, cNew);
                    }
                }
            }

            // Commits the SetPixel changes before the texture is encoded.
            whiteShot.Apply();
            Destroy(blackShot);

            Texture2D screenShot = whiteShot;

            // encode
            byte[] bytes = screenShot.EncodeToPNG();

            // write
            File.WriteAllBytes(filePath, bytes);
            Debug.Log("save png: " + filePath);
            Destroy(whiteShot);
        }

        ToHide();
    }

    // object position center, size
    private static void ResetThingSize()
    {
        // Collects renderers from each ThingObject's valid objects and uses the average of their
        // centres as a starting point. The combined box then grows from that point. Each centre
        // lies inside the combined box, and so does their average, so the start point never
        // enlarges the result.
        Vector3 centerTop = Vector3.zero;
        List<Renderer> renderers = new List<Renderer>();
        var thingObjects = m_CloneObject.GetComponentsInChildren<ThingObject>();
        foreach (var thing in thingObjects)
        {
            var objs = thing.GetValidObjects();
            if (objs != null)
            {
                foreach (var child in objs)
                {
                    Renderer rd = child.GetComponent<Renderer>();
                    if (rd)
                    {
                        renderers.Add(rd);
                    }
                    else
                    {
                        HBLog.Warning("Warnning -- no renderer: " + thing.name, null);
                    }
                }
            }
        }

        // With no renderers, the centre stays zero and the size comes out zero.
        if (renderers.Count > 0)
        {
            foreach (var rd in renderers)
            {
                centerTop += rd.bounds.center;
            }
            centerTop /= renderers.Count;
        }

        // second calculate
        Bounds allBounds = new Bounds(centerTop, Vector3.zero);
        foreach (var rd in renderers)
        {
            allBounds.Encapsulate(rd.bounds);
        }
        centerTop = allBounds.center;

        // child node move
        for (int i = 0; i < m_CloneObject.transform.childCount; ++i)
        {
            GameObject child = m_CloneObject.transform.GetChild(i).gameObject;
            // Moves every direct child of the clone root by the centre, so the bounds centre lands
            // on the root's origin. The root is still at the origin and unscaled here, so local
            // and world offsets match.
            child.transform.localPosition -= centerTop;
        }

        m_ThingCenter = centerTop;
        m_ThingSize = allBounds.size;
    }

    /// <summary>
    /// Starts from a level view with no self-shadow and checks only Thing and Background objects. A
    /// first child not named with a listed prefix switches to angle 0. A child whose name holds
    /// "_shadow" past its first character sets the shadow flag and ends that object's scan.
    /// </summary>
    private static void AutoGetUpAngleAndShadow()
    {
        m_UpAngle = 1;
        m_HasSelfShadow = false;

        var thingObjects = m_CloneObject.GetComponentsInChildren<ThingObject>();
        foreach (var thing in thingObjects)
        {
            if (thing.ObjectType != ThingObjectType.Thing && thing.ObjectType != ThingObjectType.Background)
            {
                continue;
            }

            for (int i = 0; i < thing.gameObject.transform.childCount; ++i)
            {
                Transform child = thing.gameObject.transform.GetChild(i);

                // first child, check upAngle
                if (i == 0)
                {
                    if (GetThingUpAngle(child.name) != 1)
                    {
                        m_UpAngle = 0;
                    }
                }

                // hasShadow, break
                if (child.name.IndexOf("_shadow") > 0)
                {
                    m_HasSelfShadow = true;
                    break;
                }
            }

            // The angle can only go from 1 to 0 and the flag only from false to true, so once both
            // have changed, further objects cannot alter the result.
            if (m_HasSelfShadow && m_UpAngle != 1)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Sets the camera pitch for the stored angle, with no change for other values. The workbench
    /// yaw is reset to the left offset alone until Update, while turning, applies the turn angle
    /// again. The shadow camera and plane are shown only for angle 0 without a self-shadow.
    /// </summary>
    private static void SetUpAngleAndShadow()
    {
        if (m_UpAngle == 0)
        {
            m_RTCamera.transform.localRotation = Quaternion.Euler(new Vector3(20, 180, 0));
        }
        else if (m_UpAngle == 1)
        {
            m_RTCamera.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        else if (m_UpAngle == 2)
        {
            m_RTCamera.transform.localRotation = Quaternion.Euler(new Vector3(-20, 180, 0));
        }

        m_Workbench.transform.rotation = Quaternion.Euler(new Vector3(0, GetLeftOffsetAngle(), 0));

        // shadow
        bool display = !m_HasSelfShadow && m_UpAngle == 0;
        for (int i = 0; i < m_Workbench.transform.childCount; ++i)
        {
            GameObject child = m_Workbench.transform.GetChild(i).gameObject;
            if (IsShadowObject(child.name))
            {
                child.SetActive(display);
            }
        }
    }

    // 中间的试衣，是上身角度的，用中间的模型来判断
    // "kt-", "fabric-", "chairback-", "photo-", "cakedecorate-", "photoframel-"
    private static int GetThingUpAngle(string thingName)
    {
        // Returns 1 when the name starts with any listed prefix, otherwise 0; the match is
        // case-sensitive.
        int angle = 0;
        foreach (var prename in middleThingPre)
        {
            if (thingName.IndexOf(prename) == 0)
            {
                angle = 1;
                break;
            }
        }

        return angle;
    }

    // left offset angle
    // define:   ^
    //           |
    //          obj
    //           |
    //     <--------->
    private static float GetLeftOffsetAngle()
    {
        // Only view 0 gets a -30 degree yaw; the level and upward views face straight on.
        return m_UpAngle == 0 ? -30.0f : 0.0f;
    }

    private static bool IsShadowObject(string name)
    {
        return name == "ShadowCamera" || name == "ShadowPlane";
    }

    //create cube
    //       /5----/7
    //      /1----/3
    //      6----4
    //      0----2
    private static GameObject CreateCube(string name, Vector3 min, Vector3 max)
    {
        // Builds a box mesh from 24 vertices, four per face, so faces share no vertices. Each face
        // gets two triangles from its own four vertices. The corners come from min and max in the
        // new object's local space.
        var gameObj = new GameObject(name);
        MeshFilter mesh = gameObj.AddComponent<MeshFilter>();
        gameObj.AddComponent<MeshRenderer>();

        //create vertices
        Vector3[] vertices = new Vector3[6 * 4];
        // 6 faces x 2 triangles x 3 indices = 36 entries.
        int[] triangles = new int[6 * 6];

        // The first eight entries are the corners in the diagram above; the face blocks below copy
        // or derive from them.
        vertices[0].Set(max.x, min.y, max.z);
        vertices[1].Set(min.x, min.y, max.z);
        vertices[2].Set(max.x, max.y, max.z);
        vertices[3].Set(min.x, max.y, max.z);
        vertices[4].Set(vertices[2].x, vertices[2].y, min.z);
        vertices[5].Set(vertices[3].x, vertices[3].y, min.z);
        vertices[6].Set(vertices[0].x, vertices[0].y, min.z);
        vertices[7].Set(vertices[1].x, vertices[1].y, min.z);

        //face up
        vertices[8] = vertices[2];
        vertices[9] = vertices[3];
        vertices[10] = vertices[4];
        vertices[11] = vertices[5];

        //face down
        vertices[12].Set(vertices[10].x, min.y, vertices[10].z);
        vertices[13].Set(vertices[11].x, min.y, vertices[11].z);
        vertices[14].Set(vertices[8].x, min.y, vertices[8].z);
        vertices[15].Set(vertices[9].x, min.y, vertices[9].z);

        //face right
        vertices[16] = vertices[6];
        vertices[17] = vertices[0];
        vertices[18] = vertices[4];
        vertices[19] = vertices[2];

        //face left
        vertices[20].Set(min.x, vertices[18].y, vertices[18].z);
        vertices[21].Set(min.x, vertices[19].y, vertices[19].z);
        vertices[22].Set(min.x, vertices[16].y, vertices[16].z);
        vertices[23].Set(min.x, vertices[17].y, vertices[17].z);

        // Each face uses the index pattern (0,3,1),(0,2,3) from its first vertex; for the top face
        // (i = 8) that gives 8,11,9 and 8,10,11.
        int tri = 0;
        for (int i = 0; i < 6 * 4; i += 4)
        {
            //Triangle 1 for each face
            triangles[tri++] = i + 0;
            triangles[tri++] = i + 3;
            triangles[tri++] = i + 1;
            //Triangle 2 for each face
            triangles[tri++] = i + 0;
            triangles[tri++] = i + 2;
            triangles[tri++] = i + 3;
        }

        // Accessing the filter's mesh property gives this object its own mesh instance to fill.
        mesh.mesh.vertices = vertices;
        mesh.mesh.triangles = triangles;

        return gameObj;
    }

    /// <summary>
    /// Main-camera clear flags saved by ToDisplayCase for ToHide; the Skybox default is what ToHide
    /// restores if no save has happened.
    /// </summary>
    private static CameraClearFlags mainCameraFlags = CameraClearFlags.Skybox;
    private static Color mainCameraColor;
    /// <summary>
    /// Renders the main camera once into the shared render texture, over a solid background of its
    /// own colour made fully opaque. The clear settings stay changed after the render; only ToHide
    /// puts them back, and only while no rig exists.
    /// </summary>
    public static void ToDisplayCase()
    {
        if (m_TargetTexture == null)
        {
            m_TargetTexture = (RenderTexture)Resources.Load("Materials/RTShowThing", typeof(RenderTexture));
        }
        var cam = Camera.main;
        mainCameraFlags = cam.clearFlags;
        mainCameraColor = cam.backgroundColor;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(mainCameraColor.r, mainCameraColor.g, mainCameraColor.b, 1.0f);
        cam.targetTexture = m_TargetTexture;
        // Render draws at once, and clearing the target sends the main camera back to the screen.
        cam.Render();
        cam.targetTexture = null;
    }

    public static void SaveCaseToPng(string filePath)
    {
        // 320x180 doubled gives a 640x360 capture, a 16:9 image.
        int width = 640/2, height = 360/2;
        width *= 2;
        height *= 2;

        Camera cam = Camera.main;
        RenderTexture rt = new RenderTexture(width, height, 0);
        cam.targetTexture = rt;
        cam.Render();

        // ReadPixels copies from the active render texture, so the active one is swapped in and
        // then restored.
        RenderTexture oldRT = RenderTexture.active;
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        RenderTexture.active = oldRT;

        cam.targetTexture = null;
        rt.Release();
        Destroy(rt);

        // encode
        byte[] bytes = screenShot.EncodeToPNG();

        // write
        File.WriteAllBytes(filePath, bytes);
        Debug.Log("save png: " + filePath);
        Destroy(screenShot);
    }

    /// <summary>
    /// Captures a screen region: the width minus 4 and the height minus 54, narrowed to 16:9 by
    /// height, centred horizontally and starting 2 pixels above the bottom. On a 1920x1080 screen
    /// this gives height 1026, width 1026*16/9 = 1824, x = 48 and y = 2.
    /// </summary>
    public static IEnumerator SaveHall2DToPng(string filePath)
    {
        // read
        Rect rect = new Rect(0, 0, Screen.width - 4, Screen.height - 52 - 2);
        float targetWidth = rect.height * 16 / 9;
        if (rect.width > targetWidth)
        {
            rect.width = targetWidth;
        }
        rect.x = (int)((Screen.width - rect.width) * 0.5f); // int 向下取整，Texture region 要求整数
        rect.y = 2;
        // A new buffer is made only when the region size differs from the kept one.
        if (m_Hall2DTexture == null || m_Hall2DTexture.width != rect.width || m_Hall2DTexture.height != rect.height)
        {
            m_Hall2DTexture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        }

        // Waiting for the end of the frame means the screen holds the finished frame when it is
        // read, so this must run as a coroutine.
        yield return new WaitForEndOfFrame();

        m_Hall2DTexture.ReadPixels(rect, 0, 0);
        m_Hall2DTexture.Apply();

        // encode
        byte[] bytes = m_Hall2DTexture.EncodeToPNG();

        // write
        File.WriteAllBytes(filePath, bytes);
        Debug.Log("save png: " + filePath + " | " + rect.ToString());
    }

    /// <summary>
    /// Captures the whole screen at the end of the frame. With stepOne, if any bottom-row pixel
    /// differs from bgColor, that frame is kept and nothing is written. Otherwise the frame is
    /// stacked with any kept frame of the same size and cropped to non-background pixels.
    /// Background pixels are made transparent and the result is written as a PNG.
    /// </summary>
    public static IEnumerator SaveHall2DToPng2(string filePath, Color bgColor, bool stepOne = false)
    {
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);

        yield return new WaitForEndOfFrame();

        screenShot.ReadPixels(rect, 0, 0);

        // first step, whether has more's pixel
        if (stepOne)
        {
            m_Hall2DAppHasMore = false;
            for (int x = 0; x < screenShot.width; ++x)
            {
                // Texture row 0 is the bottom row of the screen.
                if (screenShot.GetPixel(x, 0) != bgColor)
                {
                    m_Hall2DAppHasMore = true;
                    break;
                }
            }
            if (m_Hall2DAppHasMore)
            {
                if (m_Hall2DAppTexture != null)
                {
                    Destroy(m_Hall2DAppTexture);
                }
                m_Hall2DAppTexture = screenShot;
                yield break;
            }
        }

        // GetPixels returns rows from bottom to top, row after row, so the index is y*width + x.
        Color[] oneColors = screenShot.GetPixels();
        int width = screenShot.width;
        int height = screenShot.height;
        Rect clipRect = new Rect(0, 0, width, height);

        Color[] colors = oneColors;
        // The current frame's rows come first and the kept frame's rows follow, so the kept frame
        // ends up above the current one in the output.
        if (m_Hall2DAppHasMore && m_Hall2DAppTexture != null && m_Hall2DAppTexture.width == screenShot.width && m_Hall2DAppTexture.height == screenShot.height)
        {
            height += m_Hall2DAppTexture.height;
            clipRect.height = height;

            Color[] twoColors = m_Hall2DAppTexture.GetPixels();
            colors = new Color[oneColors.Length + twoColors.Length];
            oneColors.CopyTo(colors, 0);
            twoColors.CopyTo(colors, oneColors.Length);
        }

        // top
        int idx = 0;
        // Scans rows upward from row 0; the first row with content becomes the crop's lower edge.
        // Setting h to height ends the outer loop.
        for (int h = 0; h < height; ++h)
        {
            for (int w = 0; w < width; ++w)
            {
                if (colors[idx + w] != bgColor)
                {
                    clipRect.y = h;
                    h = height;
                    break;
                }
            }
            idx += width;
        }

        // bottom
        idx = 0;
        // Scans rows down from the top, and the crop height holds the exclusive end row for now.
        // The loop stops above row 0.
        for (int h = height - 1; h > 0; --h)
        {
            idx = h * width;
            for (int w = 0; w < width; ++w)
            {
                if (colors[idx + w] != bgColor)
                {
                    clipRect.height = h + 1;
                    h = 0;
                    break;
                }
            }
        }

        // left
        for (int w = 0; w < width; ++w)
        {
            // Walks a column by adding one row width per step; the first column with content
            // becomes the crop's left edge.
            idx = 0;
            for (int h = 0; h < height; ++h)
            {
                if (colors[idx + w] != bgColor)
                {
                    clipRect.x = w;
                    w = width;
                    break;
                }
                idx += width;
            }
        }

        // right
        for (int w = width - 1; w > 0; --w)
        {
            // The crop width holds the exclusive end column for now, found by scanning columns
            // from the right.
            idx = 0;
            for (int h = 0; h < height; ++h)
            {
                if (colors[idx + w] != bgColor)
                {
                    clipRect.width = w + 1;
                    w = 0;
                    break;
                }
                idx += width;
            }
        }

        // region
        clipRect.width -= clipRect.x;
        clipRect.height -= clipRect.y;

        // clip
        Texture2D clipShot = new Texture2D((int)clipRect.width, (int)clipRect.height, TextureFormat.ARGB32, false);
        // Background pixels keep their colour with zero alpha. The comparison is exact, so any
        // pixel that differs at all stays opaque.
        Color alphaBgColor = new Color(bgColor.r, bgColor.g, bgColor.b, 0.0f);
        for (int h = 0; h < clipShot.height; ++h)
        {
            // Start of the source row in the stacked array for this output row, offset by the
            // crop's left edge.
            idx = ((int)clipRect.y + h) * width + (int)clipRect.x;
            for (int w = 0; w < clipShot.width; ++w)
            {
                Color c = colors[idx + w];
                if (c == bgColor)
                {
                    clipShot.SetPixel(w, h, alphaBgColor);
                }
                else
                {
                    clipShot.SetPixel(w, h, c);
                }
            }
        }

        clipShot.Apply();

        // encode
        byte[] bytes = clipShot.EncodeToPNG();

        // write
        File.WriteAllBytes(filePath, bytes);
        // Clears the stacking state and frees the kept frame, so the next call starts from a
        // single frame.
        m_Hall2DAppHasMore = false;
        Debug.Log("save png: " + filePath + " | " + clipRect.ToString());
        Destroy(screenShot);
        Destroy(clipShot);
        if (m_Hall2DAppTexture != null)
        {
            Destroy(m_Hall2DAppTexture);
            m_Hall2DAppTexture = null;
        }
    }

    /// <summary>
    /// Renders the main camera at the given size (1920x1080 by default) into a temporary texture
    /// and writes it under the app root's Screenshot folder, creating the folder if needed. The
    /// file name uses the local time to the second, so two shots in the same second share a name.
    /// Returns the full path.
    /// </summary>
    public static string SaveScreenshot(int width = 1920, int height = 1080)
    {
        string screentshotDir = Utility.GetAppRoot() + "/Screenshot/";
        if (!Directory.Exists(screentshotDir))
        {
            Directory.CreateDirectory(screentshotDir);
        }

        Camera cam = Camera.main;
        RenderTexture rt = new RenderTexture(width, height, 0);
        cam.targetTexture = rt;
        cam.Render();

        RenderTexture oldRT = RenderTexture.active;
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D(rt.width, rt.height, TextureFormat.RGBA32, false);
        screenShot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        RenderTexture.active = oldRT;

        cam.targetTexture = null;
        rt.Release();
        Destroy(rt);

        // encode
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        string filepath = screentshotDir + "Screenshot_" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png";

        // write
        File.WriteAllBytes(filepath, bytes);
        Debug.Log("save screenshot: " + filepath);

        return filepath;
    }

    public static void OpenScreenshot()
    {
        string screentshotDir = Utility.GetAppRoot() + "/Screenshot/";

        try
        {
            // Opens the folder in Windows Explorer with backslash separators; a failure is only
            // logged.
            System.Diagnostics.Process.Start("explorer.exe", screentshotDir.Replace('/', '\\'));
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public static void OpenScreenshotFile(string filePath)
    {
        try
        {
            // Hands the path to the operating system to open; any exception is logged, not
            // rethrown.
            System.Diagnostics.Process.Start(filePath);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    
    // debug
    private static bool m_ShowDebugBound = false;
    /// <summary>
    /// Debug box built by ToDisplay when m_ShowDebugBound is set; Update keeps its visibility in
    /// step with that flag.
    /// </summary>
    private static GameObject m_DebugBoundBox = null;
}
