// Stand-in for Unity's UnityEngine.Networking.DownloadHandler and DownloadHandlerBuffer (the Unity Editor is not available here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public bool isDone { get; internal set; }

        public byte[] data
        {
            get { return GetData(); }
        }

        public string text
        {
            get { return GetText(); }
        }

        protected virtual byte[] GetData()
        {
            return null;
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            // Text is always decoded as UTF-8 here. Unity uses the charset named in the response's
            // Content-Type header, with UTF-8 as the fallback.
            return bytes != null && bytes.Length > 0 ? Encoding.UTF8.GetString(bytes) : "";
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength)
        {
            return true;
        }

        protected virtual void CompleteContent()
        {
        }

        public virtual void Dispose()
        {
        }

        // Called by UnityWebRequest on its worker thread.
        internal bool Receive(byte[] buffer, int length)
        {
            return ReceiveData(buffer, length);
        }

        internal void Complete()
        {
            CompleteContent();
            isDone = true;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream m_Stream = new MemoryStream();

        public DownloadHandlerBuffer()
        {
        }

        protected override byte[] GetData()
        {
            lock (m_Stream)
                return m_Stream.ToArray();
        }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            lock (m_Stream)
                m_Stream.Write(data, 0, dataLength);
            return true;
        }
    }
}
