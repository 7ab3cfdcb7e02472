/*
 * Plain data record for one hall element: its object, measured size, local position, area and
 * animation type, and any child objects collected for it. hallAni starts as None.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AnimatSpace
{
    public class HallAniThing
    {
        public HallAreaType areaType;//所属区域类型
        public HallAniType hallAni; //动画类型
        public float width;
        public float height;
        public int colNum; //列数
        public Vector3 pos;
        public GameObject baseObj; //本身
        public GameObject relatObj; //动画元素
        public List<GameObject> objlist = new List<GameObject>(); //用于包含的元素
        public HallAniThing() { hallAni = HallAniType.None; }
    }
}
