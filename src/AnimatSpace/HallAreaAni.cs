using System.Collections.Generic;
using UnityEngine;

namespace AnimatSpace
{
    //加载区域动画模板
    public class HallAreaAni
    {
        //大厅区域类型对应方案Design区域对象
        private Dictionary<HallAreaType, List<HallAniThing>> halldivGroups = new Dictionary<HallAreaType, List<HallAniThing>>();

        //大厅区域类型对应动画区域对象
        private Dictionary<HallAreaType, List<HallAniThing>> aniThingGroups = new Dictionary<HallAreaType, List<HallAniThing>>();

        private FenvoVan.CRRegion m_cRRegion;

        public HallAreaAni()
        {
            
        }

        public FenvoVan.CRRegion cRRegion
        {
            get { return m_cRRegion; }
            set { m_cRRegion = value; }
        }

        //清空数据
        public void Clear()
        {
            // Drops only the records; the generated boxes stay in the scene.
            halldivGroups.Clear();
            aniThingGroups.Clear();
        }

        //获取列表信息
        public List<HallAniThing> GetHallTemplateList(HallAreaType type, bool isAniThing = true)
        {
            // A stored list is returned by reference, so a caller that changes it changes this
            // instance. A missing type yields a fresh empty list that is not stored.
            if (isAniThing)
            {
                if (aniThingGroups.ContainsKey(type))
                {
                    return aniThingGroups[type];
                }
                return new List<HallAniThing>();
            }
            if (halldivGroups.ContainsKey(type))
            {
                return halldivGroups[type];
            }
            return new List<HallAniThing>();
        }

        //复制另一动画区域对象的数据
        public void CopyListData(HallAreaAni hallArea)
        {
            if (hallArea != null)
            {
                // Only these seven area types are merged.
                CopyData(hallArea, HallAreaType.WallPillar);
                CopyData(hallArea, HallAreaType.Pillar);
                CopyData(hallArea, HallAreaType.Wall);
                CopyData(hallArea, HallAreaType.WallFill);
                CopyData(hallArea, HallAreaType.Door);
                CopyData(hallArea, HallAreaType.Floor);
                CopyData(hallArea, HallAreaType.SkyBoard);
            }
        }

        private void CopyData(HallAreaAni hallArea, HallAreaType typ)
        {
            // Reading from hallArea never adds keys there, because a missing type comes back as an
            // unstored empty list.
            var temptList = hallArea.GetHallTemplateList(typ);
            var temptdivList = hallArea.GetHallTemplateList(typ, false);
            if (halldivGroups.ContainsKey(typ))
            {
                // Appends to an existing list, so copying the same source twice duplicates its
                // records. The HallAniThing objects are shared between instances, not cloned.
                halldivGroups[typ].AddRange(temptdivList);
            }
            else
            {
                // Stores a copy of the source's list, so later adds on either side stay separate.
                halldivGroups.Add(typ, new List<HallAniThing>(temptdivList));
            }
            if (aniThingGroups.ContainsKey(typ))
            {
                aniThingGroups[typ].AddRange(temptList);
            }
            else
            {
                aniThingGroups.Add(typ, new List<HallAniThing>(temptList));
            }
        }

        //隐藏所有动作物体
        public void HideAllThing()
        {
            foreach (var key in aniThingGroups.Keys)
            {
                for (var i = 0; i < aniThingGroups[key].Count; i++)
                {
                    aniThingGroups[key][i].baseObj.SetActive(false);
                }
            }
            foreach (var key in halldivGroups.Keys)
            {
                for (var i = 0; i < halldivGroups[key].Count; i++)
                {
                    halldivGroups[key][i].baseObj.SetActive(false);
                }
            }
        }

