using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

namespace MainMenu.Utilities
{
    public class BypassCertificate : CertificateHandler
    {
        protected override bool ValidateCertificate(byte[] certificateData)
        {
            if (certificateData == null || certificateData.Length == 0)
            {
                return false;
            }

            try
            {
                using (var chain = new X509Chain())
                {
                    return chain.Build(new X509Certificate2(certificateData));
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
