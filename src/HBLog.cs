/*
 * Wraps Unity's console logging with a level check. Debug and Info print only when LogLevel equals
 * Log, while Warning and Error always print. Since Log is the only HBLogLevel member, the default
 * level is Log.
 */
using UnityEngine;

/// <summary>
/// 分级日志：Debug/Info 只在 Log 级别输出，Warning/Error 总是输出
/// </summary>
public class HBLog {

    public static HBLogLevel LogLevel { get; set; }

    public static void Debug(string message, Object context = null) {
        if (LogLevel == HBLogLevel.Log) {
            UnityEngine.Debug.Log(message, context);
        }
    }

    public static void Info(string message) {
        if (LogLevel == HBLogLevel.Log) {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void Warning(string message, Object context = null) {
        UnityEngine.Debug.LogWarning(message, context);
    }

    public static void Error(string message, Object context = null) {
        UnityEngine.Debug.LogError(message, context);
    }
}
