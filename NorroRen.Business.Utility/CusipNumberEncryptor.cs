namespace NorroRen.Business.Utility
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    using Emma.Config;

    /// <summary>
    /// Class CusipNumberEncryptor.
    /// </summary>
    public static class CusipNumberEncryptor
    {
        /// <summary>
        /// Encrypts the cusip.
        /// </summary>
        /// <param name="cusip">The <i>CUSIP</i>.</param>
        /// <returns>System.String.</returns>
        public static string EncryptCusip(this string cusip)
        {
            // Every encrypted CUSIP starts with "A". DecryptCusip relies on that prefix to tell
            // encrypted values from plain ones.
            var seed = new StringBuilder("A");

            // Output is "A" followed by uppercase hex, two characters per cipher byte. A
            // 9-character CUSIP pads to one 16-byte block, giving 33 characters.
            return EncryptText(cusip, seed, true);
        }

        /// <summary>
        /// Decrypts the cusip.
        /// </summary>
        /// <param name="cusip">The <i>CUSIP</i>.</param>
        /// <returns>System.String.</returns>
        public static string DecryptCusip(this string cusip)
        {
            if (cusip == null)
            {
                return null;
            }

            // Uppercasing lets lowercase hex and a lowercase prefix decode. A value returned
            // unchanged also comes back uppercased.
            cusip = cusip.ToUpper();

            if (!cusip.StartsWith("A"))
            {
                return cusip;
            }

            var cleanedText = cusip.Substring(1);

            // On any hex or decryption failure the uppercased input is returned rather than an
            // error.
            return DecryptText(cusip, cleanedText);
        }

        /// <summary>
        /// Encrypts the rating.
        /// </summary>
        /// <param name="text">Rating text.</param>
        /// <returns>The encrypt rating<see cref="string"/>.</returns>
        public static string EncryptRating(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // initialize per thread
            if (_random == null)
            {
                // ThreadStatic initializers run only on the first thread, so every other thread
                // starts with null here and gets its own Random.
                _random = new Random(DateTime.Now.Millisecond);

                _ratingPostfix = _random.Next(1000000);

                _useCount = 0;
            }

            // determine to change randomization
            if (_useCount >= _maxReuses)
            {
                // Each thread reuses one postfix for _maxReuses calls (1000 unless configured),
                // then draws a new one.
                _ratingPostfix = _random.Next(1000000);

                _useCount = 0;
            }

            ++_useCount;

            // The postfix is padded to six digits, e.g. "AA" with 42 gives "AA|000042". The same
            // rating therefore encrypts differently once the postfix changes.
            var concatString = string.Format("{0}|{1,6:D6}", text, _ratingPostfix);

            var seed = new StringBuilder();

            // Ratings get no prefix and keep their case, unlike CUSIPs.
            return EncryptText(concatString, seed, false);
        }

        /// <summary>
        /// Decrypts the rating.
        /// </summary>
        /// <param name="text">Encrypt text.</param>
        /// <returns>The decrypt rating text<see cref="string"/> if Encrypt text was null or empty, it returns Encrypt text.</returns>
        public static string DecryptRating(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var decryptedText = DecryptText(text, text);

            string ratingText = null;

            // Splits at the first '|', so a rating that contains '|' is cut there. Decrypted text
            // with no '|' yields null.
            var postfixSeparatorIndex = decryptedText.IndexOf("|");

            if (postfixSeparatorIndex >= 0)
            {
                ratingText = decryptedText.Substring(0, postfixSeparatorIndex);
            }

            return ratingText;
        }

        /// <summary>
        /// Encrypts the text.
        /// this is for cusip and rating
        /// </summary>
        /// <param name="cusip">Cusip.</param>
        /// <param name="seed">Seed.</param>
        /// <param name="forceUpperCase">Force upper case</param>
        /// <returns>The an encrypt text<see cref="string"/>.</returns>
        private static string EncryptText(string cusip, StringBuilder seed, bool forceUpperCase)
        {

            if (cusip == null)
            {
                return null;
            }

            using (var aesProvider = new AesManaged())
            {
                using (var transform = aesProvider.CreateEncryptor(_key, _iv))
                {
                    var bytes = Encoding.UTF8.GetBytes(forceUpperCase ? cusip.ToUpper() : cusip);

                    var encryptedBytes = transform.TransformFinalBlock(bytes, 0, bytes.Length);

                    return encryptedBytes.Aggregate(seed, (f, s) => f.AppendFormat("{0:X2}", s)).ToString();
                }
            }
        }

        /// <summary>
        /// Decrypt text.
        /// </summary>
        /// <param name="text">Encrypt text.</param>
        /// <param name="cleanedText">Decrypt text.</param>
        /// <returns>The decrypt text.</returns>
        private static string DecryptText(string text, string cleanedText)
        {
            try
            {
                // Two hex characters make one byte. An odd length makes Substring throw on the
                // last character, which lands in the catch.
                var convertedToBytes = new byte[cleanedText.Length / 2];

                var i = 0;

                var j = 0;

                while (i < cleanedText.Length)
                {
                    convertedToBytes[j] = Convert.ToByte(cleanedText.Substring(i, 2), 16);

                    i = i + 2;

                    j++;
                }

                using (var aesProvider = new AesManaged())
                {
                    using (var transform = aesProvider.CreateDecryptor(_key, _iv))
                    {
                        var decryptedBytes = transform.TransformFinalBlock(convertedToBytes, 0, convertedToBytes.Length);

                        var decryptedLongword = Encoding.UTF8.GetString(decryptedBytes);

                        return decryptedLongword;
                    }
                }
            }
            catch
            {
                // Any failure returns the fallback text unchanged rather than throwing.
                return text;
            }
        }

// ReSharper disable once InconsistentNaming
        private static readonly byte[] _key = new byte[32];

// ReSharper disable once InconsistentNaming
        private static readonly byte[] _iv = new byte[16];

        /// <summary>
        ///     The Throw Away Rating Randomization int.
        /// </summary>
        [ThreadStatic]
        private static int _ratingPostfix = 0;

        /// <summary>
        ///     The Use Count.
        /// </summary>
        [ThreadStatic]
        private static int _useCount = 0;

        /// <summary>
        ///     The Random.
        /// </summary>
        [ThreadStatic]
        private static Random _random = null;

        /// <summary>
        ///     The Number of times to use a Randomizer before randomizing a new one.
        /// </summary>
        internal static int _maxReuses = int.Parse(Configuration.Instance.Properties["EncryptorMaxPostfixReuse", false] ?? "1000");
    }
}
