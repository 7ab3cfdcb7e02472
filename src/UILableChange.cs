/*
 * Cancels out parent scaling so the object keeps a world scale of 1. It recalculates on start, on
 * enable and, while the shared static flag is set, every frame.
 */
using UnityEngine;

// 在保持ui大小不变情况下改变缩放大小
public class UILableChange : MonoBehaviour {  
    public static bool IsChange
    {
        get { return m_isChange; }
        set { m_isChange = value; }
    }  
    private static bool m_isChange = false;
    void Start()
    {
        SetScaleRate();
    }

    void OnEnable()
    {
        SetScaleRate();
    }

    void Update()
    {
        if (m_isChange)
        {
            SetScaleRate();
        }
    }

    //设置缩放系数
    public void SetScaleRate()
    {
        // local/lossy equals 1/parent scale. A parent scale of 4 gives 0.25, which is clamped to
        // 0.5, leaving a world scale of 2.
        float scaleRateX = transform.localScale.x / transform.lossyScale.x;
        float scaleRateY = transform.localScale.y / transform.lossyScale.y;
        if (scaleRateX < 0.5f || scaleRateY < 0.5f)
        {
            scaleRateX = 0.5f;
            scaleRateY = 0.5f;
        }

        transform.localScale = new Vector3(scaleRateX, scaleRateY, 1);
    }
}
