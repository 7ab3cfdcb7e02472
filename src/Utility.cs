/*
 * Static helpers for local paths, request query strings and MD5 hashing. GetHttpExtraInfo builds a
 * query suffix whose device value comes from GetPlatformName. That value is the same name used for
 * the platform's resource bundle folder.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// 路径与请求参数工具
/// </summary>
public class Utility {

    /// <summary>
    /// 程序根目录（数据目录的上一级），不带结尾的 /
    /// </summary>
    public static string GetAppRoot() {
        // FullName can contain backslashes on Windows. Replacing them keeps the result in the
        // forward-slash form Unity uses.
        return Directory.GetParent(Application.dataPath).FullName.Replace('\\', '/');
    }

    /// <summary>
    /// 下载资源的本地目录，以 / 结尾
    /// </summary>
    public static string GetDLCPakPath() {
        return Application.persistentDataPath + "/DLC/";
    }

    /// <summary>
    /// 请求附加参数：first 为 true 时以 ? 开头，否则以 &amp; 开头；page 大于 0 时带分页。
    /// isUpToken 只由 /upToken 传入，作用未知，不改变结果
    /// </summary>
    public static string GetHttpExtraInfo(bool first = true, int page = 0, int perPage = 0, bool isUpToken = false) {
        StringBuilder sb = new StringBuilder(first ? "?" : "&");
        sb.Append("device=").Append(GetPlatformName());
        if (page > 0) {
            // Example: first=true, page=2 and perPage=20 on Android give
            // ?device=Android&page=2&per_page=20. perPage is not checked, so a 0 is sent as-is.
            sb.Append("&page=").Append(page).Append("&per_page=").Append(perPage);
        }
        return sb.ToString();
    }

    /// <summary>
    /// 与 PHP md5() 相同：小写十六进制
    /// </summary>
    public static string MD5ForPHP(string text) {
        using (MD5 md5 = MD5.Create()) {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash) {
                // x2 writes each byte as two lowercase hex digits, so the 16-byte hash becomes a
                // 32-character string.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// 资源包的平台目录名
    /// </summary>
    public static string GetPlatformName() {
        switch (Application.platform) {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return "OSX";
            default:
                // Every platform not listed, including Linux and the Windows editor, gets Windows.
                return "Windows";
        }
    }
}
