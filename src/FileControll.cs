using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PC端选择文件方式
/// </summary>
public class FileControll : MonoBehaviour
{
    public static string errorTip = "只支持JPG、JPEG、PNG、BMP格式";
    private static List<string> fileExt;  //支持的后缀名
    public static bool isFileError = false;    //文件是否为错误文件

    /// <summary>
    /// Includes .obj and .FBX besides the image formats in errorTip; the list is compared as
    /// written, including case.
    /// </summary>
    static FileControll()
    {
        //支持的文件后缀名
        List<string> tempFileExt = new List<string>();
        tempFileExt.Add(".jpg");
        tempFileExt.Add(".jpeg");
        tempFileExt.Add(".png");
        tempFileExt.Add(".bmp");
        tempFileExt.Add(".obj");
        tempFileExt.Add(".FBX");
        fileExt = tempFileExt;
        isFileError = false;
    }
    /// <summary>
    /// 打开文件
    /// </summary>
    /// <returns></returns>
    public static bool OpenFile(out string path)
    {
        path = string.Empty;
        return false;
    }

    /// <summary>
    /// 保存文件路径
    /// </summary>
    /// <returns></returns>
    public static bool SaveFile(out string path)
    {
        path = string.Empty;
        return false;
    }

    /// <summary>
    /// 获取文件目录
    /// </summary>
    /// <returns></returns>
    public static bool GetFileDirectory(out string path)
    {
        path = string.Empty;
        return false;
    }
}
