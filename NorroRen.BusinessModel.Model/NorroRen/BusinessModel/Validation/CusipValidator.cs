/*
 * Validates CUSIP strings and splits them into parts. Input is upper-cased and stripped of spaces
 * and hyphens. GetValidCusip then accepts six, eight or nine characters that have three leading
 * digits and the rest drawn from a shared character table. It appends the computed check digit to
 * eight-character input and requires a matching one on nine-character input. The other public
 * members build on GetValidCusip or CheckDigit.
 */
using System.Collections;

namespace NorroRen.BusinessModel.Validation
{
    public class CusipValidator
    {
        /// <summary>
        /// Character values: '0'-'9' are 0-9, 'A'-'Z' are 10-35, '*' is 36, '@' is 37 and '#' is
        /// 38; the table is filled once by the static constructor.
        /// </summary>
        private static readonly Hashtable _charList;
        private readonly string _cusip;
        private char _checkDigit;
        /// <summary>
        /// Whether six- and eight-character input count as valid; the one-argument constructor sets
        /// both to true.
        /// </summary>
        private readonly bool _cusip6Valid;
        private readonly bool _cusip8Valid;

        static CusipValidator()
        {
            _charList = new Hashtable();
            PopulateCharList();
        }

        private static void PopulateCharList()
        {
            char[] chars = new char[]
                               {
                                   '0', '1', '2', '3', '4', '5', '6',
                                   '7', '8', '9', 'A', 'B', 'C',
                                   'D', 'E', 'F', 'G', 'H', 'I',
                                   'J', 'K', 'L', 'M', 'N', 'O',
                                   'P', 'Q', 'R', 'S', 'T', 'U',
                                   'V', 'W', 'X', 'Y', 'Z', '*',
                                   '@', '#'
                               };
            int i = 0;

            foreach (char c in chars)
            {
                _charList.Add(c, i);
                i++;
            }
        }

        public CusipValidator(string cusip) : this(cusip, true, true)
        {
        }

        public CusipValidator(string cusip, bool cusip6Valid, bool cusip8Valid = true)
        {
            // Null becomes empty, so GetValidCusip returns null instead of throwing; for example,
            // " 123-45678 " becomes "12345678".
            _cusip = cusip != null ? StripCharactersFromCusip(cusip.ToUpper()) : string.Empty;
            _cusip6Valid = cusip6Valid;
            _cusip8Valid = cusip8Valid;
        }

        public string GetValidCusip()
        {
            string validCusip = null;

            if (string.IsNullOrEmpty(_cusip)) return validCusip;

            // Eight-character input comes back with nine characters, e.g. "12345678" becomes
            // "123456782"; any other length, such as 7, falls through to null.
            if (_cusip.Length == 6 && _cusip6Valid && ValidateFirstSixOrEight())
            {
                validCusip = _cusip;
            }
            else if (_cusip.Length == 8 && ValidateFirstSixOrEight() && _cusip8Valid)
            {
                validCusip = _cusip + CheckDigit;
            }
            else if (_cusip.Length == 9 && ValidateFirstSixOrEight() && ValidateLastDigit())
            {
                validCusip = _cusip;
            }

            return validCusip;
        }

        public bool IsValid()
        {
            return GetValidCusip() != null;
        }

        public bool ValidateFirstSixOrEight()
        {
            int upperBoundary;
            // For nine characters, this also checks the ninth character against the table.
            if (_cusip.Length == 6 || _cusip.Length == 8 || _cusip.Length == 9)
            {
                upperBoundary = _cusip.Length;
            }
            else
            {
                return false;
            }

            for (int i = 0; i < 3; i++)
            {
                if (!IsNumeric(_cusip[i]))
                {
                    return false;
                }
            }

            for (int j = 3; j < upperBoundary; j++)
            {
                if (!IsAlphanumericPlusSymbols(_cusip[j]))
                {
                    return false;
                }
            }

            return true;
        }
        
        private static bool IsAlphanumericPlusSymbols(char c)
        {
            return _charList.ContainsKey(c);
        }

        private static bool IsNumeric(char c)
        {
            return c >= '0' && c <= '9';
        }

        public bool ValidateLastDigit()
        {
            // Lengths other than 9 pass, so pair this with a length test.
            return _cusip.Length != 9 || CheckDigit == _cusip[8];
        }

        /// <summary>
        /// Sums decimal digits, e.g. 16 gives 7; digit characters map to themselves in the table.
        /// </summary>
        private static int SumOfDigits(int value)
        {
            string str = value.ToString();
            int total = 0;
            for (int i = 0; i < str.Length; i++)
            {
                int parseInt = int.Parse(_charList[str[i]].ToString());
                total += parseInt;
            }
            return total;
        }

        public char CheckDigit
        {
            get
            {
                // Requires at least eight characters, each in the table; otherwise indexing or
                // unboxing throws.
                int total = 0;
                for (int i = 1; i < 9; i++)
                {
                    int val = (int)_charList[_cusip[i - 1]];
                    // Positions 2, 4, 6 and 8 are doubled, and values over 9 become their digit
                    // sum, so a doubled 'A' (20) adds 2.
                    if (i % 2 == 0)
                    {
                        val = val * 2;
                    }

                    if (val > 9)
                    {
                        val = SumOfDigits(val);
                    }
                    total = total + val;
                }
                string tot = total.ToString();
                char lastOne = tot[tot.Length - 1];
                // Yields (10 - total mod 10) mod 10. For "12345678" the terms are 1, 4, 3, 8, 5,
                // 3, 7 and 7, giving a total of 38, so the digit is 10 - 8 = 2.
                if (lastOne == '0')
                {
                    _checkDigit = lastOne;
                }
                else
                {
                    int checkDigit = 10 - int.Parse("" + lastOne);
                    _checkDigit = checkDigit.ToString()[0];
                }

                return _checkDigit;
            }
        }

        public string GetCusip6()
        {
            string validCusip = GetValidCusip();

            // Valid values are 6 or 9 characters long, so this returns their first six.
            return validCusip != null && validCusip.Length >= 6 ? validCusip.Substring(0, 6) : null;
        }

        public string GetCusipIssue()
        {
            // Characters seven and eight, e.g. "78" from "123456782"; eight-character input also
            // qualifies because IsValidCusip9 appends a check digit.
            return IsValidCusip9(_cusip) ? _cusip.Substring(6, 2) : null;
        }

        private static string StripCharactersFromCusip(string cusip)
        {
            cusip = cusip.Replace(" ", "");
            cusip = cusip.Replace("-", "");

            return cusip;
        }

        public static bool IsValidCusip9(string cusip9, bool cusip8Valid = true)
        {
            // Refuses six-character input, and accepts eight-character input only when cusip8Valid
            // is true.
            CusipValidator validator = new CusipValidator(cusip9, false, cusip8Valid);
            return validator.IsValid() && validator.GetValidCusip().Length == 9;
        }
    }
}
