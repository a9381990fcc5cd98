/*
 * Validates quick search parameters or masthead input text and returns criteria validation errors;
 * IQuickSearchProcessor declares the same ValidateMastHeadInput signature.
 */
using NorroRen.BusinessModel.Model.Search;
using NorroRen.BusinessModel.Validation;
using System.Collections.Generic;

namespace NorroRen.Business.Domain
{
    public interface IQuickSearchValidator
    {
        List<CriteriaValidationError> Validate(QuickSearchParameters parameters);

        List<CriteriaValidationError> ValidateMastHeadInput(string searchTerms);
    }
}
