/*
 * Fetches per-area narration entries for a case and plays one on request. InitAudioSource must
 * finish before GetVoiceCount or GetVoiceItem return data, and each call rebuilds the whole map.
 * PlayVoice creates one AudioSource GameObject on first use and reuses it for every later clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 漫游讲解语音：按区域（MovePath.PathAreaType）取语音地址和时长，播放时下载并播放
/// 接口返回 {iRet, info, data:{list:[{area, url, duration}]}}，area为PathAreaType名称
/// </summary>
public class VoiceInfo
{
    public class VoiceItem
    {
        public string voiceUrl;
        public float duration;
    }

    /// <summary>
    /// Keyed by area. A repeated area in the list overwrites the earlier entry.
    /// </summary>
    private Dictionary<MovePath.PathAreaType, VoiceItem> m_Voices = new Dictionary<MovePath.PathAreaType, VoiceItem>();
    private AudioSource m_AudioSource;

    public IEnumerator InitAudioSource(string caseName, string caseId)
    {
        // Cleared before the request, so a failed fetch leaves no voices from a previous case.
        m_Voices.Clear();
        string url = MyGlobal.API_VoiceInfoUrl + caseId + Utility.GetHttpExtraInfo();
        HBLog.Info("--> VoiceInfo : " + url + " " + caseName);
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            HBLog.Warning("voice info error: " + www.error);
            yield break;
        }
        try
        {
            JsonData jd = JsonMapper.ToObject(www.text);
            // Any iRet other than 1 counts as failure, and the info text is logged.
            if ((int)jd["iRet"] != 1)
            {
                HBLog.Warning("voice info: " + (string)jd["info"]);
                yield break;
            }
            JsonData list = jd["data"]["list"];
            for (int i = 0; i < list.Count; i++)
            {
                // Area names match regardless of case. An unknown name throws, and the catch only
                // logs it, so entries parsed before it are kept and the rest are dropped.
                MovePath.PathAreaType area = (MovePath.PathAreaType)Enum.Parse(typeof(MovePath.PathAreaType), (string)list[i]["area"], true);
                VoiceItem item = new VoiceItem();
                item.voiceUrl = (string)list[i]["url"];
                // Going through ToString lets both a JSON number and a numeric string parse.
                // float.Parse uses the current culture here.
                item.duration = float.Parse(list[i]["duration"].ToString());
                m_Voices[area] = item;
            }
        }
        catch (Exception ex)
        {
            HBLog.Error("voice info: " + ex.Message);
        }
    }

    public int GetVoiceCount()
    {
        return m_Voices.Count;
    }

    public VoiceItem GetVoiceItem(MovePath.PathAreaType areaType)
    {
        VoiceItem item;
        return m_Voices.TryGetValue(areaType, out item) ? item : null;
    }

    public IEnumerator PlayVoice(string voiceUrl)
    {
        if (m_AudioSource == null)
        {
            m_AudioSource = new GameObject("VoicePlay").AddComponent<AudioSource>();
        }
        // Stopped before the download, so the previous voice does not keep playing while the next
        // one loads.
        m_AudioSource.Stop();
        WWW www = new WWW(voiceUrl);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            HBLog.Warning("voice download error: " + www.error);
            yield break;
        }
        m_AudioSource.clip = www.GetAudioClip();
        m_AudioSource.Play();
    }
}
