/*
 * Times named code sections with one Stopwatch inside a lazily created singleton. StartProfile
 * clears earlier results and starts the clock. Each BeginSample pushes a name with the current
 * elapsed time, and the matching EndSample pops it, adding the difference to that name's total and
 * count. The stack lets samples nest. ShowProfile logs the overall elapsed time and each name's
 * total, in first-finished order, through HBLog.Info.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

/// <summary>
/// 分段计时：StartProfile 开始一次统计，BeginSample/EndSample 成对记录各段耗时，ShowProfile 输出
/// </summary>
public class HBProfileManager
{
    private static HBProfileManager instance;
    public static HBProfileManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HBProfileManager();
            }
            return instance;
        }
    }

    private class SampleRecord
    {
        public double totalMs;
        public int count;
    }

    private readonly Stopwatch profileWatch = new Stopwatch();
    private readonly Stack<KeyValuePair<string, double>> sampleStack = new Stack<KeyValuePair<string, double>>();
    private readonly Dictionary<string, SampleRecord> records = new Dictionary<string, SampleRecord>();
    private readonly List<string> recordOrder = new List<string>();
    private bool isProfiling = false;

    public void StartProfile()
    {
        records.Clear();
        recordOrder.Clear();
        sampleStack.Clear();
        profileWatch.Reset();
        profileWatch.Start();
        isProfiling = true;
    }

    public void EndProfile()
    {
        profileWatch.Stop();
        isProfiling = false;
    }

    /// <summary>
    /// Outside a profile the watch is started on demand, so samples still measure. EndSample stops
    /// it again once the outermost sample closes.
    /// </summary>
    public void BeginSample(string name)
    {
        if (!profileWatch.IsRunning)
        {
            profileWatch.Start();
        }
        sampleStack.Push(new KeyValuePair<string, double>(name, profileWatch.Elapsed.TotalMilliseconds));
    }

    public void EndSample()
    {
        if (sampleStack.Count == 0)
        {
            HBLog.Warning("HBProfileManager::EndSample without BeginSample");
            return;
        }
        KeyValuePair<string, double> sample = sampleStack.Pop();
        SampleRecord record;
        if (!records.TryGetValue(sample.Key, out record))
        {
            record = new SampleRecord();
            records.Add(sample.Key, record);
            recordOrder.Add(sample.Key);
        }
        // For example, a sample pushed at 10 ms and popped at 14.5 ms adds 4.5 ms, and repeated
        // names accumulate into one record.
        record.totalMs += profileWatch.Elapsed.TotalMilliseconds - sample.Value;
        record.count++;
        if (!isProfiling && sampleStack.Count == 0)
        {
            profileWatch.Stop();
        }
    }

    public void ShowProfile()
    {
        StringBuilder sb = new StringBuilder();
        // The watch is not reset by loose samples taken after EndProfile, so their time is added
        // to this total.
        sb.AppendFormat("Profile total {0:F1} ms", profileWatch.Elapsed.TotalMilliseconds);
        for (int i = 0; i < recordOrder.Count; i++)
        {
            SampleRecord record = records[recordOrder[i]];
            sb.AppendFormat("\n  {0}: {1:F1} ms ({2})", recordOrder[i], record.totalMs, record.count);
        }
        HBLog.Info(sb.ToString());
    }
}
