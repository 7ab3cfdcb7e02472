/*
 * Fits a door model to a requested height and sets each leaf open or closed. SetDoor scales Y by
 * doorHeight / modelHeight and makes X negative when mirrored. It then turns each leaf by +90, -90
 * or 0 degrees about Y.
 */
using UnityEngine;

/// <summary>
/// 门模板：门扇(openDoorObj / openDoorObj_1)按开门方式旋转，isMirror 时左右镜像
/// </summary>
public class DoorProperty : MonoBehaviour
{
    public enum OpenDoorType
    {
        Close,
        Door_Plus90,
        Door_Minus90
    }

    public OpenDoorType openDoorType = OpenDoorType.Close;
    public OpenDoorType openDoorType_1 = OpenDoorType.Close;
    public GameObject openDoorObj;   //门扇
    public GameObject openDoorObj_1; //第二扇(双门)
    public bool isMirror = false;
    public float modelHeight = 2.2f; //模型门高

    /// <summary>
    /// 按门高缩放，并摆放门扇
    /// </summary>
    public void SetDoor(float doorHeight)
    {
        Vector3 scale = transform.localScale;
        float x = Mathf.Abs(scale.x);
        // Taking Abs first means repeated calls do not flip the mirror back. Example: a 2.2 model
        // and a 3.3 door give a Y scale of 1.5. A modelHeight of 0 keeps the current Y scale.
        transform.localScale = new Vector3(isMirror ? -x : x, modelHeight > 0 ? doorHeight / modelHeight : scale.y, scale.z);
        SetLeaf(openDoorObj, openDoorType);
        SetLeaf(openDoorObj_1, openDoorType_1);
    }

    private void SetLeaf(GameObject leaf, OpenDoorType type)
    {
        if (leaf == null)
        {
            return;
        }
        float angle = type == OpenDoorType.Door_Plus90 ? 90 : (type == OpenDoorType.Door_Minus90 ? -90 : 0);
        leaf.transform.localRotation = Quaternion.Euler(0, angle, 0);
    }
}
