/*
 * Draws a rectangular outline around a RectTransform using four UIMeshLine children, one per edge.
 * SetFrameLine activates the object, finds the children once, and places each edge from the rect's
 * rotated right and up axes, with size scaled by screenNode's lossyScale.x.
 */
using UnityEngine;

public class ThingFrameLine : MonoBehaviour
{
    private UIMeshLine leftLine;
    private UIMeshLine rightLine;
    private UIMeshLine upLine;
    private UIMeshLine downLine;
    private bool isInit;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Runs its lookups only once. It needs children named left, right, up and down that carry
    /// UIMeshLine.
    /// </summary>
    private void InitData()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        leftLine = transform.Find("left").GetComponent<UIMeshLine>();
        rightLine = transform.Find("right").GetComponent<UIMeshLine>();
        upLine = transform.Find("up").GetComponent<UIMeshLine>();
        downLine = transform.Find("down").GetComponent<UIMeshLine>();
    }
    public void SetFrameLine(RectTransform rect)
    {
        this.gameObject.SetActive(true);
       
        InitData();
        var scaleX = rect.rect.width * FindUIObject.screenNode.lossyScale.x;
        // Height is also scaled by lossyScale.x, the same factor as the width.
        var scaleY = rect.rect.height * FindUIObject.screenNode.lossyScale.x;
        // Edge endpoints are offsets from the rect's centre along its rotated axes.
        Vector2 left0 = -rect.right * scaleX * 0.5f + rect.up * scaleY * 0.5f;
        Vector2 left1 = -rect.right * scaleX * 0.5f - rect.up * scaleY * 0.5f;
        var p0 = left0;
        var p1 = left1;
        SetLineSegment(leftLine, p0, p1);

        Vector2 right0 = rect.right * scaleX * 0.5f + rect.up * scaleY * 0.5f;
        Vector2 right1 = rect.right * scaleX * 0.5f - rect.up * scaleY * 0.5f;
        var r0 = right0;
        var r1 = right1;
        SetLineSegment(rightLine, r0, r1);

        Vector2 up0 = -rect.right * scaleX * 0.5f + rect.up * scaleY * 0.5f;
        Vector2 up1 = rect.right * scaleX * 0.5f + rect.up * scaleY * 0.5f;
        var u0 = up0;
        var u1 = up1;
        SetLineSegment(upLine, u0, u1);

        Vector2 down0 = -rect.right * scaleX * 0.5f - rect.up * scaleY * 0.5f;
        Vector2 down1 = rect.right * scaleX * 0.5f - rect.up * scaleY * 0.5f;
        var d0 = down0;
        var d1 = down1;
        SetLineSegment(downLine, d0, d1);
    }

    /// <summary>
    /// Rebuilds the point list when it does not hold exactly two points; otherwise it moves the
    /// existing two in place.
    /// </summary>
    private void SetLineSegment(UIMeshLine line,Vector2 p0, Vector2 p1)
    {
        if (line.Points.Count != 2)
        {
            line.Points.Clear();
            line.Points.Add(new LinePoint(p0));
            line.Points.Add(new LinePoint(p1));
        }
        else
        {
            line.SetPointPosition(0, p0);
            line.SetPointPosition(1, p1);

        }
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
