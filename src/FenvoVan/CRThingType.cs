/*
 * Defines the layout-mode and thing-type enums and CRThing, the floor record of one placed item:
 * its 2D position, Y rotation, size and scale, a linked 3D ThingObject and a decorate made on
 * demand. Most derived dimensions come from a per-type rule size read from CRThingRule in the
 * constructor and a zoom factor, the ratio of the current length to the rule length, so changing
 * sizeX rescales width, height and T-stage height together. Stages keep their own width and a
 * separate T-stage footprint, which the two Set methods rescale in proportion to a new length.
 * GetTypeWithName turns a type name into a CRThingType.
 */
using UnityEngine;

namespace FenvoVan
{
    /// <summary>
    /// Numbered 0 to 5 in the listed order.
    /// </summary>
    public enum CRLayoutMode
    {
        free = 0,
        buttonUI,
        whole,
        countUI,
        deep,
        three,
    }

    /**
     * @brief The enum of all optional thing type.
     */
    public enum CRThingType
    {
        /// <summary>
        /// Later members count up from 0, so Stage is 1 and FloorDecoCarpet 15; inserting a member
        /// shifts every later value.
        /// </summary>
        MainDeco    = 0,

        Stage,
        Welcome,
        Sign,
        Food,

        MainTable,
        GuestTable,

        DoorOpening,
        SingleDoor,
        DoubleDoor,
        MultipDoor,

        TrussLight,
        Pillar,
        SkyElement,

        // Deco range tested when saving a style; no code creates these yet.
        WallDecoFrame,
        FloorDecoCarpet,

        /// <summary>
        /// Fixed at 20, outside the 1 to 15 range the listed types take, so it never collides with
        /// one of them.
        /// </summary>
        Invalid = 20,
    }

    /**
     * @class CRThing
     * @brief the class describe one unmutable thing on floor.
     */
    public class CRThing
    {
        // basic
        private CRThingType m_Type;
        private Vector2 m_Position;     // (x,y) means the left-bottom coordinate.
        private float m_RotateY;        // the angle of y axis which thing rotated.
        private Vector2 m_Size;         // size.x = length, for thructure size.y = width for stage.
        private float m_SizeHeight;     // height of wall
        private float m_OffsetHeight;   // for the thing which height is resizable, such as wall or pillar.
        private Vector2 m_Scale;
        private Vector3 m_RuleSize;     // the original size of 3d object
        // for rbc
        private int m_Number;
        private string m_DecoStyle;
        private Vector2 m_TStageSize;

        // 3d thing
        private string m_ThingId;
        private ThingObject m_Thing3d;

        /// <summary>
        /// Created on first GetDecorate and not copied by Clone.
        /// </summary>
        private CRDecorate m_decorate;
        // temp
        public int tempNum;
        public int drawNum;

        /// <summary>
        /// The rule size is looked up per type, and every zoom-based dimension of this thing
        /// depends on it.
        /// </summary>
        public CRThing(CRThingType type, float x, float y, float angle, Vector2 scale, float size = 0.0f)
        {
            m_Type = type;
            m_Position.x = x;
            m_Position.y = y;
            m_RotateY = angle;
            m_Scale = scale;
            m_RuleSize = CRThingRule.GetThingRuleSize(type);
            // m_Size.x is set before the stage width because zoomValue divides it by the rule
            // length. Example: rule size (4, 3, 2) and size 8 give zoom 2, so a stage gets width 2
            // × 2 = 4. With size at most 0.1, m_Size.x stays 0 and zoomValue is 0 whenever the
            // rule length exceeds 0.1, so a stage's T-stage size starts at zero.
            if (size > 0.1f)
            {
                m_Size.x = size;
                if (type == CRThingType.Stage)
                {
                    m_Size.y = m_RuleSize.z * zoomValue;
                }
            }
            if (type == CRThingType.Stage)
            {
                // The T-stage footprint takes x and z of the rule T-stage size, so its y holds the
                // rule depth.
                m_TStageSize.x = CRThingRule.TStageSize.x * zoomValue;
                m_TStageSize.y = CRThingRule.TStageSize.z * zoomValue;
            }
        }

