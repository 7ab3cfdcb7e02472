/*
 * Fades a full-screen Image between clear and fadeColor by animating its alpha in a coroutine.
 * Every FadeIn and FadeOut overload goes through StartFade, which stops any running fade so only
 * one is active at a time. A new fade starts from the current alpha, so reversing in mid-fade
 * continues smoothly. OnFadeComplete fires only when a fade runs to its end, not when another fade
 * cuts it off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 相机淡入淡出：FadeOut渐变到fadeColor（黑屏），FadeIn从黑屏渐变回场景，完成时发OnFadeComplete
/// </summary>
public class VRCameraFade : MonoBehaviour
{
    public event Action OnFadeComplete;

    public Image fadeImage;                 //覆盖在相机前的遮罩
    public Color fadeColor = Color.black;
    public float fadeDuration = 0.5f;

    /// <summary>
    /// 0 means fully clear and 1 means fully fadeColor. The value is kept even when fadeImage is
    /// null.
    /// </summary>
    private float m_Alpha = 0;
    private Coroutine m_FadeRoutine;

    public float Alpha
    {
        get { return m_Alpha; }
    }

    public void FadeIn()
    {
        FadeIn(fadeDuration, false);
    }

    public void FadeIn(bool fromBlack)
    {
        FadeIn(fadeDuration, fromBlack);
    }

    /// <summary>
    /// fromBlack为true时先立即黑屏再淡入
    /// </summary>
    public void FadeIn(float duration, bool fromBlack)
    {
        if (fromBlack)
        {
            SetAlpha(1);
        }
        StartFade(0, duration);
    }

    public void FadeOut()
    {
        FadeOut(fadeDuration, false);
    }

    /// <summary>
    /// fromClear为true时先立即清屏再淡出
    /// </summary>
    public void FadeOut(float duration, bool fromClear)
    {
        if (fromClear)
        {
            SetAlpha(0);
        }
        StartFade(1, duration);
    }

    private void StartFade(float target, float duration)
    {
        if (m_FadeRoutine != null)
        {
            StopCoroutine(m_FadeRoutine);
        }
        m_FadeRoutine = StartCoroutine(Fade(target, duration));
    }

    private IEnumerator Fade(float target, float duration)
    {
        float start = m_Alpha;
        float time = 0;
        // Example: a duration of 0.5 at 60 fps takes about 30 steps. A duration of 0 or less skips
        // the loop and snaps straight to the target.
        while (time < duration)
        {
            time += Time.deltaTime;
            SetAlpha(Mathf.Lerp(start, target, Mathf.Clamp01(time / duration)));
            yield return null;
        }
        SetAlpha(target);
        m_FadeRoutine = null;
        if (OnFadeComplete != null)
        {
            OnFadeComplete();
        }
    }

    private void SetAlpha(float alpha)
    {
        m_Alpha = alpha;
        if (fadeImage != null)
        {
            // Only fadeColor's RGB is used, because its alpha is replaced by the fade value.
            Color color = fadeColor;
            color.a = alpha;
            fadeImage.color = color;
            // Disabling the image at alpha 0 means a fully clear mask neither draws nor catches UI
            // clicks.
            fadeImage.enabled = alpha > 0;
        }
    }
}
