namespace NorroRen.BusinessModel.Model.UserManagement
{
    /// <summary>
    /// Criteria of a user search; named only by an alias.
    /// </summary>
    public class SearchCriteria
    {
    }
}
