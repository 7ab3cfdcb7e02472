/*
 * Declares enumerations shared across the program and the serializable settings that control the
 * grid drawn by SegmentGraphicBase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
public enum FileType
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 is not a named member.
    /// </summary>
    FileType_Texture = 1,
    FileType_Audio = 2,
    FileType_Video = 3,
};

public enum SceneType
{
    None,
    Show2D,
    VR,
    Show3D = 3,
};
public enum eArchitectureType
{
    Cube = 0,
    Line = 1,
}

//用于任务系统
public enum eConditionsType
{
    None,
    Operate,
    Score,
    IsFinish,
};
public enum eArea
{
    NONE,
    A,
    B,
    C,
    D
}
public enum eUpdateTyple
{
    SystemUpdateInfo,
    UserUpdateInfo,
    None,
}

public enum ProjectType
{
    Single,
    PartWork,
    Room,
}
public enum eTaskType
{
    Novice,
    Task,
}

//单机编辑功能模块切换
public enum eOperateType
{
    UIOperate,
    PicOperate,
    VideoOperate,
    SoundOperate,
    EditText,
    FurnitureOperate,
}
//多人协同功能列表
public enum eWorkMessageType
{
    None,
    StartUse,
    EndUse,
    SendMsg,
}
public enum TextureType
{
    None,
    Sideline,
    artificial,
    CookieTexture,
    CookieLDark,
    MatTexture,
}
public enum eDebugType
{
    log,
    error,
}
// Line設定
[Serializable]
public class SegmentSettingBase
{
    /// <summary>
    /// When true, DrawBaseMesh draws dashed lines instead of solid ones.
    /// </summary>
    public bool imaginaryLine;
    [Header("Mesh Base Setting")]
    public bool MeshEnable = true;
    public bool HorizontalMeshEnable = true;
    public bool VerticalMeshEnable = true;
    /// <summary>
    /// Range only limits Inspector editing. DrawBaseMesh advances its loops by these steps, so they
    /// must stay positive. HorizontalSpace is the x step between vertical lines, and VerticalSpace
    /// is the y step between horizontal lines.
    /// </summary>
    [Range(5, 1000)]
    public float HorizontalSpace = 50f;
    [Range(5, 1000)]
    public float VerticalSpace = 50f;
    [Range(0, 10)]
    public float meshWidth = 2f;
    public Color meshColor = Color.black;
}