        /////////////////////////////////////////////////////////////
        /// Get function
        /////////////////////////////////////////////////////////////
        public CRThingType type { get { return m_Type; } set { m_Type = value; } }
        /// <summary>
        /// Setting a stage's position or size through these setters also writes a debug log line;
        /// x, y and the other setters do not.
        /// </summary>
        public Vector2 position 
        { 
            get { return m_Position; } 
            set { 
                m_Position = value;
                if (type == CRThingType.Stage)
                {
                    Debug.Log("----- stage pos: " + value);
                }
            }
        }
        public float x { get { return m_Position.x; } set { m_Position.x = value; } }
        public float y { get { return m_Position.y; } set { m_Position.y = value; } }
        public float rotateAngle { get { return m_RotateY; } set { m_RotateY = value; } }
        public Vector2 size 
        { 
            get { return m_Size; } 
            set { 
                m_Size = value;
                if (type == CRThingType.Stage)
                {
                    Debug.Log("----- stage size: " + value);
                }
            } 
        }
        public float sizeX 
        { 
            get { return m_Size.x; } 
            set
            {
                m_Size.x = value;
                if (type == CRThingType.Stage)
                {
                    Debug.Log("----- stage sizeX: " + value);
                }
            }
        }
        public float sizeY 
        { 
            get { return m_Size.y; } 
            set
            {
                m_Size.y = value;
                if (type == CRThingType.Stage)
                {
                    Debug.Log("----- stage sizeY: " + value);
                }
            }
        }
        public float sizeHeight { get { return m_SizeHeight; } set { m_SizeHeight = value; } }
        public float offsetHeight { get { return m_OffsetHeight; } set { m_OffsetHeight = value; } }
        /// <summary>
        /// A rule length of 0.1 or less gives a fixed 1 instead of dividing by zero or a near-zero
        /// value. Example: length 6 against rule length 3 gives 2.
        /// </summary>
        public float zoomValue          // to indicate the length increase ratio.
        {
            get { return m_RuleSize.x > 0.1 ? m_Size.x / m_RuleSize.x : 1.0f; }
        }
        public float length { get { return m_Size.x; } }
        /// <summary>
        /// Only a stage stores its width; other types derive it from the rule depth, so their width
        /// follows length changes.
        /// </summary>
        public float width 
        { 
            get { 
                return type == CRThingType.Stage ? m_Size.y : m_RuleSize.z * zoomValue; 
            } 
        }
        /// <summary>
        /// Example: rule height 3 at zoom 2 gives 6.
        /// </summary>
        public float height             // In order to draw deco on stage correctly, so return original height.
        {
            get { return m_RuleSize.y * zoomValue / 1.0f; }
        }
        public Vector2 scale { get { return m_Scale; } set { m_Scale = value; } }
        public int number { get { return m_Number; } set { m_Number = value; } }
        public string decoStyle { get { return m_DecoStyle; } set { m_DecoStyle = value; } }
        public Vector2 tStageSize { get { return m_TStageSize; } set { m_TStageSize = value; } }
        public float tStageSizeX { get { return m_TStageSize.x; } set { m_TStageSize.x = value; } }
        public float tStageSizeY { get { return m_TStageSize.y; } set { m_TStageSize.y = value; } }
        public float tStageHeight
        {
            get { return CRThingRule.TStageSize.y * zoomValue; }
        }
        /// <summary>
        /// True for the four door types DoorOpening, SingleDoor, DoubleDoor and MultipDoor.
        /// </summary>
        public bool isDoor()
        {
            return m_Type == CRThingType.DoorOpening || m_Type == CRThingType.DoubleDoor ||
                   m_Type == CRThingType.SingleDoor || m_Type == CRThingType.MultipDoor;
        }
        /////////////////////////////////////////////////////////////
        /// ThingId Function
        /////////////////////////////////////////////////////////////
        public string thingId { get { return m_ThingId; } set { m_ThingId = value; } }

        /// <summary>
        /// 游戏物体
        /// </summary>
        public ThingObject thing3d
        {
            get { return m_Thing3d; }
            // Setting the 3D object also overwrites thingId with its ThingId, or an empty string
            // for null; setting thingId alone leaves the object as it is.
            set { m_Thing3d = value; m_ThingId = m_Thing3d != null ? m_Thing3d.ThingId : string.Empty; }
        }
        /// <summary>
        /// Height goes in the middle of the result, so the stored 2D y of the T-stage becomes the z
        /// value. Other types get CRThingRule.DefaultSize.
        /// </summary>
        public Vector3 GetTStageSize()
        {
            if (type == CRThingType.Stage)
            {
                return new Vector3(m_TStageSize.x, CRThingRule.TStageSize.y * zoomValue, m_TStageSize.y);
            }
            return CRThingRule.DefaultSize;
        }

