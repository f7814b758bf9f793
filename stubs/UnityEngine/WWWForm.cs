// Stand-in for Unity's UnityEngine.WWWForm (the Unity Editor is not available here).
// As in Unity: multipart/form-data when the form holds binary data, else application/x-www-form-urlencoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each added field as one entry across four parallel lists that share an index, in the
    /// order added. Any AddBinaryData call sets a flag that the headers and data getters both read,
    /// so the form is multipart from then on. The body is rebuilt from the lists on every read of
    /// data, and multipart parts are separated by the random 40-character boundary picked in the
    /// constructor.
    /// </summary>
    public class WWWForm
    {
        private readonly List<string> m_FieldNames = new List<string>();
        private readonly List<string> m_FileNames = new List<string>();
        private readonly List<string> m_Types = new List<string>();
        private readonly List<byte[]> m_Contents = new List<byte[]>();
        private readonly string m_Boundary;
        private bool m_ContainsFiles;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var random = new System.Random();
            var sb = new StringBuilder(40);
            for (int i = 0; i < 40; i++)
                sb.Append(chars[random.Next(chars.Length)]);
            m_Boundary = sb.ToString();
        }

        public void AddField(string fieldName, string value)
        {
            m_FieldNames.Add(fieldName);
            m_FileNames.Add(null);
            m_Contents.Add(Encoding.UTF8.GetBytes(value ?? ""));
            m_Types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, null, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, null);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_ContainsFiles = true;
            m_FieldNames.Add(fieldName);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Contents.Add(contents ?? new byte[0]);
            m_Types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = m_ContainsFiles
                    ? "multipart/form-data; boundary=" + m_Boundary
                    : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (m_ContainsFiles)
                {
                    for (int i = 0; i < m_FieldNames.Count; i++)
                    {
                        var head = new StringBuilder();
                        head.Append("--").Append(m_Boundary).Append("\r\n");
                        head.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n");
                        head.Append("Content-Disposition: form-data; name=\"").Append(m_FieldNames[i]).Append('"');
                        if (m_FileNames[i] != null)
                            head.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
                        head.Append("\r\n\r\n");
                        Write(ms, head.ToString());
                        ms.Write(m_Contents[i], 0, m_Contents[i].Length);
                        Write(ms, "\r\n");
                    }
                    Write(ms, "--" + m_Boundary + "--\r\n");
                }
                else
                {
                    for (int i = 0; i < m_FieldNames.Count; i++)
                    {
                        if (i > 0)
                            Write(ms, "&");
                        Write(ms, WebUtility.UrlEncode(m_FieldNames[i]) + "=" +
                                  WebUtility.UrlEncode(Encoding.UTF8.GetString(m_Contents[i])));
                    }
                }
                return ms.ToArray();
            }
        }

        private static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
