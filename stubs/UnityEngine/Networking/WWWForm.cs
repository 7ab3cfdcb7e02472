// Stand-in for UnityEngine.WWWForm (Unity engine): url-encoded fields, or multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mimeType)> m_Parts = new List<(string, byte[], string, string)>();
        readonly string m_Boundary = "----StandInFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
        bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            m_Parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Multipart = true;
            m_Parts.Add((fieldName, contents ?? Array.Empty<byte>(), fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded",
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                for (int i = 0; i < m_Parts.Count; i++)
                {
                    var p = m_Parts[i];
                    if (!m_Multipart)
                    {
                        Write((i > 0 ? "&" : "") + Uri.EscapeDataString(p.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(p.data)));
                        continue;
                    }
                    Write("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + p.name + "\"");
                    if (p.fileName != null) Write("; filename=\"" + p.fileName + "\"\r\nContent-Type: " + p.mimeType);
                    Write("\r\n\r\n");
                    ms.Write(p.data, 0, p.data.Length);
                    Write("\r\n");
                }
                if (m_Multipart) Write("--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
