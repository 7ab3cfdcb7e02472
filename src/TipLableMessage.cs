/*
 * Shows a tooltip panel at a given position and widens its background to fit the label. ShowPlane
 * activates the object, sets the position and text, then measures the text by adding up each
 * character's advance from the font. HidePlane only deactivates the object. Awake caches the
 * RectTransform and the child Text these rely on.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TipLableMessage : MonoBehaviour
    {
        private RectTransform backRect;
        private Text showText;
        /// <summary>
        /// Padding added on top of the measured text width.
        /// </summary>
        private float space = 28.0f;

        void Awake()
        {
            InitData();
        }
        void InitData()
        {
            backRect = this.transform.GetComponent<RectTransform>();
            showText = this.transform.Find("Text").GetComponent<Text>();
            showText.text = string.Empty;
        }
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 显示文本
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="lable"></param>
        public void ShowPlane(Vector3 pos, string lable)
        {
            gameObject.SetActive(true);
            backRect.position = pos;
            showText.text = lable;
            if (showText.text.Equals(lable))
            {
                Font font = showText.font;
                // Requests the glyphs at this size and style first, so GetCharacterInfo can return
                // their metrics.
                font.RequestCharactersInTexture(showText.text, showText.fontSize, showText.fontStyle);
                char[] charArr = showText.text.ToCharArray();
                float wordWidth = 0f;
                CharacterInfo charInfo=new CharacterInfo();
                for (int i = 0; i < charArr.Length; i++)
                {
                    font.GetCharacterInfo(charArr[i], out charInfo, showText.fontSize, showText.fontStyle);
                    wordWidth += charInfo.advance;
                }
                // The new background width is the text width, minus the Text rect's own
                // sizeDelta.x, plus the padding. For example, a width of 120 and a sizeDelta.x of
                // -20 give 120 + 20 + 28 = 168.
                backRect.sizeDelta = new Vector2(wordWidth - showText.rectTransform.sizeDelta.x + space, backRect.sizeDelta.y);
            }
        }

        /// <summary>
        /// 隐藏文本
        /// </summary>
        public void HidePlane()
        {
            gameObject.SetActive(false);
        }
    }
