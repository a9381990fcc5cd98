// Stand-in for the outside certificate look-up the gateway clients use: finds a certificate by
// serial number in a certificate store of this machine (null when there is none).
using System.Security.Cryptography.X509Certificates;

namespace Emma.Config
{
    public static class CertificateService
    {
        public static X509Certificate2 GetCertificate(string serialNumber, StoreName storeName = StoreName.My, StoreLocation storeLocation = StoreLocation.LocalMachine)
        {
            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                var found = store.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber ?? string.Empty, false);
                return found.Count > 0 ? found[0] : null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
