/*
 * Shows a right-click context menu with one or two buttons. Awake caches the child buttons, their
 * labels and the layout padding. ShowMenuPanel then activates the panel at the mouse, wires click
 * and hover callbacks, and sets the height for one or two buttons. It widens the panel to fit the
 * labels measured by SetShowText. Hover callbacks switch a label between white and the colour
 * captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class MouseRightMenu : MonoBehaviour {

    Button editorThingBut;
    Text showText;
    RectTransform rectPanel;
    Button editorThingBut_One;
    Text showText_One;
    /// <summary>
    /// Applied only to the second label, when OpenAndDisableButton(false) is called.
    /// </summary>
    public Color disableTextColor;
    Color normalTextColor;

    /// <summary>
    /// Copied from the Back VerticalLayoutGroup in Awake and reused in the height and width
    /// arithmetic.
    /// </summary>
    float topHeight, bottomHeight, leftWidth, rightWidth, spaceHeight;
    float addWidth = 40;
    void Awake() {
        rectPanel = transform.GetComponent<RectTransform>();
        editorThingBut = transform.Find("Back/EditorThing").GetComponent<Button>();
        showText = transform.Find("Back/EditorThing/Text").GetComponent<Text>();

        editorThingBut_One = transform.Find("Back/EditorThing1").GetComponent<Button>();
        showText_One = transform.Find("Back/EditorThing1/Text").GetComponent<Text>();
        // Taken from the second label only, but used to restore both labels on hover exit and
        // re-enable.
        normalTextColor = showText_One.color;

        VerticalLayoutGroup viewVertical = transform.Find("Back").GetComponent<VerticalLayoutGroup>();

        topHeight = viewVertical.padding.top;
        bottomHeight = viewVertical.padding.bottom;
        leftWidth = viewVertical.padding.left;
        rightWidth = viewVertical.padding.right;
        spaceHeight = viewVertical.spacing;

    }

    void Start() {

    }

    void Update() {

    }

    public RectTransform GetRectTrans() {
        return transform.GetComponent<RectTransform>();

    }

    public void ShowMenuPanel(UnityAction editorEvent, string showLable = "编辑", UnityAction EditorEventOne = null, string showLable_One = "粘贴") {

        gameObject.SetActive(true);
        //编辑窗口位置调整
        if (Input.mousePosition.x + rectPanel.rect.width > Screen.width) {
            rectPanel.position = new Vector3(Input.mousePosition.x - rectPanel.rect.width, Input.mousePosition.y, 0);

        } else if (Input.mousePosition.y - rectPanel.rect.height < 0) {
            rectPanel.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y + rectPanel.rect.height, 0);
        } else {
            rectPanel.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        }

        // The panel is reused between showings, so old handlers are removed first; otherwise
        // clicks would fire every earlier callback too.
        editorThingBut.onClick.RemoveAllListeners();
        if (editorEvent != null) {
            editorThingBut.onClick.AddListener(editorEvent);
            EventTriggerListener.Get(editorThingBut.gameObject, 0, "1").onEnter = OnEnterClick;
            EventTriggerListener.Get(editorThingBut.gameObject, 0, "1").onExit = OnExistClick;
        } else {
            HBLog.Error("MouseRightMenu event is null");
        }

        //只显示一个功能时候调整窗口大小
        if (EditorEventOne == null) {
            RectTransform rect_but = editorThingBut.GetComponent<RectTransform>();
            // Height is one button plus top and bottom padding and spacing, minus 1.
            float height = rect_but.rect.height + topHeight + bottomHeight + spaceHeight - 1;
            rectPanel.sizeDelta = new Vector2(rectPanel.sizeDelta.x, height);
            // The second button is hidden, but its label text is still overwritten below.
            editorThingBut_One.gameObject.SetActive(false);
        } else {
            editorThingBut_One.gameObject.SetActive(true);
            editorThingBut_One.onClick.RemoveAllListeners();
            editorThingBut_One.onClick.AddListener(EditorEventOne);
            EventTriggerListener.Get(editorThingBut_One.gameObject, 0, "2").onEnter = OnEnterClick;
            EventTriggerListener.Get(editorThingBut_One.gameObject, 0, "2").onExit = OnExistClick;
            RectTransform rect_but = editorThingBut.GetComponent<RectTransform>();
            RectTransform rect_but_One = editorThingBut_One.GetComponent<RectTransform>();
            float height = rect_but.rect.height + rect_but_One.rect.height + topHeight + bottomHeight + spaceHeight;
            rectPanel.sizeDelta = new Vector2(rectPanel.sizeDelta.x, height);
        }

        //显示的标签样式
        showText.text = showLable;
        showText_One.text = showLable_One;

        //根据显示文字长度调整窗口宽度
        float width = SetShowText(showText);
        // Width only grows. A later call with shorter labels keeps the wider panel from an earlier
        // call.
        if (width > rectPanel.rect.width) {
            rectPanel.sizeDelta = new Vector2(width, rectPanel.sizeDelta.y);
        }

        if (editorThingBut_One.gameObject.activeSelf) {
            float width_One = SetShowText(showText_One);
            if (width_One > rectPanel.rect.width) {
                rectPanel.sizeDelta = new Vector2(width_One, rectPanel.sizeDelta.y);
            }
        }

    }

    /// <summary>
    /// 禁用编辑二级菜单中的粘贴
    /// </summary>
    public void OpenAndDisableButton(bool value) {
        // Both branches set interactable to the same value; only the label colour differs.
        if (value) {
            editorThingBut_One.interactable = value;
            showText_One.color = normalTextColor;
        } else {
            editorThingBut_One.interactable = value;
            showText_One.color = disableTextColor;
        }

    }

    /// <summary>
    /// Sums each character's glyph advance, then adds side padding and addWidth and subtracts the
    /// label's sizeDelta.x. Example: two glyphs of 14 give 28; padding 10+10, addWidth 40 and
    /// sizeDelta.x -20 give 28+20+40+20 = 108.
    /// </summary>
    private float SetShowText(Text lableText) {
        //窗口长度会根据显示文本长度变化
        Font myFont = lableText.font;
        // Glyphs must be in the font texture before GetCharacterInfo can report their advance.
        myFont.RequestCharactersInTexture(lableText.text, lableText.fontSize, lableText.fontStyle);

        CharacterInfo characterInfo = new CharacterInfo();
        float lableWidth = 0;
        char[] arr = lableText.text.ToCharArray();
        foreach (char c in arr) {
            myFont.GetCharacterInfo(c, out characterInfo, lableText.fontSize, lableText.fontStyle);
            lableWidth += characterInfo.advance;
        }
        lableWidth += leftWidth + rightWidth + addWidth - lableText.rectTransform.sizeDelta.x;
        return lableWidth;
    }

    public void OnEnterClick(GameObject go, int param1, string param2 = "") {

        // Expects a child named Text under the hovered button.
        go.transform.Find("Text").GetComponent<Text>().color = Color.white;
    }
    public void OnExistClick(GameObject go, int param1, string param2 = "") {
        go.transform.Find("Text").GetComponent<Text>().color = normalTextColor;
    }

    /// <summary>
    /// Listeners stay attached while hidden; the next ShowMenuPanel replaces them.
    /// </summary>
    public void HideMenuPanel() {
        gameObject.SetActive(false);
    }



}
