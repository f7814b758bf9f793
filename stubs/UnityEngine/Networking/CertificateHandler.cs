// Stand-in for Unity's UnityEngine.Networking.CertificateHandler (the Unity Editor is not available here).
// When a request has one, it alone decides whether the server's certificate is accepted, as in Unity.
using System;

namespace UnityEngine.Networking
{
    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData)
        {
            return false;
        }

        internal bool ValidateCertificateNative(byte[] certificateData)
        {
            return ValidateCertificate(certificateData);
        }

        public void Dispose()
        {
        }
    }
}
