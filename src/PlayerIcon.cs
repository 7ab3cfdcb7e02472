/*
 * Each frame, while a player is set and the layout object is active, this places and turns this
 * transform as the player's marker on a scaled map of the hall. The player's yaw becomes the
 * marker's Z rotation, offset by the layout's Y rotation read from the CloseRegionManager
 * singleton. The player's position is shifted by the layout's center and offset, then turned by
 * that same rotation. It is divided by the Hall3D bounds to get fractions of the hall, and those
 * are scaled by the layout's Width/Height and localScale. When IsRotateDir is true, the map axes
 * swap and the rotation drops by 90 degrees. SetPlayer must be called before anything is drawn.
 */
using UnityEngine;

public class PlayerIcon : MonoBehaviour
{
    private GameObject playerObj;
    public RectTransform canvsNode;
    public MipHallLayout mipHallLayout;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Until this is called with a non-null object, Update does nothing.
    /// </summary>
    public void SetPlayer(GameObject player)
    {
        playerObj = player;
    }

    // Update is called once per frame
    void Update()
    {
        if (playerObj != null && mipHallLayout != null && mipHallLayout.gameObject.activeSelf)
        {
            // IsRotateDir true selects the swapped-axis placement (sameDir false).
            if (mipHallLayout.IsRotateDir())
            {
                UpdatePlayerIcon(false);
            }
            else
            {
                UpdatePlayerIcon(true);
            }
        }
    }


    private void UpdatePlayerIcon(bool sameDir)
    {
        float playerEulerAngle = playerObj.transform.eulerAngles.y;
        float rotateY = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutRotateY;

        // The quadrant is taken before the 90 degree adjustment below, so it reflects the layout's
        // own rotation.
        int anchorDir = GetAnchorRotateDir(rotateY);

        if (!sameDir)
        {
            rotateY -= 90;
        }

        // Player yaw is negated because a world Y turn maps to a screen Z turn of the opposite
        // sense.
        transform.eulerAngles = new Vector3(0, 0, -playerEulerAngle + rotateY);
        
        Vector3 center3D = FenvoVan.CloseRegionManager.Instance.hallLayout.layoutCenter3D;

        Vector3 posOffset = playerObj.transform.position + center3D - FenvoVan.CloseRegionManager.Instance.hallLayout.layoutOffsetPosition * 0.001f;

        Quaternion rot = Quaternion.Euler(new Vector3(0, FenvoVan.CloseRegionManager.Instance.hallLayout.layoutRotateY, 0));
        // The layout's Y rotation is applied about the world origin after the center and offset
        // shift.
        posOffset = rot * posOffset;

        float percentX = 0;
        float percentY = 0;
        if (anchorDir == 1 || anchorDir == 3)                   //方向是左区域或右区域
        {
            // In the left/right quadrants the vector is negated, and each axis is divided by the
            // other hall dimension (x by size.z, z by size.x), because a quarter-turned layout
            // swaps which hall side lies along each map axis.
            posOffset = -posOffset - center3D;
            percentX = posOffset.x / Hall3D.bounds_3D.size.z;
            percentY = posOffset.z / Hall3D.bounds_3D.size.x;
        }
        else
        {
            posOffset -= center3D;
            percentX = posOffset.x / Hall3D.bounds_3D.size.x;
            percentY = posOffset.z / Hall3D.bounds_3D.size.z;            
        }
        
        Vector3 iconOffset = mipHallLayout.transform.position - canvsNode.position;
        Vector3 hallScale = mipHallLayout.transform.localScale;

        // The base point is the screen center shifted by how far the layout sits from canvsNode.
        Vector2 pos = new Vector2(Screen.width * 0.5f + iconOffset .x, Screen.height * 0.5f + iconOffset.y);
        float iconOffsetX = mipHallLayout.Width * hallScale.x * percentX;
        float iconOffsetY = mipHallLayout.Height * hallScale.y * percentY;

        if (sameDir)
        {
            pos.x += iconOffsetX;
            pos.y += iconOffsetY;
        }
        else
        {
            // Quarter turn of the offset, (x, y) to (y, -x), matching the 90 degrees subtracted
            // from the rotation.
            pos.x += iconOffsetY;
            pos.y -= iconOffsetX;
        }

        transform.position = pos;

        // Dividing by lossyScale cancels the parents' scale so the icon keeps a unit world scale.
        // For example, local 1 under a parent scaled by 2 becomes 0.5, and it stays 0.5 on later
        // frames once lossyScale is 1.
        transform.localScale = new Vector3(transform.localScale.x / transform.lossyScale.x
                , transform.localScale.y / transform.lossyScale.y, 1);
}


