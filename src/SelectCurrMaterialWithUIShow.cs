/*
 * Builds one toggle row per material of the ShowMaterialPreview's current thing, cloned from a
 * template child named "Item", and sends toggle changes back to that preview. Each row's name
 * holds its material index so a selection can be parsed back into currMatIndex. Turning a row on
 * reloads the preview's property UI and marks that material as selected. Turning it off clears the
 * selection, mask and channel flags. The isListen flag keeps callbacks quiet while rows are being
 * built.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class SelectCurrMaterialWithUIShow : MonoBehaviour
{
    private GameObject prefab;
    public Color colorNormal = new Color(176 / 255f, 176 / 255f, 176 / 255f, 1f);
    private bool isListen = false;
    private ShowMaterialPreview currShowMatPreview;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData(ShowMaterialPreview showMaterialPreview)
    {
        currShowMatPreview = showMaterialPreview;
        prefab = transform.Find("Item").gameObject;
        ClearChilidOfContent();
        // Rows are built only when the current index lies in 0..materialCount-1. Otherwise the
        // list stays empty after clearing.
        if (currShowMatPreview && currShowMatPreview.currentThing
            && currShowMatPreview.currentThing.materialCount > currShowMatPreview.currMatIndex
            && currShowMatPreview.currMatIndex >= 0)
        {
            isListen = false;

            ToggleGroup group = transform.GetComponent<ToggleGroup>();
            for (int i = 0; i < currShowMatPreview.currentThing.materialCount; i++)
            {
                GameObject go = Instantiate(prefab);
                go.SetActive(true);
                go.transform.SetParent(transform);
                go.transform.localScale = Vector3.one;
                // OnMaterialIDChange reads this name back with int.Parse, so every row must keep a
                // plain integer name.
                go.name = i.ToString();
                Toggle toggle = go.transform.Find("Toggle").GetComponent<Toggle>();
                Text text = go.transform.Find("Text").GetComponent<Text>();
                // Labels are 1-based: the row named "2" shows the prefix followed by 3.
                text.text = "材质" + (i + 1);
                toggle.group = group;
                toggle.isOn = false;

                if (i == 0)
                {
                    text.color = Color.white;
                }

                // The lambda captures this iteration's go, so each row reports itself.
                toggle.onValueChanged.AddListener((value) =>
                {
                    OnMaterialIDChange(value, go);
                });

            }
            isListen = true;

            currShowMatPreview.SetPreviewSelectMat(true);
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // The template is skipped because it has no listeners. If InitData never ran, prefab
            // is null and nothing is removed.
            if (prefab && transform.GetChild(i) != prefab.transform)
            {
                GameObject go = transform.GetChild(i).gameObject;
                Toggle toggle = go.transform.Find("Toggle").GetComponent<Toggle>();
                toggle.onValueChanged.RemoveAllListeners();
            }
        }
    }

    private void OnMaterialIDChange(bool value, GameObject go)
    {
        if (!isListen)
        {
            return;
        }
        if (value)
        {
            if (go && currShowMatPreview && currShowMatPreview.currentThing)
            {
                if (currShowMatPreview.currentThing.materialCount > currShowMatPreview.currMatIndex
             && currShowMatPreview.currMatIndex >= 0)
                {
                    currShowMatPreview.currMatIndex = int.Parse(go.name);
                    currShowMatPreview.LoadShowUIData();
                }
                currShowMatPreview.SetPreviewSelectMat(value);
                Text go_text = go.transform.Find("Text").GetComponent<Text>();
                go_text.color = Color.white;
            }
        }
        else
        {
            // This branch acts on whatever currMatIndex holds at this moment and clears the
            // select, mask and R/G/B/A flags on that material.
            currShowMatPreview.SetPreviewSelectMat(value);
            currShowMatPreview.SetPreviewUseMask(value);
            currShowMatPreview.ClosePreviewAllChnananel();
            Text go_text = go.transform.Find("Text").GetComponent<Text>();
            go_text.color = colorNormal;
        }

    }

    private void ClearChilidOfContent()
    {
        // Children are gathered first and destroyed afterwards because destroying them inside the
        // index loop would shift the remaining child indices.
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i) != prefab.transform)
            {
                arrayList.Add(transform.GetChild(i).gameObject);
            }
        }

        foreach (GameObject var in arrayList)
        {
            DestroyImmediate(var);
        }
    }
}
