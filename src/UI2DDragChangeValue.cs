/*
 * Changes the cursor over a drag-to-change-value control. It shows the inherited cursorTexture,
 * with the hotspot at the texture centre, on hover or press, and restores the default cursor on
 * release or exit. isCuroseChange is set while the control is pressed, so leaving the control
 * mid-drag keeps the custom cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

    [RequireComponent(typeof(RectTransform))]
    public class UI2DDragChangeValue : DragChangeValue
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        public override void OnPointerEnter(PointerEventData eventData)
        {
            // Changes the cursor only when no mouse button is held, so a drag that started
            // elsewhere does not swap it.
            if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
            {
                Cursor.SetCursor(cursorTexture, new Vector2(cursorTexture.width * 0.5f, cursorTexture.height * 0.5f), CursorMode.Auto);
            }
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            // While pressed, the cursor is left alone here and restored in OnPointerUp.
            if (!isCuroseChange)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            isCuroseChange = true;
            Cursor.SetCursor(cursorTexture, new Vector2(cursorTexture.width * 0.5f, cursorTexture.height * 0.5f), CursorMode.Auto);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            isCuroseChange = false;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
