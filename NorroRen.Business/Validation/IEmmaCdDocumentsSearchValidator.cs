using System.Collections.Generic;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Validation
{
    /// <summary>
    /// Validates the date boxes of the CD documents search.
    /// </summary>
    public interface IEmmaCdDocumentsSearchValidator
    {
        bool IsValid { get; }

        List<CriteriaValidationError> ValidationMessages { get; }

        void Validate(string periodDtFrom, string periodDtTo, string postDtFrom, string postDtTo);
    }
}
