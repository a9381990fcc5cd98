/*
 * Stores a phone number as area code, prefix, suffix and optional extension strings, filled either
 * by splitting a ten-character string or from separate parts. ToString joins the first three parts
 * without separators and leaves out the extension. Its output therefore has the shape the
 * splitting constructor accepts.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class Phone
    {
        public Phone()
        {
        }

        /// <summary>
        /// Splits only a string of exactly ten characters, as 3+3+4: "6665553333" gives "666",
        /// "555" and "3333". Any other length, null or empty leaves every part null, and the
        /// characters are not checked to be digits.
        /// </summary>
        public Phone(string completePhoneNumber)
        {
            if (!string.IsNullOrEmpty(completePhoneNumber)
                && completePhoneNumber.Length == 10)
            {
                PhoneAreaCode = completePhoneNumber.Substring(0, 3);
                PhonePrefix = completePhoneNumber.Substring(3, 3);
                PhoneSuffix = completePhoneNumber.Substring(6, 4);
            }
        }

        /// <summary>
        /// (666)-555-3333
        /// </summary>
        /// <param name="phoneAreaCode">666</param>
        /// <param name="phonePrefix">555</param>
        /// <param name="phoneSuffix">3333</param>
        public Phone(string phoneAreaCode, string phonePrefix, string phoneSuffix)
        {
            PhoneAreaCode = phoneAreaCode;
            PhonePrefix = phonePrefix;
            PhoneSuffix = phoneSuffix;
        }

        /// <summary>
        /// (666)-555-3333, extension 1234
        /// </summary>
        /// <param name="phoneAreaCode">666</param>
        /// <param name="phonePrefix">555</param>
        /// <param name="phoneSuffix">3333</param>
        /// <param name="phoneExtension">1234</param>
        public Phone(string phoneAreaCode, string phonePrefix, string phoneSuffix, string phoneExtension)
        {
            PhoneAreaCode = phoneAreaCode;
            PhonePrefix = phonePrefix;
            PhoneSuffix = phoneSuffix;
            PhoneExtension = phoneExtension;
        }

        public string PhoneAreaCode { get; set; }
        public string PhonePrefix { get; set; }
        public string PhoneSuffix { get; set; }
        public string PhoneExtension { get; set; }

        /// <summary>
        /// Parts "666", "555" and "3333" with extension "1234" give "6665553333", and null parts
        /// become empty.
        /// </summary>
        public override string ToString()
        {
            return PhoneAreaCode + PhonePrefix + PhoneSuffix;
        }
    }
}
