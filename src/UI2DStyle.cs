/*
 * Shows a preview image of the decoration style of the selected Wall, Door, Pillar, SkyBoard or
 * Floor element and opens the style panel on click. On each property change it picks a style name
 * and element category from the selection, according to type, and loads the matching image from
 * the style tables in UtilityStruct. The cached name and category are what the click handler
 * passes to the panel, so the panel reflects the last selection processed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UI2DStyle : MonoBehaviour
{
    public Show2DPropertyManage propertyManage;

    public ShowValueType type = ShowValueType.Style1;
    Button openStyleBut;
    RawImage showRawImag;
    /// <summary>
    /// Set from the selection, and also overwritten by LoadStyleImage when no style name is found;
    /// sent to the style panel on click.
    /// </summary>
    string currStyle;


    /// <summary>
    /// Category whose style table is searched; kept from the previous selection when a branch below
    /// does not set it.
    /// </summary>
    HallElementType hallElementType = HallElementType.Wall;

    void Awake()
    {
        InitData();
        propertyManage.onPropertyChange.AddListener(OnPropertyManageChange);
    }
    void InitData()
    {
        // Needs children named Button and Button/Image under this object.
        openStyleBut = transform.Find("Button").GetComponent<Button>();
        showRawImag = transform.Find("Button/Image").GetComponent<RawImage>();
        openStyleBut.onClick.AddListener(OnOpenStylePlaneClick);
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
        propertyManage.onPropertyChange.RemoveListener(OnPropertyManageChange);
        openStyleBut.onClick.RemoveListener(OnOpenStylePlaneClick);
    }
    public void OnPropertyManageChange(Transform trans)
    {
        // Style1 reads the main style of a line, a door or pillar, or a plane's top, while Style2
        // reads a line's second style or a plane's floor style. Components are tested in order, so
        // UILine wins when several are present, and a selection matching none leaves the cached
        // values as they were.
        switch (type)
        {
            case ShowValueType.Style1:
                if (trans.GetComponent<UILine>())
                {
                    UILine line = trans.GetComponent<UILine>();
                    currStyle = line.Crline.decoStyle;
                    hallElementType = HallElementType.Wall;
                    LoadStyleImage(hallElementType,currStyle,showRawImag);
                }
                else if (trans.GetComponent<UIThingElement>())
                {
                    UIThingElement eleThing = trans.GetComponent<UIThingElement>();
                    if (eleThing.CrThing != null)
                    {
                        currStyle = eleThing.CrThing.decoStyle;
                        // Other element types update currStyle but keep the old category and do
                        // not reload the image.
                        if (eleThing.elementType == UIThingElement.ElementType.DoorWay
                            || eleThing.elementType == UIThingElement.ElementType.DoubleDoor
                            || eleThing.elementType == UIThingElement.ElementType.MultiDoor
                            || eleThing.elementType == UIThingElement.ElementType.SingDoor)
                        {
                            hallElementType = HallElementType.Door;
                            LoadStyleImage(hallElementType, currStyle, showRawImag);
                        }
                        else if (eleThing.elementType == UIThingElement.ElementType.Pillar)
                        {
                            hallElementType = HallElementType.Pillar;
                            LoadStyleImage(hallElementType, currStyle, showRawImag);
                        }
                    }
                }
                else if (trans.GetComponent<UIPlane>())
                {
                    UIPlane plane = trans.GetComponent<UIPlane>();
                    currStyle = plane.cregion.decoStyleTop;
                    hallElementType = HallElementType.SkyBoard;
                    LoadStyleImage(hallElementType, currStyle, showRawImag);
                }
                break;
                case ShowValueType.Style2:
                if (trans.GetComponent<UILine>())
                {
                    UILine line = trans.GetComponent<UILine>();
                    currStyle = line.Crline.decoStyle2;
                    hallElementType = HallElementType.Wall;
                    LoadStyleImage(hallElementType, currStyle, showRawImag);
                }
                else if (trans.GetComponent<UIPlane>())
                {
                    UIPlane plane = trans.GetComponent<UIPlane>();
                    currStyle = plane.cregion.floorStyle;
                    hallElementType = HallElementType.Floor;
                    LoadStyleImage(hallElementType, currStyle, showRawImag);
                }
                break;
        }
    }

    public void OnOpenStylePlaneClick()
    {
        // Passes the values cached by the last property change, including any default name that
        // LoadStyleImage wrote.
        FindUIObject.styleManange.ShowStylePanle(propertyManage, type,currStyle,hallElementType);
    }

    public void LoadStyleImage(HallElementType eleType, string name, RawImage rawImage)
    {
        // With a name, uses the first table entry for the category and shows the style whose name
        // matches; if nothing matches, the texture is left unchanged.
        if (!string.IsNullOrEmpty(name))
        {
            List<StyleHallTyple> HallTyple = UtilityStruct.Instance.styleHallTyples;
            for (int i = 0; i < HallTyple.Count; i++)
            {
                // This local hides the ShowValueType field of the same name inside the loop.
                HallElementType type = HallTyple[i].elementType;
                if (type == eleType)
                {
                   
                    for (int iNum = 0; iNum < HallTyple[i].multiStyles.Count; iNum++)
                    {
                        if (name == HallTyple[i].multiStyles[iNum].styleName)
                        {
                            rawImage.texture = UtilityStruct.Instance.LoadAssetOfImage(HallTyple[i].multiStyles[iNum].styleImagePath);
                            break;
                        }
                    }
                    break;
                }
            }
        }
        else
        {
            // With no name, the first entry for the category supplies its first style's image, so
            // that entry must hold at least one style. currStyle is reset to Style_1 for the five
            // listed categories.
            List<StyleHallTyple> HallTyple = UtilityStruct.Instance.styleHallTyples;
            for (int i = 0; i < HallTyple.Count; i++)
            {
                HallElementType type = HallTyple[i].elementType;
                if (type == eleType)
                {
                    switch (type)
                    {
                        case HallElementType.Wall:
                            currStyle = "Style_1";
                            break;
                        case HallElementType.Door:
                            currStyle = "Style_1";
                            break;
                        case HallElementType.Pillar:
                            currStyle = "Style_1";
                            break;
                        case HallElementType.SkyBoard:
                            currStyle = "Style_1";
                            break;
                        case HallElementType.Floor:
                            currStyle = "Style_1";
                            break;
                        default:
                            break;
                    }
                    rawImage.texture = UtilityStruct.Instance.LoadAssetOfImage(HallTyple[i].multiStyles[0].styleImagePath);
                    break;
                }
            }
        }
    }
}
