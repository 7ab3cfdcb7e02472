using System.IO.Compression;

/// <summary>
/// 解压更新包
/// </summary>
public class ZipUtil {

    /// <summary>
    /// 解压到目录，覆盖已有文件
    /// </summary>
    public static void Unzip(string zipFile, string dir) {
        ZipFile.ExtractToDirectory(zipFile, dir, true);
    }
}
