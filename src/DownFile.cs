using UnityEngine;
using System.IO;
using System.Net;
using System;

/// <summary>
/// 下载文件类
/// </summary>
public class DownFile {

    private string saveFile;    // 保存文件
    private string url;         // 下载文件链接
    /// <summary>
    /// When true, an existing saveFile ends the call at once and writes go to saveFile + ".temp";
    /// when false, saveFile itself is the file that is resumed and written.
    /// </summary>
    private bool useTemp;       // 是否有缓存机制临时文件

    private bool isDone;        // 下载请求结束
    private bool isIgnore;      // 忽略下载
    private bool isCancel;      // 请求取消下载
    /// <summary>
    /// Set by any exception or by a byte-count mismatch in an uncancelled transfer; when set after
    /// a file was opened, that file is deleted.
    /// </summary>
    private bool isFailed;      // 下载失败

    private long totalSize;     // 文件总大小
    private long readedSize;    // 已下载大小

    /// <summary>
    /// 文件下载类构造
    /// </summary>
    /// <param name="saveFile">保存下载文件路径</param>
    /// <param name="url">下载文件链接</param>
    /// <param name="useTemp">是否需要缓存机制</param>
    public DownFile(string saveFile, string url, bool useTemp = true) {
        this.saveFile = saveFile;
        this.url = url;
        this.useTemp = useTemp;

        isDone = false;
        isIgnore = false;
        isCancel = false;
        isFailed = false;

        // Starting at 1 rather than 0 means a progress ratio DownloadSize/TotalSize read before
        // any response is 0 and does not divide by zero.
        totalSize = 1;
        readedSize = 0;
    }

