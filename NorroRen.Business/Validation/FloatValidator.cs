/*
 * Checks numeric text with float.TryParse and checks begin/end order, accumulating messages and a
 * sticky invalid flag on the instance. ValidateAllValues checks each value's format through
 * ValidateValue, then, only if the instance is still valid, parses both and compares them with
 * empty ends replaced by float limits.
 */
using System.Collections.Generic;

namespace NorroRen.Business.Validation
{
    public class FloatValidator
    {
        private readonly List<string> _validationMessages;

        private bool _isValid = true;

        public FloatValidator()
        {
            _validationMessages = new List<string>();
        }

        public void Validate(string validationTarget, string mapKey)
        {
            float parsedFloat;
            // Null and empty pass; anything float.TryParse rejects under the current culture
            // fails.
            if (validationTarget != null && (validationTarget.Length > 0 && !float.TryParse(validationTarget, out parsedFloat)))
            {
                _isValid = false;
                _validationMessages.Add(ValidationMessage(mapKey));
            }
        }

        public void ValidateValue(string floatValue, string fieldName)
        {
            // A throwaway validator decides validity using the fixed key "couponRate"; its own
            // message is discarded and replaced by one naming fieldName.
            var validator = new FloatValidator();
            validator.Validate(floatValue, "couponRate");
            _isValid &= validator.IsValid;
            if (!validator.IsValid)
            {
                _validationMessages.Add(string.Format("{0} must be a proper numeric format.", fieldName));
            }
        }

        public void ValidateRange(float begin, float end, string fieldNameBegin, string fieldNameEnd)
        {
            // Only a begin strictly greater than end fails, so equal values pass.
            if (begin > end)
            {
                _isValid = false;
                _validationMessages.Add(string.Format("{1} must be greater than {0}.", fieldNameBegin, fieldNameEnd));
            }
        }

        public void ValidateAllValues(string begin, string end,
            string fieldNameBegin, string fieldNameEnd)
        {
            ValidateValue(begin, fieldNameBegin);
            ValidateValue(end, fieldNameEnd);
            // _isValid reflects every earlier failure on this instance, not just these two values,
            // so any prior failure also skips the range check.
            if (_isValid)
            {
                // An empty begin becomes float.MinValue and an empty end float.MaxValue, so
                // one-sided ranges always pass: begin "5" with end "" compares 5 against MaxValue.
                var parsedBegin = string.IsNullOrEmpty(begin) ? float.MinValue : float.Parse(begin);
                var parsedEnd = string.IsNullOrEmpty(end) ? float.MaxValue : float.Parse(end);
                ValidateRange(parsedBegin, parsedEnd, fieldNameBegin, fieldNameEnd);
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
        }

        private static string ValidationMessage(string mapKey)
        {
            if (mapKey == null || !ValidationScreenElementMap.MapInstance.ContainsKey(mapKey))
            {
                return "Float specified in incorrect format.";
            }
            return string.Format("{0} not a correct number format.", ValidationScreenElementMap.MapInstance[mapKey]);
        }

        public List<string> ValidationMessages
        {
            get { return _validationMessages; }
        }
    }
}
