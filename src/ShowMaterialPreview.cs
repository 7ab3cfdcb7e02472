/*
 * Shows a panel for one selected object's materials: a rendered preview, one row per material, and
 * the shader properties of the chosen material. GetCurrentSelectObjMaterial is the entry point. It
 * resets state through InitData and takes the ThingObject from a SceneObjectRecordUIItem. It then
 * collects the view object's MeshRenderer materials into previewMatList and resets their shader
 * flags before filling the child components and the preview. Those children read currentThing,
 * previewMatList and currMatIndex back from this object, and every flag setter acts on the
 * material at currMatIndex. Clicking the title collapses or expands the panel, which also resizes
 * the parent content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowMaterialPreview : MonoBehaviour
{
    /// <summary>
    /// The caller chooses this value and it is stored in thingType. SetSameMaterThing acts only for
    /// MultiSampeThing.
    /// </summary>
    public enum ThingType
    {
        SampleThing = 0,//普通物体
        MultiSampeThing = 1,//物体叠加
        GroupThing = 2//组绑定物体
    }
    [HideInInspector]
    public ThingObject currentThing = null;
    [HideInInspector]
    public List<Material> previewMatList = new List<Material>();

    [HideInInspector]
    public ColorChananelTyle currentChananel = ColorChananelTyle.None;
    [HideInInspector]
    public int currMatIndex = 0;

    private bool isOpen = true;
    private Transform prieviewTrans = null;
    private SelectCurrMaterialWithUIShow selectMaterialID;
    private LoadShaderUseProperty useProperty;
    [HideInInspector]
    public LoadShaderPropertyItem shaderPropertyItem;
    private RectTransform showMatPropertyRect;
    private RectTransform previewRect;
    private RectTransform selectMatRect;
    private RectTransform parentContent;
    private PreviewThingObject previewThing;

    public UseType useType;
    public ThingType thingType = ThingType.SampleThing;

    private Text showName;
    private RectTransform rectTrans;
    /// <summary>
    /// Expanded height, which ShowHideChildUI restores when the panel opens. InitData captures it
    /// only while the panel is open.
    /// </summary>
    private float _height;
    public float Height
    {
        get
        {
            return rectTrans.rect.height;
        }
        set
        {
            // The x of sizeDelta is forced to 0, so the width follows the anchors.
            rectTrans.sizeDelta = new Vector2(0, value);
            _height = value;
        }
    }
    public bool IsOpen
    {
        get { return isOpen; }
    }
    /// <summary>
    /// Height of the title text, used as the whole panel's height when collapsed.
    /// </summary>
    private float showHideHeight;
    private void Start()
    {
    }
    void Update()
    {

    }

    private void InitData()
    {
        currentThing = null;
        previewMatList.Clear();
        currMatIndex = 0;
        prieviewTrans = null;

        showName = transform.Find("Title/Text").GetComponent<Text>();
        EventTriggerListener.Get(showName.gameObject).onClick = OnExpandeClick;

        rectTrans = transform.GetComponent<RectTransform>();

        parentContent = transform.parent.GetComponent<RectTransform>();

        previewThing = transform.GetComponent<PreviewThingObject>();

        previewRect = transform.Find("PreviewRect").GetComponent<RectTransform>();

        selectMatRect = transform.Find("SelectMaterialID").GetComponent<RectTransform>();

        selectMaterialID = selectMatRect.GetComponent<SelectCurrMaterialWithUIShow>();

        useProperty = transform.Find("ShowMatProperty/UseShow").GetComponent<LoadShaderUseProperty>();

        shaderPropertyItem = transform.Find("ShowMatProperty/ShowChananel").GetComponent<LoadShaderPropertyItem>();

        showMatPropertyRect = transform.Find("ShowMatProperty").GetComponent<RectTransform>();

        showHideHeight = showName.transform.GetComponent<RectTransform>().rect.height;

        if (isOpen)
        {
            // While open, the current rect height is the expanded one, so it is saved for later
            // collapses.
            _height = rectTrans.rect.height;
        }
        else
        {
            // A collapsed panel still holds its expanded height in _height; reopen it for the new selection.
            isOpen = true;
            ShowHideChildUI(isOpen);
        }
    }

    public void OnExpandeClick(GameObject go, int param1, string param2)
    {
        if (isOpen)
        {
            isOpen = false;
            ShowHideChildUI(isOpen);
        }
        else
        {
            isOpen = true;
            ShowHideChildUI(isOpen);
        }

    }

    public void ShowHideChildUI(bool isExpand = true)
    {
        previewRect.gameObject.SetActive(isExpand);
        selectMatRect.gameObject.SetActive(isExpand);
        showMatPropertyRect.gameObject.SetActive(isExpand);
        // The parent changes by the same amount as this panel. With _height 300 and a title 40
        // high, collapsing removes 260 from the parent's height and expanding adds 260 back.
        if (isExpand)
        {
            rectTrans.sizeDelta = new Vector2(0, _height);
            parentContent.sizeDelta = new Vector2(0, parentContent.sizeDelta.y +  (_height - showHideHeight));
        }
        else
        {
            rectTrans.sizeDelta = new Vector2(0, showHideHeight);
            parentContent.sizeDelta = new Vector2(0, parentContent.sizeDelta.y  -  (_height - showHideHeight));
        }
      
    }

    public void GetCurrentSelectObjMaterial(Transform trans, UseType utype, ThingType ttype, string nameLable)
    {
        gameObject.SetActive(true);
        useType = utype;
        thingType = ttype;
        InitData();
        showName.text = nameLable;
        // Only objects with a SceneObjectRecordUIItem are loaded. For others the panel stays
        // visible with the new title and the cleared state from InitData.
        if (trans.GetComponent<SceneObjectRecordUIItem>())
        {
            currentThing = trans.GetComponent<SceneObjectRecordUIItem>().objectListItem.GetThingObject();
            if (currentThing.viewObject != null)
            {
                prieviewTrans = currentThing.viewObject.transform;
            }
            if (prieviewTrans && prieviewTrans.GetComponent<MeshRenderer>())
            {
                Material[] mats = prieviewTrans.GetComponent<MeshRenderer>().materials;
                for (int i = 0; i < mats.Length; i++)
                {
                    previewMatList.Add(mats[i]);
                    currMatIndex = i;
                    SetPreviewAnimat(true);
                    SetPreviewSelectMat(false);
                    SetPreviewUseMask(false);
                    ClosePreviewAllChnananel();
                }
            }
            // Reset to the first material before the child components read it.
            currMatIndex = 0;
            InitChildData();
            RefershPreviewTexture();

        }
    }

    public void RefershPreviewTexture()
    {
        if (prieviewTrans)
        {
            // The preview object is placed at (-1000,-1000,-1000) with zero rotation and activated
            // before PreviewThingObject displays it. Without a view object, display is given null.
            prieviewTrans.position = new Vector3(-1000, -1000, -1000);
            prieviewTrans.rotation = Quaternion.Euler(Vector3.zero);
            prieviewTrans.gameObject.SetActive(true);
            previewThing.ToDisplay(prieviewTrans.gameObject);
        }
        else
        {
            previewThing.ToDisplay(null);
        }
    }

    private void InitChildData()
    {
        if (selectMaterialID)
        {
            selectMaterialID.InitData(this);
        }
        LoadShowUIData();
    }

    public void LoadShowUIData()
    {
        if (useProperty)
        {
            useProperty.InitData(this);
        }

        if (shaderPropertyItem)
        {
            shaderPropertyItem.InitData(this);
        }
    }

    public float GetUsePanelWidth()
    {
        return useProperty.GetWidth();
    }

    /// <summary>
    /// Clears the shared state and hides the panel. GetCurrentSelectObjMaterial activates it again.
    /// </summary>
    public void ClearMaterialUIItem()
    {
        currentThing = null;
        previewMatList.Clear();
        currMatIndex = 0;
        gameObject.SetActive(false);
    }

    public void SetPreviewAnimat(bool value)
    {
        // This setter and those below write 1 or 0 to one int shader property. They do nothing
        // when currMatIndex is outside previewMatList.
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            previewMatList[this.currMatIndex].SetInt("_Anim", value ? 1 : 0);
        }
    }

    public void SetPreviewSelectMat(bool value)
    {
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            previewMatList[this.currMatIndex].SetInt("_Mat_Select", value ? 1 : 0);
        }
    }
    public void SetPreviewUseMask(bool value)
    {
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            previewMatList[this.currMatIndex].SetInt("_Use_Mask", value ? 1 : 0);
        }
    }
    public void SetPreviewRChananel(bool value)
    {
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            if (value)
            {
                previewMatList[this.currMatIndex].SetInt("_R", 1);
            }
            else
            {
                previewMatList[this.currMatIndex].SetInt("_R", 0);
            }
        }
    }
    public void SetPreviewGChananel(bool value)
    {
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            if (value)
            {
                previewMatList[this.currMatIndex].SetInt("_G", 1);
            }
            else
            {
                previewMatList[this.currMatIndex].SetInt("_G", 0);
            }
        }
    }
    public void SetPreviewBChananel(bool value)
    {
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            if (value)
            {
                previewMatList[this.currMatIndex].SetInt("_B", 1);
            }
            else
            {
                previewMatList[this.currMatIndex].SetInt("_B", 0);
            }
        }
    }
    public void SetPreviewAChananel(bool value)
    {
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            if (value)
            {
                previewMatList[this.currMatIndex].SetInt("_A", 1);
            }
            else
            {
                previewMatList[this.currMatIndex].SetInt("_A", 0);
            }
        }
    }

    /// <summary>
    /// Turns off the _R, _G, _B and _A flags together on the current material.
    /// </summary>
    public void ClosePreviewAllChnananel()
    {
        if (this.previewMatList != null && previewMatList.Count > this.currMatIndex && this.currMatIndex >= 0)
        {
            previewMatList[this.currMatIndex].SetInt("_R", 0);
            previewMatList[this.currMatIndex].SetInt("_G", 0);
            previewMatList[this.currMatIndex].SetInt("_B", 0);
            previewMatList[this.currMatIndex].SetInt("_A", 0);
        }
    }

    /// <summary>
    /// Applies one property change to the material at the same index on each other selected object.
    /// </summary>
    public void SetSameMaterThing(string objName, ShaderPropertyValueType propertType, object value)
    {
        if (thingType != ThingType.MultiSampeThing)
        {
            return;
        }
        foreach (var item in SelectThing.GetCurrSelectList())
        {
            // The object shown in this panel is skipped, so only the other selected objects are
            // changed here.
            if (item.gameObject != this.currentThing.gameObject)
            {
                HaloMaterial currMat = item.GetComponent<ThingObject>().GetMaterial(currMatIndex);
                if (currMat != null)
                {
                    // value must be a boxed float, Color or Vector4 matching propertType, or the
                    // cast throws InvalidCastException. Any other propertType is ignored.
                    switch (propertType)
                    {
                        case ShaderPropertyValueType.Float:
                            currMat.SetProperty(objName, (float)value, false, true);
                            break;
                        case ShaderPropertyValueType.Color:
                            currMat.SetProperty(objName, (Color)value, false, true);
                            break;
                        case ShaderPropertyValueType.Vector4:
                            currMat.SetProperty(objName, (Vector4)value, false, true);
                            break;
                    }
                }

            }
        }
    }


}
