/*
 * Runs a copy-material mode. SetMaterial stores a material, shows the CopyMaterial child image
 * tinted from it, and turns off the selection and model-control components on the hall root. While
 * that child is active, each frame moves this object to the cursor and raycasts. A left click
 * whose press and release hit the same ModelElement copies the material onto it and onto matching
 * elements in its region. A right release, or a release on nothing, ends the mode through Hide,
 * which restores the components and hides the child.
 */
using FenvoVan;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CopyMaterialManage : MonoBehaviour
{
    GameObject copyMatObj;
    CRMaterial m_Material;
    RaycastHit raycastHit;
    /// <summary>
    /// Static, so every instance shares the press and release targets; OnDrag compares them to tell
    /// a click from a drag.
    /// </summary>
    static GameObject mouseDownObj = null;
    static GameObject mouseUpObj;
    void Awake()
    {
        copyMatObj = transform.Find("CopyMaterial").gameObject;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        StartCoroutine(OnDrag());
    }

    IEnumerator OnDrag()
    {
        if (copyMatObj.activeSelf)
        {
            // While this check returns true the frame is skipped entirely: the image stops
            // following the cursor and no button release is handled.
            if (SelectModelElement.IsPointOverGameObject(Input.mousePosition))
            {
                yield break;
            }
            transform.position = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Records the press and release targets before the release test below, so on the
            // release frame mouseUpObj already holds the object under the cursor.
            GetMouseDownAndUpObject(ray);
            if (Physics.Raycast(ray, out raycastHit))
            {
                if (Input.GetMouseButtonUp(0))
                {
                    Transform tempTrans = raycastHit.transform;
                    if (SelectModelElement.selectType == SelectType.ModeElement)
                    {
                        ModelElement mElement = SelectModelElement.GetElement(tempTrans);
                        if (mElement)
                        {
                            // Copies only when the left press and the release hit the same object;
                            // if they differ nothing happens and the mode stays on.
                            if (mouseDownObj != null && mouseDownObj == mouseUpObj)
                            {
                                ModelDataManage mDatamange = mElement.transform.parent.GetComponent<ModelDataManage>();
                                CopyMaterial(mDatamange.crRegion, m_Material, mElement, mDatamange.divideType);
                                Hide();
                            }
                        }
                        else if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
                        {
                            Hide();
                            mouseDownObj = null;
                            mouseUpObj = null;
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(1))
                {
                    Hide();
                    mouseDownObj = null;
                    mouseUpObj = null;
                }
            }
            else if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                Hide();
                mouseDownObj = null;
                mouseUpObj = null;
            }
        }
        yield return null;
    }

    void GetMouseDownAndUpObject(Ray ray)
    {       

        // Uses the same ray as OnDrag, so it hits the same object. A press over empty space clears
        // the press target, and a null press target never passes the check in OnDrag.
        if (Physics.Raycast(ray, out raycastHit))
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseDownObj = raycastHit.transform.gameObject;
            }
            if (Input.GetMouseButtonUp(0))
            {
                mouseUpObj = raycastHit.transform.gameObject;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseDownObj = null;
            }
            if (Input.GetMouseButtonUp(0))
            {
                mouseUpObj = null;
            }
        }
    }

    /// <summary>
    /// Only Wall, SkyBoard and Floor have a root to search; for any other type nothing changes, not
    /// even the clicked element. Example: three wall pieces in one region share material A and one
    /// is clicked; the other two match through IsSame and get the copied material, then the clicked
    /// one does.
    /// </summary>
    void CopyMaterial(CRRegion r1, CRMaterial cloneMat, ModelElement element, DivideAreaType type)
    {
        Transform typeParentTran = null;
        if (type == DivideAreaType.Wall)
        {
            typeParentTran = Hall3D.attritueRoot;
        }
        else if (type == DivideAreaType.SkyBoard)
        {
            typeParentTran = Hall3D.skyFloor3DRoot;
        }
        else if (type == DivideAreaType.Floor)
        {
            typeParentTran = Hall3D.floor3DRoot;
        }
        if (typeParentTran != null)
        {
            for (int i = 0; i < typeParentTran.childCount; i++)
            {
                ModelDataManage mMange = typeParentTran.GetChild(i).GetComponent<ModelDataManage>();
                if (mMange)
                {
                    if (mMange.crRegion == r1)
                    {
                        for (int j = 0; j < mMange.modelList.Count; j++)
                        {
                            ModelElement compEle = mMange.modelList[j];
                            CRMaterial m = compEle.decoMaterial;
                            // Skips any element whose material is the very object the clicked
                            // element holds, which includes the clicked element itself.
                            if (m == element.decoMaterial)
                            {
                                continue;
                            }
                            if (m.IsSame(element.decoMaterial))
                            {
                                compEle.decoMaterial.Clone(cloneMat);
                                compEle.UpdataMaterial();
                                ModelDataManage mDataMange = compEle.transform.parent.GetComponent<ModelDataManage>();
                                if (mDataMange)
                                {
                                    mDataMange.UpdataChildMaterial();
                                }
                            }
                        }
                    }
                }
            }
            // The clicked element is changed last, so every IsSame test in the loop compares
            // against its material as it was before the copy.
            element.decoMaterial.Clone(cloneMat);
            element.UpdataMaterial();
            ModelDataManage tempModelDataManger = element.transform.parent.GetComponent<ModelDataManage>();
            if (tempModelDataManger)
            {
                tempModelDataManger.UpdataChildMaterial();
            }
        }
    }

    public void SetMaterial(CRMaterial material)
    {
        m_Material = material;
        copyMatObj.gameObject.SetActive(true);
        Image m_image = copyMatObj.GetComponent<Image>();
        if (m_image)
        {
            // The sprite is built only when the main texture is a Texture2D, spanning the whole
            // texture with a centred pivot; otherwise the image keeps its previous sprite but
            // still takes the material colour.
            var t2d = material.material.mainTexture as Texture2D;
            if (t2d)
            {
                m_image.sprite = Sprite.Create(t2d,
                           new Rect(0f, 0f, t2d.width, t2d.height),
                           Vector2.one * 0.5f);
            }
            m_image.color = material.material.color;
        }
        copyMatObj.transform.localPosition = Vector3.zero;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        // The argument becomes the components' enabled value, so false turns selection and model
        // control off during the copy, and Hide passes true to turn them back on.
        DisableSelectControll(false);
    }

    void DisableSelectControll(bool isDisable)
    {
        if (Hall3D.hall3DRoot)
        {
            if (Hall3D.hall3DRoot.GetComponent<SelectModelElement>())
            {
                Hall3D.hall3DRoot.GetComponent<SelectModelElement>().enabled = isDisable;
            }
            if (Hall3D.hall3DRoot.GetComponent<ControllModel>())
            {
                ControllModel controllModel = Hall3D.hall3DRoot.GetComponent<ControllModel>();
                controllModel.enabled = isDisable;
            }
        }
    }

    public void Hide()
    {
        DisableSelectControll(true);
        copyMatObj.gameObject.SetActive(false);
    }
}