        //筛选元素
        public void AddHallTempList(HallAreaType type, Transform parent, GameObject obj, float length = 0, float width = 0, int colNum = 0)
        {
            if (obj == null)
            {
                return;
            }
            // Keys are created before the component checks, so a type whose object lacks the
            // expected component still ends up with empty lists.
            if (!halldivGroups.ContainsKey(type))
            {
                halldivGroups.Add(type, new List<HallAniThing>());
            }
            if (!aniThingGroups.ContainsKey(type))
            {
                aniThingGroups.Add(type, new List<HallAniThing>());
            }
            switch (type)
            {
                case HallAreaType.Wall://墙
                    // A wall without a LayoutDecProperty is not recorded.
                    var itemPro = obj.GetComponent<LayoutDecProperty>();
                    if (itemPro)
                    {
                        HallAniThing thingTempt = new HallAniThing();
                        var localScale = itemPro.transform.localScale;
                        // A scale.x within 0.01 of 1 means the wall is not stretched, so its width
                        // comes from the component; otherwise the scale itself is the width. For
                        // example, scale.x 1.005 uses Width, and scale.x 3 gives width 3. The same
                        // flag centres the box on x.
                        var isUnitScale = Mathf.Abs(localScale.x - 1) < 0.01f;
                        thingTempt.width = isUnitScale ? itemPro.Width : localScale.x;
                        thingTempt.height = itemPro.Height;
                        thingTempt.pos = itemPro.transform.localPosition;
                        thingTempt.baseObj = obj;
                        thingTempt.areaType = type;
                        halldivGroups[type].Add(thingTempt);

                        HallAniThing thAniItem = new HallAniThing();
                        var itemAni = CreatAniThing("Wall", isUnitScale);
                        // The parent is set before local scale, rotation and position are written,
                        // so the box copies the design object's local values relative to parent.
                        // The box's own z scale is kept, so the wall box stays 0.2 deep.
                        itemAni.transform.SetParent(parent);
                        itemAni.gameObject.SetActive(false);
                        thAniItem.width = thingTempt.width;
                        thAniItem.height = thingTempt.height;
                        itemAni.transform.localScale = new Vector3(thAniItem.width, thAniItem.height, itemAni.transform.localScale.z);
                        itemAni.transform.localRotation = itemPro.transform.localRotation;
                        itemAni.transform.localPosition = thingTempt.pos;
                        thAniItem.pos = itemAni.transform.localPosition;
                        thAniItem.baseObj = itemAni;
                        thAniItem.hallAni = HallAniType.Scale_DU;
                        aniThingGroups[type].Add(thAniItem);

                        thingTempt.relatObj = itemAni;
                    }
                    break;
                case HallAreaType.WallPillar://墙柱
                case HallAreaType.Pillar://柱
                    itemPro = obj.GetComponent<LayoutDecProperty>();
                    if (itemPro)
                    {
                        HallAniThing thingTempt = new HallAniThing();
                        // Pillars take their width straight from scale.x, with no unit-scale
                        // check.
                        thingTempt.width = itemPro.transform.localScale.x;
                        thingTempt.height = itemPro.Height;
                        thingTempt.pos = itemPro.transform.localPosition;
                        thingTempt.baseObj = obj;
                        thingTempt.areaType = type;
                        halldivGroups[type].Add(thingTempt);

                        HallAniThing thAniItem = new HallAniThing();
                        if (type == HallAreaType.WallPillar)
                        {
                            var itemAni = CreatAniThing("WallPillar", true);
                            itemAni.transform.SetParent(parent);
                            itemAni.gameObject.SetActive(false);
                            thAniItem.width = thingTempt.width;
                            thAniItem.height = thingTempt.height;
                            itemAni.transform.localScale = new Vector3(thAniItem.width, thAniItem.height, itemAni.transform.localScale.z);
                            itemAni.transform.localRotation = itemPro.transform.localRotation;
                            itemAni.transform.localPosition = thingTempt.pos;
                            thAniItem.pos = itemAni.transform.localPosition;
                            thAniItem.baseObj = itemAni;
                            thAniItem.hallAni = HallAniType.Scale_DU;
                            thingTempt.relatObj = itemAni;
                        }
                        else
                        {
                            // The pillar box is a full unit cube centred on x and z. Scaling its z
                            // by width gives a square footprint: width 0.6 and height 3 yield a
                            // 0.6 by 3 by 0.6 box standing on the copied position.
                            var itemAni = CreatAniThing("Pillar", true, true, true);
                            itemAni.transform.SetParent(parent);
                            itemAni.gameObject.SetActive(false);
                            thAniItem.width = thingTempt.width;
                            thAniItem.height = thingTempt.height;
                            itemAni.transform.localScale = new Vector3(thAniItem.width, thAniItem.height, thingTempt.width);
                            itemAni.transform.localRotation = itemPro.transform.localRotation;
                            itemAni.transform.localPosition = thingTempt.pos;
                            thAniItem.pos = itemAni.transform.localPosition;
                            thAniItem.baseObj = itemAni;
                            thAniItem.hallAni = HallAniType.Scale_DU;
                            thingTempt.relatObj = itemAni;
                        }
                        aniThingGroups[type].Add(thAniItem);
                    }
                    break;
                case HallAreaType.WallFill://墙填充
                    itemPro = obj.GetComponent<LayoutDecProperty>();
                    if (itemPro)
                    {
                        HallAniThing thingTempt = new HallAniThing();
                        thingTempt.width = itemPro.transform.localScale.x;
                        thingTempt.height = itemPro.Height;
                        thingTempt.pos = itemPro.transform.localPosition;
                        thingTempt.baseObj = obj;
                        thingTempt.areaType = type;
                        halldivGroups[type].Add(thingTempt);

                        HallAniThing thAniItem = new HallAniThing();
                        // The wall fill box starts at its pivot and extends along +x, and its
                        // record is tagged Fade instead of Scale_DU.
                        var itemAni = CreatAniThing("WallFill", false);
                        itemAni.transform.SetParent(parent);
                        itemAni.gameObject.SetActive(false);
                        thAniItem.width = thingTempt.width;
                        thAniItem.height = thingTempt.height;
                        itemAni.transform.localScale = new Vector3(thAniItem.width, thAniItem.height, itemAni.transform.localScale.z);
                        itemAni.transform.localRotation = itemPro.transform.localRotation;
                        itemAni.transform.localPosition = thingTempt.pos;
                        thAniItem.pos = itemAni.transform.localPosition;
                        thAniItem.baseObj = itemAni;
                        thAniItem.hallAni = HallAniType.Fade;
                        aniThingGroups[type].Add(thAniItem);

                        thingTempt.relatObj = itemAni;
                    }
                    break;
                case HallAreaType.Door://门
                    var itemDoorPro = obj.GetComponent<MultiDoorProperty>();
                    if (itemDoorPro)
                    {
                        HallAniThing thingTempt = new HallAniThing();
                        thingTempt.baseObj = obj;
                        thingTempt.height = itemDoorPro.Height;
                        thingTempt.pos = itemDoorPro.transform.localPosition;
                        thingTempt.areaType = type;
                        // Door width depends on the door kind: MultiDoor with singleWidth 1.2 and
                        // doorNum 3 gives 3.6. Any other doorType leaves width at 0.
                        switch (itemDoorPro.doorType)
                        {
                            case MultiDoorProperty.DoorType.SingleDoor:
                                thingTempt.width = itemDoorPro.singleWidth;
                                break;
                            case MultiDoorProperty.DoorType.DualDoor:
                                thingTempt.width = itemDoorPro.twoDoorWidth;
                                break;
                            case MultiDoorProperty.DoorType.MultiDoor:
                                thingTempt.width = itemDoorPro.singleWidth * itemDoorPro.doorNum;
                                break;
                        }
                        halldivGroups[type].Add(thingTempt);
                    }
                    break;
                case HallAreaType.SkyBoard://天花板
                    var itemSPro = obj.GetComponent<MultiSkyProperty>();
                    if (itemSPro)
                    {
                        HallAniThing thingTempt = new HallAniThing();
                        thingTempt.baseObj = obj;
                        // Sky board size is padded by 0.3 on each axis: Length 6 and Width 4 give
                        // 6.3 by 4.3.
                        thingTempt.width = itemSPro.Length + 0.3f;
                        thingTempt.height = itemSPro.Width + 0.3f;
                        thingTempt.pos = itemSPro.transform.localPosition;
                        thingTempt.areaType = type;
                        for (int i = 0; i < obj.transform.childCount; i++)
                        {
                            var tem = obj.transform.GetChild(i);
                            // Collects only children whose names end with the (Clone) suffix Unity
                            // gives to instantiated copies.
                            if (tem.name.EndsWith("(Clone)"))
                            {
                                thingTempt.objlist.Add(tem.gameObject);
                            }
                        }
                        halldivGroups[type].Add(thingTempt);
                    }
                    break;
                case HallAreaType.Floor://地板
                    // Floors need no component. Size and column count come from the arguments,
                    // with length stored as width and width stored as height, and every child is
                    // collected.
                    HallAniThing thingTemp = new HallAniThing();
                    thingTemp.baseObj = obj;
                    thingTemp.width = length;
                    thingTemp.height = width;
                    thingTemp.pos = obj.transform.localPosition;
                    thingTemp.colNum = colNum;
                    thingTemp.areaType = HallAreaType.Floor;
                    for (int i = 0; i < obj.transform.childCount; i++)
                    {
                        thingTemp.objlist.Add(obj.transform.GetChild(i).gameObject);
                    }
                    halldivGroups[type].Add(thingTemp);
                    break;
                default:
                    // Even for an unknown type, the empty lists created above remain.
                    Debug.LogError("HallElementType is not exist");
                    break;
            }
        }

