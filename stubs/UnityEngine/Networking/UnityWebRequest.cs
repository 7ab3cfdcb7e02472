// Stand-in for UnityEngine.Networking.UnityWebRequest and DownloadHandler (Unity engine).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = Array.Empty<byte>();

        public byte[] data => m_Data;
        /// <summary>
        /// Always UTF-8 here, while Unity follows a charset given in the response Content-Type.
        /// </summary>
        public string text => Encoding.UTF8.GetString(m_Data);
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string m_Url;
        readonly string m_Method;
        readonly byte[] m_Body;
        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile WebResult m_Result;
        UnityWebRequestAsyncOperation m_Operation;

        internal UnityWebRequest(string url, string method, byte[] body, string contentType)
        {
            m_Url = url;
            m_Method = method;
            m_Body = body;
            if (contentType != null) SetRequestHeader("Content-Type", contentType);
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null, null);

        // As the engine does, the string is URL-encoded and sent as a form body.
        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "")), "application/x-www-form-urlencoded");

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var req = new UnityWebRequest(uri, "POST", formData.data, null);
            foreach (var h in formData.headers) req.SetRequestHeader(h.Key, h.Value);
            return req;
        }

        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, "PUT", Encoding.UTF8.GetBytes(bodyData ?? ""), null);

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public bool isDone => m_Result != null;
        public string error => m_Result?.error;
        public bool isNetworkError => m_Result != null && m_Result.networkError;
        public bool isHttpError => m_Result != null && !m_Result.networkError && m_Result.code >= 400;
        public long responseCode => m_Result?.code ?? 0;

        /// <summary>
        /// Null or empty names and null values are accepted here, where Unity throws
        /// ArgumentException.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request header cannot be changed");
            m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            // The result is stored from a thread-pool continuation, so isDone can turn true at any
            // moment, not only between frames as in Unity.
            WebTransport.Send(m_Url, m_Method, m_Body, m_Headers, m_Cancel.Token).ContinueWith(t =>
            {
                WebResult r = t.IsCompletedSuccessfully ? t.Result : new WebResult { networkError = true, error = "Request aborted" };
                downloadHandler.m_Data = r.data;
                m_Result = r;
            });
            return m_Operation;
        }

        public void Dispose() => m_Cancel.Cancel();
    }
}
