/*
 * Shows a text bubble for a limited time. SetLableAndState makes the background visible, restarts
 * the timer and, when the text differs from what is shown, resizes the background width from the
 * glyph advances. Update counts elapsed time while the timer runs and hides the background once
 * `duration` seconds (3 by default) have passed. Start hides the bubble before the first frame.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 气泡提示显示
/// </summary>
public class BubbleTipMessage : MonoBehaviour
{
    /// <summary>
    /// 底图
    /// </summary>
    public Image backImage;
    /// <summary>
    /// 显示文本
    /// </summary>
    public Text showText;
    /// <summary>
    /// 是否开始倒计时
    /// </summary>
    private bool isTiming;
    /// <summary>
    /// 已经过去时间
    /// </summary>
    private float startTime;
    /// <summary>
    /// 总时间默认参数
    /// </summary>
    public float duration=3;
    // Start is called before the first frame update
    void Start()
    {
        backImage.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (isTiming)
        {
            if (startTime < duration)
            {
                startTime += Time.deltaTime;
            }
            else
            {
                isTiming = false;
                backImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 设置文本背景图大小
    /// </summary>
    /// <param name="showLable"></param>
    public void SetLableAndState(string showLable)
    {
        backImage.gameObject.SetActive(true);
        startTime = 0;
        isTiming = true;
        // The timer restarts even for the same text, but the glyph measuring and resizing below
        // run only when the text actually changes.
        if (showText.text!=showLable)
        {
            showText.text = showLable;
            Font font = showText.font;
            // Asks the font to put these glyphs into its texture at this size and style, so
            // GetCharacterInfo below has glyph data to read.
            font.RequestCharactersInTexture(showText.text, showText.fontSize, showText.fontStyle);
            CharacterInfo characterInfo = new CharacterInfo();
            float size = 0;
            foreach (char c in showText.text.ToCharArray())
            {
                font.GetCharacterInfo(c, out characterInfo, showText.fontSize, showText.fontStyle);
                size += characterInfo.advance;
            }
            // The new background width is the summed advances minus the text rect's sizeDelta.x.
            // For example, advances of 157.4 and a text sizeDelta.x of -20 give 177.4, which
            // rounds to 177 and is then made even, giving 178.
            float valSize = size - showText.rectTransform.sizeDelta.x;
            valSize = Mathf.RoundToInt(valSize);
            // An odd rounded width is raised by one, so the result is always even.
            valSize = (valSize % 2) != 0 ? valSize + 1 : valSize;
            backImage.rectTransform.sizeDelta = new Vector2(valSize, backImage.rectTransform.sizeDelta.y);
        }

    }
}
