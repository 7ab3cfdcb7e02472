/*
 * Lays door children along local x, centred on the origin, in one of three layouts, and stretches
 * topFill over the openings up to Height. CreateMultiDoorData first destroys the single-door
 * clones from an earlier run. It then places doors through PutDoor, which moves only x and passes
 * the height to SetDoor, and hides unused templates with SetDoorActive. Height has to be set
 * before the call for the fill to reach the right wall height.
 */
using UnityEngine;

/// <summary>
/// 门洞模板：单门、双门或多门(双门居中，其余单门分列两侧)，门头以上由 topFill 补到墙高 Height
/// </summary>
public class MultiDoorProperty : MonoBehaviour
{
    public enum DoorType
    {
        SingleDoor,
        DualDoor,
        MultiDoor
    }

    public DoorType doorType = DoorType.SingleDoor;
    public DoorProperty singleDoor;
    public DoorProperty twoDoor;
    public GameObject topFill;        //门头填充(单位大小，底边中心为原点)
    public float singleWidth = 1f;    //单门宽
    public float twoDoorWidth = 2f;   //双门宽
    public float doorHeight = 2.2f;   //单门高
    public float doorHeight_1 = 2.2f; //双门高
    public int doorNum = 1;           //多门单元数(按单门宽计)

    /// <summary>
    /// Wall height used for the fill; defaults to 3.
    /// </summary>
    private float m_height = 3f;

    public float Height
    {
        get { return m_height; }
        set { m_height = value; }
    }

    /// <summary>
    /// 按门类型生成门(先删除上次生成的门)
    /// </summary>
    public void CreateMultiDoorData()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Only clones of singleDoor are removed, matched by the "(Clone)" suffix; the
            // templates are reused. Detaching first takes them out of the hierarchy before the
            // deferred Destroy.
            if (singleDoor != null && child.name.StartsWith(singleDoor.name + "(Clone)"))
            {
                child.transform.SetParent(null);
                Destroy(child);
            }
        }

        // Defaults for the single-door layout; topFill is sized from these values.
        float width = singleWidth;
        float topHeight = doorHeight;
        switch (doorType)
        {
            case DoorType.SingleDoor:
                PutDoor(singleDoor, doorHeight, 0);
                SetDoorActive(twoDoor, false);
                break;
            case DoorType.DualDoor:
                width = twoDoorWidth;
                topHeight = doorHeight_1;
                PutDoor(twoDoor, doorHeight_1, 0);
                SetDoorActive(singleDoor, false);
                break;
            case DoorType.MultiDoor:
                width = singleWidth * doorNum;
                // Slots the double door takes, at least 1, e.g. twoDoorWidth 2 and singleWidth 1
                // give 2.
                int twoSlot = Mathf.Max(1, Mathf.RoundToInt(twoDoorWidth / singleWidth));
                int singleNum = doorNum - twoSlot;
                // Centre of slot 0, e.g. doorNum 5 and singleWidth 1 give width 5 and x0 -2.
                float x0 = -width * 0.5f + singleWidth * 0.5f;
                // When the count of singles is odd, the extra one goes on the left, e.g. 3 singles
                // give 2 on the left and 1 on the right.
                int leftNum = (singleNum + 1) / 2;
                if (singleNum < 0)
                {
                    // 宽度放不下双门时全部为单门
                    singleNum = doorNum;
                    leftNum = doorNum;
                    SetDoorActive(twoDoor, false);
                }
                else
                {
                    // The double door is centred on its slots; with doorNum 5 and twoSlot 2,
                    // singleNum is 3, leftNum 2 and x = -2 + 2.5 = 0.5, covering slots 2 and 3.
                    PutDoor(twoDoor, doorHeight_1, x0 + (leftNum + (twoSlot - 1) * 0.5f) * singleWidth);
                    // The fill starts above the taller of the two door heights.
                    topHeight = Mathf.Max(doorHeight, doorHeight_1);
                }
                // A door with i below leftNum takes slot i; the rest skip the double door's slots
                // by adding doorNum - singleNum, so in the example the singles take slots 0, 1 and
                // 4.
                for (int i = 0; i < singleNum; i++)
                {
                    // 左侧从最外开始，右侧接在双门之后
                    int slot = i < leftNum ? i : i + doorNum - singleNum;
                    // The first single reuses the template; the others are clones parented here,
                    // which the cleanup loop removes on the next call.
                    DoorProperty door = i == 0 ? singleDoor : Instantiate(singleDoor.gameObject, transform).GetComponent<DoorProperty>();
                    PutDoor(door, doorHeight, x0 + slot * singleWidth);
                }
                // When the double door fills every slot, the single template is hidden.
                if (singleNum == 0)
                {
                    SetDoorActive(singleDoor, false);
                }
                break;
        }

        if (topFill != null)
        {
            // Gap between the door top and the wall top; with no gap the fill is hidden, and its
            // scale never drops below 0.001.
            float h = m_height - topHeight;
            topFill.SetActive(h > 0.001f);
            // The fill's origin is its bottom centre, so it sits on top of the doors, e.g. Height
            // 3 and topHeight 2.2 give a fill 0.8 high.
            topFill.transform.localPosition = new Vector3(0, topHeight, 0);
            topFill.transform.localScale = new Vector3(width, Mathf.Max(h, 0.001f), topFill.transform.localScale.z);
        }
    }

    private void PutDoor(DoorProperty door, float height, float x)
    {
        if (door == null)
        {
            return;
        }
        door.gameObject.SetActive(true);
        Vector3 pos = door.transform.localPosition;
        // Only x changes; the template's y and z are kept.
        door.transform.localPosition = new Vector3(x, pos.y, pos.z);
        door.SetDoor(height);
    }

    private void SetDoorActive(DoorProperty door, bool active)
    {
        if (door != null)
        {
            door.gameObject.SetActive(active);
        }
    }
}