    private int GetAnchorRotateDir(float rotateYAngle)
    {
        int anchorDir = 0;      //anchor的相对方向

        // Only one wrap is applied, so 400 becomes 40, but values beyond -360..720 stay out of
        // range.
        rotateYAngle = rotateYAngle < 0 ? rotateYAngle + 360 : rotateYAngle > 360 ? rotateYAngle - 360 : rotateYAngle;

        // Quadrants are centered on 0/90/180/270. For example, 45 gives 0, 90 gives 1, 135 gives
        // 2, and 315 gives 0.
        if (rotateYAngle <= 45 || rotateYAngle >= 315)
        {
            anchorDir = 0;
        }
        else if (rotateYAngle < 135)
        {
            anchorDir = 1;
        }
        else if (rotateYAngle < 225)
        {
            anchorDir = 2;
        }
        else if (rotateYAngle < 315)
        {
            anchorDir = 3;
        }

        return anchorDir;
    }


    /// <summary>
    /// Placement without layout rotation or center offset: the raw world x/z is divided by the hall
    /// size.
    /// </summary>
    private void NormalDir()
    {
        float playerEulerAngle = playerObj.transform.eulerAngles.y;
        transform.eulerAngles = new Vector3(0, 0, -playerEulerAngle );

        float percentX = playerObj.transform.position.x / Hall3D.bounds_3D.size.x;
        float percentY = playerObj.transform.position.z / Hall3D.bounds_3D.size.z;

        Vector3 iconOffset = mipHallLayout.transform.position - canvsNode.position;
        Vector3 hallScale = mipHallLayout.transform.localScale;
        Vector3 pos = new Vector3(mipHallLayout.Width * hallScale.x * percentX + Screen.width * 0.5f + iconOffset.x,
         mipHallLayout.Height * hallScale.y * percentY + Screen.height * 0.5f + iconOffset.y);
        transform.position = pos;

        transform.localScale = new Vector3(transform.localScale.x / transform.lossyScale.x
                , transform.localScale.y / transform.lossyScale.y, 1);

    }

    private void DifferenceDir()
    {
        float playerEulerAngle = playerObj.transform.eulerAngles.y;
        // Same as NormalDir, but turned a further 90 degrees with the map axes swapped as in the
        // non-sameDir branch above.
        transform.eulerAngles = new Vector3(0, 0, - 90 - playerEulerAngle);

        float percentX = playerObj.transform.position.x / Hall3D.bounds_3D.size.x;
        float percentY = playerObj.transform.position.z / Hall3D.bounds_3D.size.z;

        Vector3 iconOffset = mipHallLayout.transform.position - canvsNode.position;
        Vector3 hallScale = mipHallLayout.transform.localScale;
        Vector3 pos = new Vector3( mipHallLayout.Height * hallScale.y * percentY + Screen.width * 0.5f + iconOffset.x,
          -mipHallLayout.Width * hallScale.x * percentX + Screen.height * 0.5f + iconOffset.y);
        transform.position = pos;

        transform.localScale = new Vector3(transform.localScale.x / transform.lossyScale.x
                , transform.localScale.y / transform.lossyScale.y, 1);
    }
}
