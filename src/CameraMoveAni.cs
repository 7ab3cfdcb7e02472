/*
 * Flies the main camera from a point above and behind the hall back to its current pose over a set
 * time, then runs a callback once. Callers record the hall bounds with GetHallSize, the length
 * with Init and the callback with OnComplete, then call Play. The instance set in Awake runs the
 * coroutine. Finish clears the callback before invoking it, so each registration fires at most
 * once. RemoveCameraAnim stops the flight without firing it.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 生长动画时的相机运镜：从大厅上方斜后方飞回当前视角，结束后回调
/// </summary>
public class CameraMoveAni : MonoBehaviour
{
    private static CameraMoveAni instance;
    private static Bounds hallBounds = new Bounds(Vector3.zero, Vector3.zero);
    private static float duration = 0f;
    private static Action onComplete;
    private Coroutine moveCoroutine;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// 记录大厅包围盒，决定运镜起点
    /// </summary>
    public static void GetHallSize(Bounds bounds)
    {
        hallBounds = bounds;
    }

    public static void Init(float time)
    {
        duration = Mathf.Max(0f, time);
    }

    public static void OnComplete(Action action)
    {
        onComplete = action;
    }

    public static void Play()
    {
        Camera camera = Camera.main;
        // With no instance, no main camera or a zero duration, the camera is left alone and the
        // callback runs at once.
        if (instance == null || camera == null || duration <= 0f)
        {
            Finish();
            return;
        }
        // A second Play restarts the flight from the beginning instead of running two coroutines.
        if (instance.moveCoroutine != null)
        {
            instance.StopCoroutine(instance.moveCoroutine);
        }
        instance.moveCoroutine = instance.StartCoroutine(instance.MoveCamera(camera.transform));
    }

    /// <summary>
    /// 停止运镜并清除回调
    /// </summary>
    public static void RemoveCameraAnim()
    {
        if (instance != null && instance.moveCoroutine != null)
        {
            instance.StopCoroutine(instance.moveCoroutine);
            instance.moveCoroutine = null;
        }
        onComplete = null;
    }

    private static void Finish()
    {
        Action action = onComplete;
        onComplete = null;
        if (action != null)
        {
            action();
        }
    }

    private IEnumerator MoveCamera(Transform cameraTrans)
    {
        Vector3 endPos = cameraTrans.position;
        Quaternion endRot = cameraTrans.rotation;
        // A zero-size bounds, the default before GetHallSize is called, uses a point 5 units in
        // front of the camera as the center.
        Vector3 center = hallBounds.size == Vector3.zero ? endPos + cameraTrans.forward * 5f : hallBounds.center;
        float radius = Mathf.Max(hallBounds.extents.magnitude, 5f);
        Vector3 back = endPos - center;
        back.y = 0;
        // Dropping the height keeps the start horizontally behind the camera. If the camera sits
        // straight above the center, -forward is used instead.
        back = back.sqrMagnitude > 0.0001f ? back.normalized : -Vector3.forward;
        // Example: radius 10 and back (0,0,-1) put the start 15 units behind the center and 10
        // units above it.
        Vector3 startPos = center + back * radius * 1.5f + Vector3.up * radius;
        Quaternion startRot = Quaternion.LookRotation(center - startPos);
        float time = 0f;
        while (time < duration)
        {
            float t = Mathf.SmoothStep(0f, 1f, time / duration);
            cameraTrans.position = Vector3.Lerp(startPos, endPos, t);
            cameraTrans.rotation = Quaternion.Slerp(startRot, endRot, t);
            yield return null;
            // Time is added after the yield, so the first frame shows the start pose.
            time += Time.deltaTime;
        }
        cameraTrans.position = endPos;
        cameraTrans.rotation = endRot;
        moveCoroutine = null;
        Finish();
    }
}
