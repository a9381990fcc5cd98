/*
 * A plain Id, Name and Desc holder implementing IG37ContributionCriteriaModel, with no behavior of
 * its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37ContributionCriteriaModel : IG37ContributionCriteriaModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
    }
}
