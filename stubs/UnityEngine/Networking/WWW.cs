// Stand-in for UnityEngine.WWW (Unity engine), built on the UnityWebRequest stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;
        readonly string m_Url;

        public WWW(string url)
        {
            m_Url = url;
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            m_Request = new UnityWebRequest(url, postData == null ? "GET" : "POST", postData, null);
            if (headers != null)
                foreach (var h in headers) m_Request.SetRequestHeader(h.Key, h.Value);
            m_Request.SendWebRequest();
        }

        public override bool keepWaiting => !m_Request.isDone;
        public bool isDone => m_Request.isDone;
        public string error => m_Request.error;
        public byte[] bytes => m_Request.downloadHandler.data;
        public string text => m_Request.downloadHandler.text;

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        // Sound is not decoded; a WAV header gives the clip its length, other formats give an empty clip.
        public AudioClip GetAudioClip()
        {
            byte[] b = bytes;
            int channels = 1, frequency = 44100, bits = 16, samples = 0;
            if (b.Length >= 12 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE")
            {
                for (int i = 12; i + 8 <= b.Length;)
                {
                    string id = Encoding.ASCII.GetString(b, i, 4);
                    int size = BitConverter.ToInt32(b, i + 4);
                    if (id == "fmt " && i + 24 <= b.Length)
                    {
                        channels = BitConverter.ToInt16(b, i + 10);
                        frequency = BitConverter.ToInt32(b, i + 12);
                        bits = BitConverter.ToInt16(b, i + 22);
                    }
                    else if (id == "data")
                    {
                        samples = Math.Min(size, b.Length - i - 8) / Math.Max(1, channels * bits / 8);
                        break;
                    }
                    i += 8 + size + (size & 1);
                }
            }
            return AudioClip.Create(Path.GetFileNameWithoutExtension(m_Url.Split('?')[0]), samples, channels, frequency, false);
        }

        public void Dispose() => m_Request.Dispose();
    }
}
