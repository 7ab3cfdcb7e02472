/*
 * Drives an attribute panel: the close button hides its background, and the first ShowPlane also
 * tells each property entry to show itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SetAttributeManage : MonoBehaviour
{
    GameObject backObj;
    Button closeBut;
    RectTransform content;
    RectTransform propertyNode;

    bool isFirst;
    private void Awake()
    {
        // Awake resolves fixed child paths, so the prefab must contain BackGround, its CloseButton
        // and the PropertyNode under the scroll content.
        backObj = transform.Find("BackGround").gameObject;
        closeBut = transform.Find("BackGround/TopArea/CloseButton").GetComponent<Button>();
        closeBut.onClick.AddListener(HidePlane);
        content = transform.Find("BackGround/ShowAttribute/Viewport/Content").GetComponent<RectTransform>();
        propertyNode = content.transform.Find("PropertyNode").GetComponent<RectTransform>();
        isFirst = false;
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy()
    {
        closeBut.onClick.RemoveListener(HidePlane);
        isFirst = false;
    }

    public void ShowPlane()
    {
        backObj.SetActive(true);
        InitDataFirst();
    }
    void InitDataFirst()
    {
        // Runs once per instance. Only direct children of PropertyNode with a UIPropertyShowHide
        // get Show, and later openings keep whatever state they reached.
        if (!isFirst)
        {
            isFirst = true;
            for (int i = 0; i < propertyNode.childCount; i++)
            {
                Transform childT = propertyNode.GetChild(i);
                if (childT.GetComponent<UIPropertyShowHide>())
                {
                    UIPropertyShowHide tempHide = childT.GetComponent<UIPropertyShowHide>();
                    tempHide.Show();
                }
            }
        }
    }

    public void HidePlane()
    {
        // Only the background is hidden; the property entries keep their state.
        backObj.SetActive(false);
    }

}
