public enum SelectType
{
    ModeMange,
    ModeElement,
    // Other names for ModeMange, the ModelDataManage pick.
    ModeData = ModeMange,
    ModelDataManage = ModeMange,
}
