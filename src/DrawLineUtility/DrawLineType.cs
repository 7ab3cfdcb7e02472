namespace DrawLineUtility
{
    public enum DrawLineType
    {
        // Only HouseType and AreaDivide are ever assigned; the other names test for the
        // floor-plan mode, so they equal HouseType, and code tests it as 0.
        HouseType = 0,
        AreaDivide,
        Classic = HouseType,
        Normal = HouseType,
        None = HouseType,
        PointLine = HouseType,
        InnerLayout = HouseType,
        HallLayout = HouseType,
        DrawFloorPlan = HouseType,
        FunctionAreaDraw = HouseType,
        CreateStyle = HouseType,
    }
}
