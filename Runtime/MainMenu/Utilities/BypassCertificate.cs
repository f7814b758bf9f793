/*
 * Accepts a server certificate only when its data is non-empty, its chain builds under the default
 * X509Chain policy, and its DNS name equals the expected host, ignoring case. Any exception while
 * parsing or building counts as a rejection.
 */
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

namespace MainMenu.Utilities
{
    public class BypassCertificate : CertificateHandler
    {
        private readonly string _host;

        public BypassCertificate(string host)
        {
            _host = host;
        }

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
                    var certificate = new X509Certificate2(certificateData);
                    // Passing false to GetNameInfo reads the subject's name rather than the
                    // issuer's.
                    return chain.Build(certificate) && string.Equals(certificate.GetNameInfo(X509NameType.DnsName, false), _host, System.StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
