namespace NorroRen.Business.Validation
{
    using System.Collections.Generic;
    using Emma.Config;

    public abstract class SearchValidatorBase
    {
        #region Properties
        /// <summary>
        /// Derived validators must set ValidationMessages before calling these helpers, because the
        /// property starts out null.
        /// </summary>
        public bool IsValid { get { return _isValid; } }
        public List<string> ValidationMessages { get; protected set; }
        protected bool _isValid = true;
        #endregion Properties

        #region Constructors
        protected SearchValidatorBase() {}
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Validates floating-point ranges
        /// </summary>
        /// <param name="criteriaElementBegin">Low end of range, nullable</param>
        /// <param name="criteriaElementEnd">High end of range, nullable</param>
        /// <param name="criteriaName">display-enabled  reference name of the search criterion</param>
        protected void ValidateFloats(string criteriaElementBegin, string criteriaElementEnd, string criteriaName)
        {
            var floatValidator = new FloatValidator();
            floatValidator.ValidateAllValues(criteriaElementBegin, criteriaElementEnd, criteriaName + " From", criteriaName + " To");
            // The AND keeps an earlier failure from being cleared by a later check that passes.
            _isValid &= floatValidator.IsValid;
            if (!floatValidator.IsValid)
            {
                foreach (var message in floatValidator.ValidationMessages)
                    ValidationMessages.Add(message);
            }
        }
        /// <summary>
        /// Validates a pair of date strings
        /// </summary>
        /// <param name="beginDate">Beginning nullable date string</param>
        /// <param name="endDate">Ending nullable date string</param>
        /// <returns>True if both dates are valid; False otherwise</returns>
        protected bool ValidateDateRange(string beginDate, string beginKey, string endDate, string endKey)
        {
            var dateValidator = new DateValidator();
            dateValidator.Validate(beginDate, beginKey, false);
            dateValidator.Validate(endDate, endKey, false);
            // Unlike ValidateFloats, this does not change _isValid; the caller has to act on the
            // return value.
            ValidationMessages.AddRange(dateValidator.ValidationMessages);
            return dateValidator.IsValid;
        }
        #endregion Methods
    }
}
