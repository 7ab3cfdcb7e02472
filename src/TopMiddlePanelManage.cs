/*
 * Drives the top-middle row of toggles that choose which wedding area is edited, and switches
 * between editing things and editing the scene. Each area handler first checks a static
 * availability flag and shows a bubble tip instead if the area is unavailable. Otherwise it
 * highlights its toggle, clears the current selection and pending replacement, tells
 * WeddingManager which area to work on and sets up the object list panel. SetAreaShowHide
 * recomputes those flags from which anchors are loaded, then greys out and ungroups the toggles
 * for unavailable areas. Start caches colors and, one frame later, opens thing-editing mode.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class TopMiddlePanelManage : MonoBehaviour
{
    /// <summary>
    /// Availability flags for the areas. They start true and are static, so all instances share
    /// them. Only SetAreaShowHide resets and recomputes them.
    /// </summary>
    static bool bStage = true;
    static bool bMainTable = true;
    static bool bGuestTable = true;
    static bool bWelcome = true;
    static bool bSign = true;
    static bool bFood = true;
    static bool bDecorate = true;

    //大厅
    public Toggle hallToggle;
    //编辑物体
    public Toggle editorThing;
    /// <summary>
    /// Shown in scene-editing mode in place of the editorThing toggle; the two modes swap which of
    /// the two objects is active.
    /// </summary>
    public GameObject editorCase;

    /// <summary>
    /// Normal color cached from editorThing in WaitLoadData; HideHeightColor and
    /// ShowNomalToggleColor use it to undo highlighting.
    /// </summary>
    private Color normalColor;
    //调整户型
    public Toggle stageToggle;
    public Toggle mainTableToggle;
    public Toggle guesttableToggle;
    public Toggle welcomeToggle;
    public Toggle signToggle;
    public Toggle foodToggle;
    public Toggle decorateToggle;
    public Toggle stagleTopToggle;

    /// <summary>
    /// These two toggles, stageToggle and stagleTopToggle are all gated by the single bStage flag
    /// and disabled together.
    /// </summary>
    public Toggle tStageToggle;
    public Toggle tTStageToggle;

    /// <summary>
    /// Group the area toggles belong to while enabled; DisableToggleColor removes a toggle from it
    /// and ShowNomalToggleColor puts it back.
    /// </summary>
    public ToggleGroup toggleGroup;

    /// <summary>
    /// Highlighted and pressed color that ShowNomalToggleColor gives a re-enabled toggle;
    /// ShowHeightColor uses each toggle's own highlighted color instead.
    /// </summary>
    public Color heightColor = new Color(254f / 255, 62f / 255, 98f / 255, 1);
    /// <summary>
    /// Disabled color copied from stageToggle in Start, which DisableToggleColor applies to every
    /// color state.
    /// </summary>
    Color disColor;

    void Start()
    {
        disColor = stageToggle.colors.disabledColor;
        StartCoroutine(WaitLoadData());
    }

    private void DisableToggleColor(Toggle toggle)
    {
        // Every state gets disColor so the toggle looks disabled, but interactable is left as it
        // is, and the handler's flag check is what blocks the area. Clearing group means turning
        // this toggle on no longer turns off the others in toggleGroup.
        ColorBlock colors = new ColorBlock
        {
            normalColor = disColor,
            highlightedColor = disColor,
            pressedColor = disColor,
            disabledColor = disColor,
            fadeDuration = 0.1f,
            colorMultiplier = 1
        };
        toggle.colors = colors;
        toggle.group = null;
    }

    private void ShowNomalToggleColor(Toggle toggle)
    {
        // Restores the cached normal color, uses heightColor for hover and press, rejoins
        // toggleGroup and hides the select marker, undoing both DisableToggleColor and
        // ShowHeightColor.
        ColorBlock colors = new ColorBlock
        {
            normalColor = normalColor,
            highlightedColor = heightColor,
            pressedColor = heightColor,
            disabledColor = disColor,
            fadeDuration = 0.1f,
            colorMultiplier = 1
        };
        toggle.colors = colors;
        toggle.group = toggleGroup;
        toggle.transform.Find("select").gameObject.SetActive(false);
    }

    private void TipMessageNotAchors(string message)
    {
        // Shows the message in the top panel's bubble tip; each area handler calls this when its
        // flag is false.
        FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(message);
    }

    void Update()
    {

    }

    IEnumerator WaitLoadData()
    {
        // normalColor must be read here, before OnShowEditorThingPlatform calls ShowHeightColor on
        // editorThing, because that call overwrites the normal color with the highlighted color.
        normalColor = editorThing.colors.normalColor;
        // Yielding a plain value waits one frame before entering thing-editing mode and setting
        // the case or thing name.
        yield return 10;
        OnShowEditorThingPlatform(true);
        FindUIObject.topPanelManage.SetCaseOrThingName();
    }

    public void ShowHeightColor(Toggle toggle)
    {
        // Copies the toggle's own highlighted color into its normal color so it stays highlighted
        // without hover, then shows its select child.
        ColorBlock colors = new ColorBlock
        {
            normalColor = toggle.colors.highlightedColor,
            highlightedColor = toggle.colors.highlightedColor,
            pressedColor = toggle.colors.highlightedColor,
            disabledColor = toggle.colors.disabledColor,
            colorMultiplier = 1,
            fadeDuration = 0.1f
        };
        toggle.colors = colors;
        toggle.transform.Find("select").gameObject.SetActive(true);
    }
    public void HideHeightColor(Toggle toggle)
    {
        // Puts back the cached normalColor, while highlighted and pressed keep the toggle's
        // current values.
        ColorBlock colors = new ColorBlock
        {
            normalColor = normalColor,
            highlightedColor = toggle.colors.highlightedColor,
            pressedColor = toggle.colors.highlightedColor,
            disabledColor = toggle.colors.disabledColor,
            colorMultiplier = 1,
            fadeDuration = 0.1f
        };
        toggle.colors = colors;
        toggle.transform.Find("select").gameObject.SetActive(false);
    }
    public void OnHallChangeClick(bool value)
    {
        // The hall has no availability flag, so it always switches. Every enabled area handler
        // follows the same order: highlight, clear the selection and pending replacement, switch
        // the working area, then configure the object list.
        if (value)
        {
            ShowHeightColor(hallToggle);
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.Hall);
            ShowObectListManage.ShowSeriesPanle(false);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(hallToggle);
        }
    }

    public void OnMainDeskChangeClick(bool value)
    {
        // When bMainTable is false, the return comes before any highlighting, so the toggle keeps
        // the look DisableToggleColor gave it.
        if (!bMainTable)
        {
            TipMessageNotAchors("请在2D户型中加入舞台");
            return;
        }

        if (value)
        {
            ShowHeightColor(mainTableToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.MainTable);
            ShowObectListManage.ShowSeriesPanle(false);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(mainTableToggle);
        }
    }
    public void OnSecondaryDeskChangeClick(bool value)
    {
        if (!bGuestTable)
        {
            TipMessageNotAchors("请在2D户型中加入舞台");
            return;
        }

        if (value)
        {
            ShowHeightColor(guesttableToggle);
             //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.GuestTable);
            ShowObectListManage.ShowSeriesPanle(false);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(guesttableToggle);
        }
    }

    public void OnStageChangeClick(bool value)
    {
        if (!bStage)
        {
            TipMessageNotAchors("请在2D户型中加入舞台");
            return;
        }

        if (value)
        {
            ShowHeightColor(stageToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.Stage);
            // The stage shows the series panel, whereas the hall, main table, guest table, T stage
            // and decorate handlers hide it.
            ShowObectListManage.ShowSeriesPanle(true);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(stageToggle);
        }
    }

    public void OnTStageChangeClick(bool value)
    {
        if (!bStage)
        {
            TipMessageNotAchors("请在2D户型中加入舞台");
            return;
        }

        if (value)
        {
            ShowHeightColor(tStageToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            // Gated by bStage like the other stage toggles, but it switches to the TStage area
            // with the series panel hidden.
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.TStage);
            ShowObectListManage.ShowSeriesPanle(false);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(tStageToggle);
        }
    }
    public void OnTTStageChangeClick(bool value)
    {
        if (!bStage)
        {
            TipMessageNotAchors("请在2D户型中加入舞台");
            return;
        }

        if (value)
        {
            ShowHeightColor(tTStageToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            // tTStageToggle maps to the TCeiling area and shows the series panel.
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.TCeiling);
            ShowObectListManage.ShowSeriesPanle(true);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(tTStageToggle);
        }
    }
    public void OnStageTopChangeClick(bool value)
    {
        if (!bStage)
        {
            TipMessageNotAchors("请在2D户型中加入舞台");
            return;
        }

        if (value)
        {
            ShowHeightColor(stagleTopToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            // stagleTopToggle maps to the Ceiling area.
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.Ceiling);
            ShowObectListManage.ShowSeriesPanle(true);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(stagleTopToggle);
        }
    }

    public void OnUsherChangeClick(bool value)
    {
        if (!bWelcome)
        {
            TipMessageNotAchors("请在2D户型中加入迎宾区");
            return;
        }

        if (value)
        {
            ShowHeightColor(welcomeToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.Welcome);
            ShowObectListManage.ShowSeriesPanle(true);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(welcomeToggle);
        }
    }

    public void OnSweetChangeClick(bool value)
    {
        if (!bFood)
        {
            TipMessageNotAchors("请在2D户型中加入甜品区");
            return;
        }

        if (value)
        {
            ShowHeightColor(foodToggle);
            //底部菜单 
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.Food);
            ShowObectListManage.ShowSeriesPanle(true);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(foodToggle);
        }
    }

    public void OnSignChangeClick(bool value)
    {
        if (!bSign)
        {
            TipMessageNotAchors("请在2D户型中加入签到区");
            return;
        }

        if (value)
        {
            ShowHeightColor(signToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.Sign);
            ShowObectListManage.ShowSeriesPanle(true);
            ShowObectListManage.OnHideNonPlatformNode();
            ShowObectListManage.SetDecoratePlatformLayout(8);
        }
        else
        {
            HideHeightColor(signToggle);
        }
    }

    public void OnDecorateChangeClick(bool value)
    {
        // bDecorate is cleared only when the hall has no layout, the reverse of the other flags,
        // which are cleared only when a layout exists.
        if (!bDecorate)
        {
            TipMessageNotAchors("请在有2D户型的酒店尝试");
            return;
        }

        if (value)
        {
            ShowHeightColor(decorateToggle);
            //底部菜单
            SelectThing.HideAllSelectState();
            SelectThing.CancleReplaceThing();
            WeddingManager.Instance.SwitchWorkingArea(WeddingAreaType.Decorate);
            ShowObectListManage.ShowSeriesPanle(false);
            ShowObectListManage.OnHideNonPlatformNode();
            // Decorate is the only area that uses layout 16 instead of 8.
            ShowObectListManage.SetDecoratePlatformLayout(16);
        }
        else
        {
            HideHeightColor(decorateToggle);
        }
    }

    public void OnShowEditorThingPlatform(bool value)
    {
        if (value)
        {
            ShowHeightColor(editorThing);
            SelectThing.HideAllSelectState();
            // Thing-editing mode hides editorCase, shows the editorThing toggle and hides
            // modle2DAnd3DNode, the reverse of OnShowEditorScenePlatform.
            editorCase.SetActive(false);
            editorThing.gameObject.SetActive(true);
            FindUIObject.topPanelManage.controllFuction.modle2DAnd3DNode.SetActive(false);
            // The WeddingManager-dependent steps are skipped while its instance is absent, but the
            // left panel call after this block runs either way.
            if (WeddingManager.Instance)
            {
                WeddingManager.Instance.SwitchAreaMode(false);
                // Setting isOn fires editorThing's value-changed listeners if it was off.
                editorThing.isOn = true;
                ShowObectListManage.ShowSeriesPanle(false);
                ShowObectListManage.OnChangeUIPlaformNode();
                ShowObectListManage.SetDecoratePlatformLayout(8);
            }
            LeftPanelFuctionManage.EditorThingToggleShow();
        }
        else
        {
            HideHeightColor(editorThing);
        }
    }

    public void OnShowEditorScenePlatform()
    { 
        SelectThing.HideAllSelectState();
        // Scene-editing mode swaps editorCase and editorThing back and switches area mode on.
        editorCase.SetActive(true);
        editorThing.gameObject.SetActive(false);

        if (WeddingManager.Instance)
        {
            WeddingManager.Instance.SwitchAreaMode(true);
            // Turning hallToggle on fires its value-changed listeners if it was off.
            hallToggle.isOn = true;
            ShowObectListManage.OnChangeUIPlaformNode();

            // The left panel's case toggle is shown only outside hall layout mode and only when
            // the scene state is Case3D.
            if ((!WeddingManager.Instance.IsHallLayoutMode)&& FindUIObject.scenenState == ControllFuction.ScenenState.Case3D)
            {
                LeftPanelFuctionManage.EditorCaseToggleShow();
            }
        }
    }


    private void OpenAllToggleColor()
    {
        // Resets every flag and toggle to enabled so SetAreaShowHide can disable from a clean
        // state; without this, an area disabled earlier would stay disabled after its anchor
        // loads.
        bStage = true;
        bWelcome = true;
        bSign = true;
        bFood = true;
        bMainTable = true;
        bGuestTable = true;
        bDecorate = true;
        ShowNomalToggleColor(stageToggle);

        ShowNomalToggleColor(tStageToggle);
        ShowNomalToggleColor(stagleTopToggle);
        ShowNomalToggleColor(tTStageToggle);

        ShowNomalToggleColor(welcomeToggle);
        ShowNomalToggleColor(signToggle);
        ShowNomalToggleColor(foodToggle);
        ShowNomalToggleColor(mainTableToggle);
        ShowNomalToggleColor(guesttableToggle);
        ShowNomalToggleColor(decorateToggle);
    }

    public void SetAreaShowHide()
    {
        OpenAllToggleColor();

        // With a hall layout, each area stays enabled only if CheckAnchorLoad returns true for its
        // type, and a false result for Stage disables all four stage toggles at once. Without a
        // layout, only decorate is disabled.
        if (WeddingManager.Instance.IsHallLayout)
        {
            if (!FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Stage,false))
            {
                bStage = false;
                DisableToggleColor(stageToggle);

                DisableToggleColor(tStageToggle);
                DisableToggleColor(stagleTopToggle);
                DisableToggleColor(tTStageToggle);
            }
            if (!FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Welcome,false))
            {
                bWelcome = false;
                DisableToggleColor(welcomeToggle);
            }
            if (!FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Sign,false))
            {
                bSign = false;
                DisableToggleColor(signToggle);
            }
            if (!FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.Food,false))
            {
                bFood = false;
                DisableToggleColor(foodToggle);
            }
            if (!FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.MainTable,false))
            {
                bMainTable = false;
                DisableToggleColor(mainTableToggle);
            }
            if (!FindUIObject.CheckAnchorLoad(FenvoVan.CRThingType.GuestTable,false))
            {
                bGuestTable = false;
                DisableToggleColor(guesttableToggle);
            }
        }
        else
        {
            DisableToggleColor(decorateToggle);
            bDecorate = false;
        }
    }
}
