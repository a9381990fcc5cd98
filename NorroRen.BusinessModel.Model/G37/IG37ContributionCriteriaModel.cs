/*
 * Declares a three-string shape holding an identifier, a name and a description, all readable and
 * writable.
 */
#region
using System;

#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37ContributionCriteriaModel
    {
        String Id { get; set; }
        String Name { get; set; }
        String Desc { get; set; }
    }
}
