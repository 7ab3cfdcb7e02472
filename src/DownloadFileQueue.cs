/*
 * Holds a list of local-file/URL pairs and, once started, downloads them one at a time on a
 * background thread while the caller polls progress from its own loop. The worker thread reads
 * fileList and currIndex while other methods read them from the calling thread, and the volatile
 * flags let each side see the other's state changes. Cancelling stops the loop and the file in
 * progress, and still ends in the finished state.
 */
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// 文件下载队列：StartDownloadAsync 后在后台线程用 DownFile 逐个下载，
/// Update 每帧调用一次刷新进度。未开始或空队列视为已完成。
/// </summary>
public class DownloadFileQueue {

    private string tag;
    private List<DownFile> fileList = new List<DownFile>();
    private int currIndex = 0;
    private volatile bool isStarted = false;
    private volatile bool isFinished = false;
    private volatile bool isCancel = false;

    public float downloadProgresss = 0;

    public DownloadFileQueue(string tag) {
        this.tag = tag;
    }

    public bool IsDone {
        get { return !isStarted || isFinished; }
    }

    public void AddFile(string localFile, string url) {
        fileList.Add(new DownFile(localFile, url));
    }

    public int GetFileNum() {
        return fileList.Count;
    }

    public void StartDownloadAsync() {
        // Later calls are ignored, and isStarted is never cleared, so a queue runs only once.
        if (isStarted) {
            return;
        }
        isStarted = true;
        isFinished = false;
        downloadProgresss = 0;
        HBLog.Debug("--> start download queue: " + tag + " | " + fileList.Count);
        Thread thread = new Thread(DownloadAll);
        thread.IsBackground = true;
        thread.Start();
    }

    private void DownloadAll() {
        // isCancel is checked only between files; the file in progress is stopped separately by
        // ToCancel.
        for (currIndex = 0; currIndex < fileList.Count && !isCancel; currIndex++) {
            fileList[currIndex].ToDownload();
        }
        // Set after a cancel too, so IsDone also turns true when the queue is cancelled.
        isFinished = true;
    }

    /// <summary>
    /// 进度 = (已结束文件数 + 当前文件已下载比例) / 文件总数
    /// </summary>
    public void Update() {
        if (fileList.Count == 0 || IsDone) {
            // An unstarted queue with files reports 0; an empty or finished one reports 1.
            downloadProgresss = isStarted || fileList.Count == 0 ? 1 : 0;
            return;
        }
        float done = 0;
        foreach (DownFile file in fileList) {
            // Counting stops at the first partly downloaded file. With 4 files, 2 done and the
            // third at 50%, progress is (2 + 0.5) / 4 = 0.625.
            if (file.IsDone()) {
                done += 1;
            } else if (file.DownloadSize() > 0) {
                done += (float)file.DownloadSize() / file.TotalSize();
                break;
            }
        }
        downloadProgresss = done / fileList.Count;
    }

    public void ToCancel() {
        isCancel = true;
        // After the loop ends, currIndex equals Count, so this guard skips the lookup.
        if (currIndex < fileList.Count) {
            fileList[currIndex].ToCancel();
        }
    }

    public int GetDownloadedNum() {
        int count = 0;
        foreach (DownFile file in fileList) {
            // Failed and cancelled files are left out, so this count plus GetErrorNum can be less
            // than the total.
            if (file.IsDone() && !file.IsFailed() && !file.IsCancel()) {
                count++;
            }
        }
        return count;
    }

    public int GetErrorNum() {
        int count = 0;
        foreach (DownFile file in fileList) {
            if (file.IsFailed()) {
                count++;
            }
        }
        return count;
    }
}