        /////////////////////////////////////////////////////////////
        /// Set function
        /////////////////////////////////////////////////////////////
        public void SetStageSizeXForWhole(float length, bool bForTStage = true)
        {
            // Scales the stored width, and with bForTStage both T-stage sides, by new length over
            // old so proportions hold. Example: length 10 to 15 with width 6 gives width 9, and
            // T-stage (4, 2) becomes (6, 3). An old length of 0 makes the float division give
            // infinity or NaN rather than throw.
            float origLength = m_Size.x;
            m_Size.x = length;
            m_Size.y = (length * m_Size.y) / origLength;
            if (bForTStage)
            {
                m_TStageSize.x = (length * m_TStageSize.x) / origLength;
                m_TStageSize.y = (length * m_TStageSize.y) / origLength;
            }
        }

        /// <summary>
        /// Same proportional rule for the T-stage alone: its y is scaled by new x over old x.
        /// </summary>
        public void SetTStageSizeXForWhile(float length)
        {
            float origLength = m_TStageSize.x;
            m_TStageSize.x = length;
            m_TStageSize.y = (length * m_TStageSize.y) / origLength;
        }
        /////////////////////////////////////////////////////////////
        /// function with decorate
        /////////////////////////////////////////////////////////////
        public CRDecorate GetDecorate()
        {
            // Made on first call and then returned as the same object.
            if (m_decorate == null) m_decorate = new CRDecorate();
            return m_decorate;
        }

        /////////////////////////////////////////////////////////////
        /// public function
        /////////////////////////////////////////////////////////////
        public CRThing Clone()
        {
            // Built through the constructor without a size, which can leave the derived stage
            // sizes at zero, so size and T-stage size are overwritten from this object afterwards.
            // When thing3d is set, its setter replaces the thingId copied just above with the
            // cloned object's ThingId, and the clone keeps the original's ParentThing. m_decorate,
            // tempNum and drawNum are not copied.
            CRThing thing = new CRThing(m_Type, position.x, position.y, rotateAngle, scale);
            thing.size = size;
            thing.sizeHeight = sizeHeight;
            thing.offsetHeight = offsetHeight;
            thing.tStageSize = tStageSize;
            thing.number = number;
            thing.decoStyle = decoStyle;
            thing.thingId = thingId;
            if (thing3d != null)
            {
                thing.thing3d = thing3d.Clone();
                thing.thing3d.ParentThing = thing3d.ParentThing;
            }
            return thing;
        }

        public override string ToString()
        {
            // Example: a Stage at (2.5, 3) gives Stage(2.5,3).
            return m_Type.ToString() + "(" + x + "," + y + ")";
        }

        /// <summary>
        /// Exact, case-sensitive matches only. "MultiDoor" maps to MultipDoor; MainDeco,
        /// WallDecoFrame, FloorDecoCarpet and any other or null name give Invalid.
        /// </summary>
        public static CRThingType GetTypeWithName(string name)
        {
            if (name == "Stage")
                return CRThingType.Stage;
            if (name == "Welcome")
                return CRThingType.Welcome;
            if (name == "Sign")
                return CRThingType.Sign;
            if (name == "Food")
                return CRThingType.Food;

            if (name == "MainTable")
                return CRThingType.MainTable;
            if (name == "GuestTable")
                return CRThingType.GuestTable;

            if (name == "DoorOpening")
                return CRThingType.DoorOpening;
            if (name == "SingleDoor")
                return CRThingType.SingleDoor;
            if (name == "DoubleDoor")
                return CRThingType.DoubleDoor;
            if (name == "MultiDoor")
                return CRThingType.MultipDoor;

            if (name == "TrussLight")
                return CRThingType.TrussLight;

            if (name == "Pillar")
                return CRThingType.Pillar;

            if (name == "SkyElement")
                return CRThingType.SkyElement;

            return CRThingType.Invalid;
        }
    }
}
