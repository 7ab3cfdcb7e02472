/*
 * Keeps process-wide session settings as statics: plain flags and DIY selection indices, plus a
 * user name, an edit permission and two tokens loaded lazily from PlayerPrefs. The first read of
 * UserName, CanEditThing, token or uptoken runs InitData once, which fills only values still empty
 * or false. SetUser marks initialization as done, so once it has been called PlayerPrefs is no
 * longer read. The setters neither write PlayerPrefs nor set m_Init.
 */
using UnityEngine;

public class MySettings {
    /// <summary>
    /// 本地数据保存目录
    /// </summary>
    public static string HH_PATH_LocalData = string.Empty;

    public static bool IsOnlineMode = true;
    public static bool IsHaloHotel = false;

    public static bool IsHaloVR = false;

    public static bool IsCacheMode = false;

    public static bool IsCasePreview = false;

    public static int CasePreviewStyle = 0;

    /// <summary>
    /// The DIY selection indices start at 1, not 0.
    /// </summary>
    public static int diySelectStage = 1;
    public static int diySelectCeiling = 1;
    public static int diySelectTCeiling = 1;
    public static int diySelectWelcome=1;
    public static int diySelectSign=1;
    public static int diySelectFood=1;

    public static int diySeriesIndex = 1;

    private static string m_UserName = string.Empty;
    public static string UserName {
        get {
            InitData();
            return m_UserName;
        }
    }

    private static bool m_Init = false;
    private static bool m_CanEditThing = false;
    public static bool CanEditThing {
        get {
            InitData();
            return m_CanEditThing;
        }
    }
    /// <summary>
    /// If this runs before any getter, the stored tokens are never loaded, and token and uptoken
    /// stay empty unless assigned.
    /// </summary>
    public static void SetUser(string name, bool editThing) {
        m_Init = true;
        m_UserName = name;
        m_CanEditThing = editThing;
    }

    private static void InitData() {
        if (!m_Init) {
            m_Init = true;
            // The empty checks keep values already given through the setters, so PlayerPrefs only
            // fills the gaps.
            if (string.IsNullOrEmpty(m_UserName)) {
                m_UserName = PlayerPrefs.GetString("usernick");
            }
            if (!m_CanEditThing) {
                // Only a stored 1 grants edit rights; any other value, including a missing key
                // that reads as 0, leaves it false.
                m_CanEditThing = (PlayerPrefs.GetInt("userpublic") == 1);
            }
            if (string.IsNullOrEmpty(m_Token)) {
                m_Token = PlayerPrefs.GetString("token");
            }
            if (string.IsNullOrEmpty(m_UpToken)) {
                m_UpToken = PlayerPrefs.GetString("uptoken");
            }
        }
    }

    private static  string m_Token = string.Empty;
    public static string token {
        get {
            InitData();
            return m_Token;
        }
        set {
            m_Token = value;
        }
    }

    private static string m_UpToken = string.Empty;
    public static string uptoken {
        get {
            InitData();
            return m_UpToken;
        }
        set {
            m_UpToken = value;
        }
    }
}
