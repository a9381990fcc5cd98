// Stand-in for the outside TORROTO.Utilities library: AES encryption of short texts (the account
// cookies). The real library keys it from a certificate; this one derives its 256-bit key from
// the certificate serial number it is given. Output: Base64 of a random IV followed by the cipher text.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TORROTO.Utilities
{
    public interface IAesCertEncryptor
    {
        string Encrypt(string plainText);
        string Decrypt(string cipherText);
    }

    public class AesCertEncryptor : IAesCertEncryptor
    {
        private readonly byte[] _key;

        /// <summary>
        /// The second argument chooses a certificate store in the real library; it has no
        /// meaning here.
        /// </summary>
        public AesCertEncryptor(string certSerialNumber, bool useCurrentUserStore)
        {
            using (var sha = SHA256.Create())
            {
                _key = sha.ComputeHash(Encoding.UTF8.GetBytes(certSerialNumber));
            }
        }

        public string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string Decrypt(string cipherText)
        {
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