    /// <summary>
    /// 【操作】下载文件
    /// </summary>
    public void ToDownload() {
        if (string.IsNullOrEmpty(url)) {
            HBLog.Warning("File url is empty");
            isDone = true;
            return;
        }
        // Only with useTemp does an existing final file count as done; without it, saveFile is the
        // partial file and falls through to the resume logic.
        if (useTemp && File.Exists(saveFile)) {
            HBLog.Debug("File already exists, not to download");
            isDone = true;
            return;
        }
        long preBytes = 0;
        bool isAppending = false;
        FileStream outStream = null;
        // For example, "a/b.bin" becomes "a/b.bin.temp" with useTemp, and stays "a/b.bin" without
        // it.
        string tempFileName = useTemp ? saveFile + ".temp" : saveFile;
        if (File.Exists(tempFileName)) {
            isAppending = true;
            // OpenWrite keeps the existing content, so the stream length is the number of bytes
            // already received.
            outStream = File.OpenWrite(tempFileName);
            preBytes = outStream.Length;
            // An existing empty file skips the HEAD request; it stays open with isAppending true
            // and is written from offset 0.
            if (preBytes > 0) {
                try {
                    totalSize = GetLength(url);
                }
                catch (Exception e) {
                    outStream.Close();
                    HBLog.Error(e.ToString() + " | " + url);
                    isFailed = true;
                    isDone = true;
                    return;
                }
                // More bytes on disk than the server reports cannot be a prefix of the file. For
                // example, 5000 kept against 4000 reported deletes the file, and with isAppending
                // false a new file is created later.
                if (preBytes > totalSize) {
                    outStream.Close();
                    HBLog.Debug("Need to download again (" + preBytes + " / " + totalSize + ") " + url);
                    File.Delete(tempFileName);
                    preBytes = 0;
                    isAppending = false;
                }
                else if (preBytes == totalSize) {
                    outStream.Close();
                    isIgnore = true;
                    HBLog.Debug("File already exists, no need to download");
                }
                else {
                    // Fewer bytes than the total: for example, with 3000 of 10000 kept, writing
                    // continues at offset 3000 and the request below asks for a range starting at
                    // 3000.
                    outStream.Seek(preBytes, SeekOrigin.Begin);
                }
            }
        }

        readedSize = preBytes;
        HttpWebRequest request = null;
        HttpWebResponse response = null;
        Stream respStream = null;

        if (!isIgnore) {            //【下载时】
            try {
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase)) {   //【HTTPS】
                    // This callback is set on ServicePointManager, so it applies to every later
                    // HTTPS request in the process, not only this one.
                    ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                    request = WebRequest.Create(url) as HttpWebRequest;
                    request.ProtocolVersion = HttpVersion.Version11;
                }
                else {  //【HTTP】下载文件
                    request = WebRequest.Create(url) as HttpWebRequest;
                }
                // A null proxy sends the request directly instead of through any system-configured
                // proxy.
                request.Proxy = null; // 取消代理服务器

                if (preBytes > 0) {
                    // Asks for the bytes from the kept length to the end; a server that honors
                    // this answers 206 Partial Content.
                    request.AddRange((int)preBytes);
                }
                response = request.GetResponse() as HttpWebResponse;
                // A server that ignores Range sends the whole file, so the kept bytes are discarded.
                if (preBytes > 0 && response.StatusCode != HttpStatusCode.PartialContent) {
                    // The kept bytes are truncated and progress restarts at 0, so the full body
                    // replaces them.
                    outStream.SetLength(0);
                    preBytes = 0;
                    readedSize = 0;
                }
                // A 206 response's ContentLength covers only the remaining range, so the kept
                // bytes are added back. For example, 3000 kept plus 7000 received gives 10000.
                // With no length header ContentLength is -1, so the final count never matches and
                // the transfer is marked failed.
                totalSize = response.ContentLength + preBytes;
                // Reached for a new file or after the restart branch above. The folder is created
                // first because FileMode.Create cannot make missing directories.
                if (!isAppending) {
                    CreateDirectory(Path.GetDirectoryName(tempFileName));
                    outStream = new FileStream(tempFileName, FileMode.Create);
                    isAppending = true;
                }
                respStream = response.GetResponseStream();      // 下载文件

                int bufferSize = 4096;
                byte[] readBytes = new byte[bufferSize];
                int intSize = 0;
                // The first chunk is counted before the loop, so readedSize already includes the
                // chunk that is about to be written; a Read returning 0 means the body has ended.
                intSize = respStream.Read(readBytes, 0, bufferSize);
                readedSize += intSize;
                // Cancellation is seen only between 4096-byte reads, so a cancel takes effect
                // after the current chunk.
                while (intSize > 0 && !isCancel) {
                    outStream.Write(readBytes, 0, intSize);
                    intSize = respStream.Read(readBytes, 0, bufferSize);
                    readedSize += intSize;
                }
                outStream.Flush();
                outStream.Close();
                // Each handle is nulled after closing so the finally block does not close it
                // again.
                outStream = null;
                respStream.Close();
                respStream = null;
                response.Close();
                response = null;
                request = null;


                // A cancelled transfer is not marked failed, so its partial file stays for a later
                // resume; an uncancelled one that ends with a different count than expected is
                // failed.
                if (!isCancel && readedSize != totalSize) {
                    isFailed = true;    // Need to download again
                }
            }
            catch (Exception e) {
                HBLog.Error(e.ToString() + " | " + url);
                isFailed = true;
            }
            finally {
                if (outStream != null) outStream.Close();
                if (respStream != null) respStream.Close();
                if (response != null) response.Close();
                // The request is still non-null here only when the try block left early through an
                // exception.
                if (request != null) request.Abort();

                // isAppending is true whenever a file was opened or created, so a failure removes
                // the partial data and the next attempt starts from zero.
                if (isFailed && isAppending) {
                    File.Delete(tempFileName);  // Delete temp file
                }
            }
        }

        // isDone is set before the rename, so a caller polling IsDone can see true slightly before
        // saveFile appears.
        isDone = true;
        // A cancelled or short transfer fails the size test, so it stays under the temp name.
        if (useTemp && !isFailed && readedSize == totalSize) {
            File.Move(tempFileName, saveFile);  // Temp to save file
        }
    }

    /// <summary>
    /// 获取瞬时文件长度
    /// </summary>
    /// <param name="url">链接</param>
    /// <returns></returns>
    private long GetLength(string url) {
        var request = WebRequest.Create(url) as HttpWebRequest;
        request.Method = "HEAD";
        using (var response = request.GetResponse() as HttpWebResponse) {
            return response.ContentLength;
        }
    }
    /// <summary>
    /// 创建文件目录（方便下载时创建目录用）
    /// </summary>
    /// <param name="directory"></param>
    private void CreateDirectory(string directory) {
        // CreateDirectory also creates any missing parent folders.
        if (!Directory.Exists(directory)) {
            Directory.CreateDirectory(directory);
        }
    }
    /// <summary>
    /// 【操作】取消文件下载
    /// </summary>
    public void ToCancel() {
        // A cancel requested after completion is ignored, so IsCancel only reports requests made
        // before the download finished.
        if (!isDone) {
            isCancel = true;
        }
    }

    public bool IsCancel() {
        return isCancel;
    }
    public bool IsDone() {
        return isDone;
    }
    public bool IsIgnore() {
        return isIgnore;
    }
    public bool IsFailed() {
        return isFailed;
    }
    public long TotalSize() {
        return totalSize;
    }
    public long DownloadSize() {
        return readedSize;
    }

    /// <summary>
    /// 校验服务器证书链
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="certificate"></param>
    /// <param name="chain"></param>
    /// <param name="sslPolicyErrors"></param>
    /// <returns></returns>
    public bool MyRemoteCertificateValidationCallback(System.Object sender,
        System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain,
        System.Net.Security.SslPolicyErrors sslPolicyErrors) {
        // Accepts when there are no policy errors. Otherwise, for each chain status other than
        // RevocationStatusUnknown, it rebuilds the chain with online revocation checks over the
        // entire chain, a one-minute retrieval timeout and AllFlags verification flags, and
        // rejects on the first failed rebuild. If every status is RevocationStatusUnknown, it
        // accepts.
        bool isOk = true;
        if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None) {
            for (int i = 0; i < chain.ChainStatus.Length; i++) {
                if (chain.ChainStatus[i].Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown) {
                    continue;
                }
                chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
                chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllFlags;
                bool chainIsValid = chain.Build((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate);
                if (!chainIsValid) {
                    isOk = false;
                    break;
                }
            }
        }
        return isOk;
    }
    private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
        // Accepts the server certificate only when SSL validation reported no policy errors at
        // all.
        return errors == System.Net.Security.SslPolicyErrors.None;
    }
}
