/*
 * Shows native Windows open, save and folder dialogs through the Win32 wrappers and hands back the
 * chosen path. Open and save build the same dialog settings, whose filter lists the extensions in
 * fileExt, and then pass the chosen file through the extension check, which sets the shared
 * isFileError flag. A cancelled open or save dialog clears that flag and yields an empty path. The
 * folder picker does no extension check and leaves isFileError untouched.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Win32;

/// <summary>
/// PC端选择文件方式
/// </summary>
public class FileControll : MonoBehaviour
{
    public static string errorTip = "只支持JPG、JPEG、PNG、BMP格式";
    /// <summary>
    /// Filled once by the static constructor before any static member runs; entries are matched
    /// exactly as written, dot included.
    /// </summary>
    private static List<string> fileExt;  //支持的后缀名
    /// <summary>
    /// Result of the last open/save check, so after a false return callers can tell a rejected
    /// extension (true) from a cancel (false).
    /// </summary>
    public static bool isFileError = false;    //文件是否为错误文件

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
        OpenFileName ofn = CreateFileName("打开文件");
        // A false return here means no file was chosen in the dialog.
        if (!Comdlg32.GetOpenFileName(ofn))
        {
            //取消选择不算错误文件
            isFileError = false;
            path = string.Empty;
            return false;
        }
        // ofn.file now holds the chosen full path, and only its extension decides success.
        return CheckFileExt(ofn.file, out path);
    }

    /// <summary>
    /// 保存文件路径
    /// </summary>
    /// <returns></returns>
    public static bool SaveFile(out string path)
    {
        OpenFileName ofn = CreateFileName("保存文件");
        if (!Comdlg32.GetSaveFileName(ofn))
        {
            isFileError = false;
            path = string.Empty;
            return false;
        }
        return CheckFileExt(ofn.file, out path);
    }

    /// <summary>
    /// 获取文件目录
    /// </summary>
    /// <returns></returns>
    public static bool GetFileDirectory(out string path)
    {
        // Set first so both failure branches return an empty path.
        path = string.Empty;
        BrowseInfo bi = new BrowseInfo();
        bi.title = "选择文件夹";
        System.IntPtr pidl = Shell32.SHBrowseForFolder(bi);
        if (pidl == System.IntPtr.Zero)
        {
            return false;
        }
        // 260 characters, the same size as the file dialogs' buffer, for SHGetPathFromIDList to
        // write into.
        StringBuilder folder = new StringBuilder(260);
        if (!Shell32.SHGetPathFromIDList(pidl, folder))
        {
            return false;
        }
        path = folder.ToString();
        return true;
    }

    /// <summary>
    /// 文件对话框参数，只列出支持的后缀名
    /// </summary>
    private static OpenFileName CreateFileName(string title)
    {
        OpenFileName ofn = new OpenFileName();
        // With the list above exts becomes "*.jpg;*.jpeg;*.png;*.bmp;*.obj;*.FBX", used both as
        // label text and as the pattern.
        string exts = "*" + string.Join(";*", fileExt.ToArray());
        // A Win32 filter is pairs of null-terminated strings: display text, then the pattern list.
        ofn.filter = "支持的文件(" + exts + ")\0" + exts + "\0";
        // A buffer of 260 null characters that the dialog overwrites with the chosen path; maxFile
        // tells it the buffer size.
        ofn.file = new string(new char[260]);
        ofn.maxFile = ofn.file.Length;
        ofn.title = title;
        return ofn;
    }

    /// <summary>
    /// 后缀名按fileExt比较（区分大小写），其他文件为错误文件
    /// </summary>
    private static bool CheckFileExt(string file, out string path)
    {
        // Path.GetExtension keeps the dot, so "C:/img/photo.bmp" gives ".bmp", which is in the
        // list and passes.
        isFileError = !fileExt.Contains(Path.GetExtension(file));
        path = isFileError ? string.Empty : file;
        return !isFileError;
    }
}
