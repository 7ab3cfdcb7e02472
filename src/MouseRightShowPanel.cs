/*
 * Builds the right-click context menu for selected scene items. Awake looks up the menu's buttons
 * by child name under "Back", wires each to a click handler and gives every button under "Back"
 * hover handlers. ShowPanelPos makes each button usable or greyed out for the kind of selection
 * clicked, then shows the panel beside the click point, flipping it left or up near the screen
 * edges. Each click handler hands the action to a static SelectThing operation (storage opens a
 * save panel instead) and then hides the menu. OnDestroy detaches the click listeners that Awake
 * added.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class MouseRightShowPanel : MonoBehaviour
{
    private Button buttonCombinGroup;
    private Button buttonRemoveGroup;
    private Button buttonStorageGroup;

    private RectTransform mouseRightPanelRect;
    private RectTransform menuBack;
    private Button buttonSplitGroup;

    private Button copyButton;
    private Button deleteButton;
    private Button reNameButton;

    private Button autoGeneratButton;

    private Button replaceButton;
    private Button batchReplaceButton;

    private Button copyAreaBut;
    private Button cutBut;
    private Button pasteBut;

    private Button fallGroundBut;

    /// <summary>
    /// Gap in screen units between the click point and the panel edge, added on both axes when
    /// positioning.
    /// </summary>
    private float spaceDis = 2.0f;

    /// <summary>
    /// Grey (118/255 on each channel) applied to the Name and ShortCut texts of buttons that
    /// DisableAndActiveButton turns off.
    /// </summary>
    public Color disableColor = new Color(118.0f / 255, 118.0f / 255, 118.0f / 255, 1);
    public Color activeColor = Color.white;
    /// <summary>
    /// Text colour while the pointer is over an interactable button; it defaults to the same white
    /// as activeColor, so hovering shows no change unless the Inspector sets another colour.
    /// </summary>
    public Color heightColor = Color.white;


    void Awake()
    {
        mouseRightPanelRect = transform.GetComponent<RectTransform>();
        // Every lookup below chains Find into GetComponent, so a missing or renamed child makes
        // Find return null and Awake throw, leaving later buttons unwired.
        RectTransform back = transform.Find("Back").GetComponent<RectTransform>();
        menuBack = back;
        buttonCombinGroup = back.transform.Find("Combin_Group").GetComponent<Button>();
        buttonRemoveGroup = back.transform.Find("Remove_Group").GetComponent<Button>();
        buttonStorageGroup = back.transform.Find("Storage_Group").GetComponent<Button>();
        buttonSplitGroup = back.transform.Find("Split_Group").GetComponent<Button>();
        copyButton = back.transform.Find("Copy").GetComponent<Button>();
        deleteButton = back.transform.Find("Delete").GetComponent<Button>();
        reNameButton = back.transform.Find("ReName").GetComponent<Button>();
        autoGeneratButton = back.transform.Find("AutoGenerat").GetComponent<Button>();
        replaceButton = back.transform.Find("Replace").GetComponent<Button>();
        batchReplaceButton = back.transform.Find("BatchReplace").GetComponent<Button>();

        copyAreaBut = back.transform.Find("CopyArea").GetComponent<Button>();
        cutBut = back.transform.Find("Cut").GetComponent<Button>();
        pasteBut = back.transform.Find("Paste").GetComponent<Button>();
        fallGroundBut = back.transform.Find("FallGround").GetComponent<Button>();

        // The click wiring here pairs one to one with the RemoveListener calls in OnDestroy; a
        // button added to one list needs adding to the other.
        buttonCombinGroup.onClick.AddListener(OnCombinGroupClick);
        buttonRemoveGroup.onClick.AddListener(OnRemoveGroupClick);
        buttonStorageGroup.onClick.AddListener(OnStorageGroupClick);
        buttonSplitGroup.onClick.AddListener(OnSplitThingPrefabGroupClick);
        copyButton.onClick.AddListener(OnCloneThingClick);
        deleteButton.onClick.AddListener(OnDeleteThingClick);
        reNameButton.onClick.AddListener(ReNameGroupThing);
        autoGeneratButton.onClick.AddListener(OnAutoGenerateClick);
        replaceButton.onClick.AddListener(OnReplaceClick);
        batchReplaceButton.onClick.AddListener(OnBatchReplaceClick);

        copyAreaBut.onClick.AddListener(OnCopyAreaClick);
        cutBut.onClick.AddListener(OnCutClick);
        pasteBut.onClick.AddListener(OnPasteClick);
        fallGroundBut.onClick.AddListener(OnFallGround);

        // Hover handlers are attached to every entry under "Back" that carries a Button.
        for (int i = 0; i < menuBack.childCount; i++)
        {
            // This loop covers every Button child, not just the named fields, so any button placed
            // under "Back" also needs "Name" and "ShortCut" Text children or the hover handlers
            // will throw.
            Button button = menuBack.GetChild(i).GetComponent<Button>();
            if (button)
            {
                // The exit handler puts back activeColor, so a hovered button returns to its
                // normal colour.
                EventTriggerListener.Get(button.gameObject).onEnter = OnEnterClick;
                EventTriggerListener.Get(button.gameObject).onExit = OnExistClick;
            }
        }
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        buttonCombinGroup.onClick.RemoveListener(OnCombinGroupClick);
        buttonRemoveGroup.onClick.RemoveListener(OnRemoveGroupClick);
        buttonStorageGroup.onClick.RemoveListener(OnStorageGroupClick);
        buttonSplitGroup.onClick.RemoveListener(OnSplitThingPrefabGroupClick);
        copyButton.onClick.RemoveListener(OnCloneThingClick);
        deleteButton.onClick.RemoveListener(OnDeleteThingClick);
        reNameButton.onClick.RemoveListener(ReNameGroupThing);
        autoGeneratButton.onClick.RemoveListener(OnAutoGenerateClick);
        replaceButton.onClick.RemoveListener(OnReplaceClick);
        batchReplaceButton.onClick.RemoveListener(OnBatchReplaceClick);

        copyAreaBut.onClick.RemoveListener(OnCopyAreaClick);
        cutBut.onClick.RemoveListener(OnCutClick);
        pasteBut.onClick.RemoveListener(OnPasteClick);
        fallGroundBut.onClick.RemoveListener(OnFallGround);
    }

    void Update()
    {

    }

    /// <summary>
    /// Only interactable buttons are recoloured, so a button greyed out by DisableAndActiveButton
    /// keeps disableColor while hovered. param1 and param2 are not used.
    /// </summary>
    public void OnEnterClick(GameObject go, int param1, string param2 = "")
    {
        Button button = go.GetComponent<Button>();
        if (button.interactable)
        {
            go.transform.Find("Name").GetComponent<Text>().color = heightColor;
            go.transform.Find("ShortCut").GetComponent<Text>().color = heightColor;
        }
    }

    /// <summary>
    /// Mirrors OnEnterClick; skipping disabled buttons keeps their grey text from being overwritten
    /// with activeColor on exit.
    /// </summary>
    public void OnExistClick(GameObject go, int param1, string param2 = "")
    {
        Button button = go.GetComponent<Button>();
        if (button.interactable)
        {
            go.transform.Find("Name").GetComponent<Text>().color = activeColor;
            go.transform.Find("ShortCut").GetComponent<Text>().color = activeColor;
        }
    }


    /// <summary>
    /// Every case walks all Button children of "Back" and sets each one on or off, so a call fully
    /// replaces the previous menu state. A type with no case here leaves the buttons as the last
    /// call set them, yet the panel is still shown and placed.
    /// </summary>
    public void ShowPanelPos(Vector3 pos, SelectThingType type, bool isScreenPos = false)
    {
        switch (type)
        {
            // Single item: Copy, Delete, AutoGenerat, CopyArea, Cut, Storage_Group and FallGround
            // are enabled; Replace and BatchReplace depend on edit mode, Paste on the clipboard;
            // Combin_Group, Remove_Group, Split_Group and ReName are greyed out.
            case SelectThingType.SampleThing:
                for (int i = 0; i < menuBack.childCount; i++)
                {
                    Transform child = menuBack.GetChild(i);
                    Button button = child.GetComponent<Button>();
                    if (button)
                    {
                        if (child.name == "Copy" || child.name == "Delete" || child.name == "AutoGenerat" || child.name == "Replace" ||
                            child.name == "BatchReplace" ||
                            child.name == "CopyArea" ||
                            child.name == "Cut" || child.name == "Paste" ||
                            child.name == "Storage_Group" ||
                            child.name == "FallGround")
                        {
                            // Replacing is offered only while WeddingManager is not in edit-thing
                            // mode.
                            if (child.name == "Replace" || child.name == "BatchReplace")
                            {
                                if (!WeddingManager.Instance.IsEditThingMode)
                                {
                                    DisableAndActiveButton(button, true);
                                }
                                else
                                {
                                    DisableAndActiveButton(button, false);
                                }
                            }
                            else if (child.name == "Paste")
                            {
                                // Paste is enabled only when WeddingManager holds a copied thing.
                                if (WeddingManager.Instance.GetCopyThing() !=null)
                                {
                                    DisableAndActiveButton(button, true);
                                }
                                else
                                {
                                    DisableAndActiveButton(button, false);
                                }
                            }
                            else
                            {
                                DisableAndActiveButton(button, true);
                            }
                        }
                        else
                        {
                            DisableAndActiveButton(button, false);
                        }
                    }
                }
                break;
            // Same rules as SampleThing with one difference: Split_Group is also enabled for a
            // prefab.
            case SelectThingType.ThingPrefab:
                for (int i = 0; i < menuBack.childCount; i++)
                {
                    Transform child = menuBack.GetChild(i);
                    Button button = child.GetComponent<Button>();
                    if (button)
                    {
                        if (child.name == "Split_Group" || child.name == "Copy" || child.name == "Delete" || child.name == "AutoGenerat" ||
                            child.name == "Replace" || child.name == "BatchReplace" ||
                            child.name == "CopyArea" ||
                            child.name == "Cut" || child.name == "Paste" ||
                            child.name == "Storage_Group" ||
                            child.name == "FallGround")
                        {
                            if (child.name == "Replace" || child.name == "BatchReplace")
                            {
                                if (!WeddingManager.Instance.IsEditThingMode)
                                {
                                    DisableAndActiveButton(button, true);
                                }
                                else
                                {
                                    DisableAndActiveButton(button, false);
                                }
                            }
                            else if (child.name == "Paste")
                            {
                                if (WeddingManager.Instance.GetCopyThing() != null)
                                {
                                    DisableAndActiveButton(button, true);
                                }
                                else
                                {
                                    DisableAndActiveButton(button, false);
                                }
                            }
                            else
                            {
                                DisableAndActiveButton(button, true);
                            }
                        }
                        else
                        {
                            DisableAndActiveButton(button, false);
                        }

                    }
                }
                break;
            // Building a group: only Combin_Group, Remove_Group, Storage_Group, Copy, Delete and
            // any other button not named in this list stay enabled.
            case SelectThingType.MakeGroup:
                for (int i = 0; i < menuBack.childCount; i++)
                {
                    Transform child = menuBack.GetChild(i);
                    Button button = child.GetComponent<Button>();
                    if (button)
                    {
                        if (child.name == "Split_Group" || child.name == "ReName"
                                                        || child.name == "AutoGenerat"
                                                        || child.name == "Replace" || child.name == "BatchReplace"
                                                        || child.name == "CopyArea" || child.name == "Cut" || child.name == "Paste"
                                                        || child.name == "FallGround")
                        {
                            DisableAndActiveButton(button, false);
                        }
                        else
                        {
                            DisableAndActiveButton(button, true);
                        }
                    }
                }
                break;
            // An existing group gets every button except Split_Group and Combin_Group, with
            // Replace, BatchReplace and Paste still gated by edit mode and the clipboard.
            case SelectThingType.ThingGroup:
                for (int i = 0; i < menuBack.childCount; i++)
                {
                    Transform child = menuBack.GetChild(i);
                    Button button = child.GetComponent<Button>();
                    if (button)
                    {
                        if (child.name == "Split_Group" || child.name == "Combin_Group")
                        {
                            DisableAndActiveButton(button, false);
                        }
                        else if (child.name == "Replace" || child.name == "BatchReplace")
                        {
                            if (!WeddingManager.Instance.IsEditThingMode)
                            {
                                DisableAndActiveButton(button, true);
                            }
                            else
                            {
                                DisableAndActiveButton(button, false);
                            }
                        }
                        else if (child.name == "Paste")
                        {
                            if (WeddingManager.Instance.GetCopyThing() !=null)
                            {
                                DisableAndActiveButton(button, true);
                            }
                            else
                            {
                                DisableAndActiveButton(button, false);
                            }
                        }
                        else
                        {
                            DisableAndActiveButton(button, true);
                        }
                    }
                }
                break;
            // An area node greys out every button, but the panel is still shown below.
            case SelectThingType.AreaNode:
                for (int i = 0; i < menuBack.childCount; i++)
                {
                    Transform child = menuBack.GetChild(i);
                    Button button = child.GetComponent<Button>();
                    if (button)
                    {
                        DisableAndActiveButton(button, false);
                    }
                }
                break;
            // Both selection kinds share this case and enable only Copy and Delete.
            case SelectThingType.AreaDifferent:
            case SelectThingType.SearchUI:
                for (int i = 0; i < menuBack.childCount; i++)
                {
                    Transform child = menuBack.GetChild(i);
                    Button button = child.GetComponent<Button>();
                    if (button)
                    {
                        if (child.name == "Copy" || child.name == "Delete")
                        {
                            DisableAndActiveButton(button, true);
                        }
                        else
                        {
                            DisableAndActiveButton(button, false);
                        }
                    }
                }
                break;
            // Clicking empty space in the UI offers Paste alone, and only when something has been
            // copied.
            case SelectThingType.ThingUISpace:
                for (int i = 0; i < menuBack.childCount; i++)
                {
                    Transform child = menuBack.GetChild(i);
                    Button button = child.GetComponent<Button>();
                    if (button)
                    {
                        if (child.name == "Paste")
                        {
                            if (WeddingManager.Instance.GetCopyThing() != null)
                            {
                                DisableAndActiveButton(button, true);
                            }
                            else
                            {
                                DisableAndActiveButton(button, false);
                            }
                        }
                        else
                        {
                            DisableAndActiveButton(button, false);
                        }
                    }
                }
                break;
        }
        // The panel is activated before it is positioned, including when every button was
        // disabled.
        gameObject.SetActive(true);
        Vector3 screenPos = pos;
        if (!isScreenPos)
        {
            // A world position is converted through the main camera; its depth is dropped because
            // z is set to 0 below.
            screenPos = Camera.main.WorldToScreenPoint(pos);
        }
        // When the panel would reach past the right edge it opens to the left of the click.
        // Example: width 200, height 300, click at (1800, 100) on a 1920-wide screen: 1800 + 200
        // >= 1920 picks the left side, 100 - 300 <= 0 picks the upper side, so the position
        // becomes (1800 - 102, 100 + 152) = (1698, 252).
        if (screenPos.x + mouseRightPanelRect.rect.width >= Screen.width)
        {
            // When the panel would reach below the bottom edge it is placed above the click
            // instead of below.
            if (screenPos.y - mouseRightPanelRect.rect.height <= 0)
            {
                // Offsetting by half the size plus spaceDis leaves the panel's edge spaceDis from
                // the click when the panel's pivot is at its centre.
                transform.position = new Vector3(screenPos.x - (mouseRightPanelRect.rect.width * 0.5f + spaceDis),
                    screenPos.y + (mouseRightPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
            else
            {
                transform.position = new Vector3(screenPos.x - (mouseRightPanelRect.rect.width * 0.5f + spaceDis),
                   screenPos.y - (mouseRightPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
        }
        else
        {
            if (screenPos.y - mouseRightPanelRect.rect.height <= 0)
            {
                transform.position = new Vector3(screenPos.x + (mouseRightPanelRect.rect.width * 0.5f + spaceDis),
                    screenPos.y + (mouseRightPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
            else
            {
                // The usual case, with room on both sides: the panel opens to the right of and
                // below the click.
                transform.position = new Vector3(screenPos.x + (mouseRightPanelRect.rect.width * 0.5f + spaceDis),
                    screenPos.y - (mouseRightPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
        }
    }

    /// <summary>
    /// Same effect as the SetActive(false) each click handler performs after running its action.
    /// </summary>
    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each handler below runs its SelectThing action first and hides the menu afterwards, so the
    /// action runs while the panel is still active.
    /// </summary>
    public void OnCombinGroupClick()
    {
        SelectThing.MakeCombineNewObject();
        gameObject.SetActive(false);
    }

    public void OnRemoveGroupClick()
    {
        SelectThing.SetRemoveGroupCurrentSelect();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the save panel in SaveThingGroup mode rather than calling SelectThing.
    /// </summary>
    public void OnStorageGroupClick()
    {
        FindUIObject.upLoadCombinObjectPanel.ShowSaveCombinePanel(UpdataDataType.SaveThingGroup);
        gameObject.SetActive(false);
    }

    public void OnSplitThingPrefabGroupClick()
    {
        SelectThing.SplitThingPrefab();
        gameObject.SetActive(false);
    }

    public void OnCloneThingClick()
    {
        SelectThing.CloneSelectCurrentThingObject();
        gameObject.SetActive(false);
    }

    public void OnDeleteThingClick()
    {
        SelectThing.DestroySelectObject();
        gameObject.SetActive(false);
    }

    public void ReNameGroupThing()
    {
        SelectThing.OpenReNameGroupThing();
        gameObject.SetActive(false);
    }

    public void OnAutoGenerateClick()
    {
        SelectThing.AutoGeneratCircle();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Replace and BatchReplace share ReplaceMakerThingObj; the flag, false here and true for the
    /// batch button, is the only difference.
    /// </summary>
    public void OnReplaceClick()
    {
        SelectThing.ReplaceMakerThingObj(false);
        gameObject.SetActive(false);
    }

    public void OnBatchReplaceClick()
    {
        SelectThing.ReplaceMakerThingObj(true);
        gameObject.SetActive(false);
    }



    public void OnCopyAreaClick()
    {
        SelectThing.CopyThing();
        gameObject.SetActive(false);
    }

    public void OnCutClick()
    {
        SelectThing.CutThing();
        gameObject.SetActive(false);
    }

    public void OnPasteClick()
    {
        SelectThing.PasteThing();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Drives the FallGround button through SelectThing.VerticalAlignThing.
    /// </summary>
    public void OnFallGround()
    {
        SelectThing.VerticalAlignThing();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The interactable flag set here is what the hover handlers check, so turning a button on or
    /// off should go through this method to keep its text colour and hover behaviour in step.
    /// </summary>
    public void DisableAndActiveButton(Button button, bool active)
    {
        Transform trans = button.transform;
        if (active)
        {
            trans.Find("Name").GetComponent<Text>().color = activeColor;
            trans.Find("ShortCut").GetComponent<Text>().color = activeColor;
            button.interactable = true;
        }
        else
        {
            trans.Find("Name").GetComponent<Text>().color = disableColor;
            trans.Find("ShortCut").GetComponent<Text>().color = disableColor;
            button.interactable = false;
        }
    }
}
