// Stand-in for Unity's UnityEngine.Networking.UploadHandler and UploadHandlerRaw (the Unity Editor is not available here).
using System;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        private string m_ContentType;
        internal volatile float m_Progress;

        internal UploadHandler()
        {
        }

        public byte[] data
        {
            get { return GetData(); }
        }

        public string contentType
        {
            get { return m_ContentType ?? "application/octet-stream"; }
            set { m_ContentType = value; }
        }

        public float progress
        {
            get { return m_Progress; }
        }

        internal virtual byte[] GetData()
        {
            return null;
        }

        /// <summary>
        /// Disposing frees nothing in this stub, whereas Unity's Dispose releases the handler's
        /// native memory.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        private readonly byte[] m_Data;

        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }

        internal override byte[] GetData()
        {
            return m_Data;
        }
    }
}