        /// <summary>
        /// Builds a thin textured slab of width tempItem.width + 0.3, split into strips 2 units
        /// deep laid along -z, plus one final strip for the remainder. For example, height 4.7 pads
        /// to 5.0, giving 2-deep strips at z 0 and -2, then a 1-deep strip at -4. A padded depth
        /// that is an exact multiple of 2 gives the last strip zero depth.
        /// </summary>
        private List<GameObject> AreaDiveAniList(HallAniThing tempItem, Transform parent, bool isLeft, bool isSky = true)
        {
            var temptObjList = new List<GameObject>();
            // Slab thickness is +0.1 for sky, so the tile sits above each strip's origin, and -0.1
            // otherwise, so it sits below.
            var height = -0.1f;
            var pos = new Vector3(0, 0, 0);
            var width = tempItem.width + 0.3f;
            var tempV3 = tempItem.height + 0.3f;
            var x = width;
            var z = 2f;//每段元素的深度
            if (isSky)
            {
                height = 0.1f;
            }
            // On the right side each strip starts at x = width and is scaled by -width. This
            // mirrors it back to 0, covering the same span as the left side.
            if (!isLeft)
            {
                pos = new Vector3(x, 0, 0);
                x = -width;
            }
            // Counts the whole 2-unit strips, truncated; residCol is what is left, from 0 up to
            // just under 2.
            float doubleCol = (int)(tempV3 / z);
            var residCol = tempV3 - z * doubleCol;
            for (int i = 0; i < doubleCol; i++)
            {
                var skyObj = new GameObject("skyItem");
                skyObj.transform.SetParent(parent);
                var tile001Obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
                tile001Obj.GetComponent<BoxCollider>().enabled = false;
                // Each strip gets its own Standard material, whose texture repeats width times
                // across x.
                var mater = new Material(Shader.Find("Standard"));
                mater.SetTextureScale("_MainTex", new Vector2(width, 1));
                var texture2D = Resources.Load<Texture2D>("Textures/tex001_d");
                mater.mainTexture = texture2D;
                tile001Obj.GetComponent<MeshRenderer>().material = mater;
                tile001Obj.transform.SetParent(skyObj.transform);
                tile001Obj.transform.localScale = new Vector3(1, height, 1);
                // The unit cube is offset to cover 0..1 on x and -1..0 on z. The strip's scale
                // then stretches it to the strip width and depth, running backward from pos.
                tile001Obj.transform.localPosition = new Vector3(0.5f, height * 0.5f, -0.5f);
                skyObj.transform.localPosition = pos;
                skyObj.transform.localScale = new Vector3(x, 1, z);
                temptObjList.Add(skyObj);
                // The next strip starts where this one ends.
                pos += new Vector3(0, 0, -z);
            }
            var skyObj1 = new GameObject("skyItem_1");
            skyObj1.transform.SetParent(parent);
            var tile001Obj1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
            tile001Obj1.GetComponent<BoxCollider>().enabled = false;
            var mater1 = new Material(Shader.Find("Standard"));
            var texture2D1 = Resources.Load<Texture2D>("Textures/tex001_d");
            mater1.mainTexture = texture2D1;
            mater1.SetTextureScale("_MainTex", new Vector2(width, 1));
            tile001Obj1.GetComponent<MeshRenderer>().material = mater1;
            tile001Obj1.transform.SetParent(skyObj1.transform);
            tile001Obj1.transform.localScale = new Vector3(1, height, 1);
            tile001Obj1.transform.localPosition = new Vector3(0.5f, height * 0.5f, -0.5f);
            skyObj1.transform.localPosition = pos;
            skyObj1.transform.localScale = new Vector3(x, 1, residCol);
            temptObjList.Add(skyObj1);
            return temptObjList;
        }
        /// <summary>
        /// Returns an empty root holding a textured cube whose base sits on the root's origin, so
        /// scaling the root's y grows the box upward. The cube is 0.2 deep, or a unit cube for
        /// pillars. With xCenter false it spans 0..1 on x; with zCenter false it is shifted to z
        /// 0.1, which with the 0.2 depth spans 0..0.2.
        /// </summary>
        private GameObject CreatAniThing(string name, bool xCenter, bool zCenter = false, bool isPillar = false)
        {
            var rootObj = new GameObject(name);
            var item = GameObject.CreatePrimitive(PrimitiveType.Cube);
            item.transform.SetParent(rootObj.transform);
            item.transform.localPosition = new Vector3(0, 0.5f, 0);
            var mater = new Material(Shader.Find("Standard"));
            var texture2D = Resources.Load<Texture2D>("Textures/tex001_d");
            mater.mainTexture = texture2D;
            item.GetComponent<MeshRenderer>().material = mater;
            if (!isPillar)
            {
                item.transform.localScale = new Vector3(1, 1, 0.2f);
            }
            else
            {
                item.transform.localScale = Vector3.one;
            }
            if (!xCenter)
            {
                item.transform.localPosition = new Vector3(0.5f, 0.5f, 0);
            }
            if (!zCenter)
            {
                // Rereads x so the shift from the xCenter step is kept.
                item.transform.localPosition = new Vector3(item.transform.localPosition.x, 0.5f, 0.1f);
            }
            return rootObj;
        }
    }
}
