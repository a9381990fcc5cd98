using System;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// A search a MyEmma user saved under a name; Criteria holds the search's serialized form.
    /// </summary>
    public class SavedSearch
    {
        public string AccountId { get; set; }
        public string SearchName { get; set; }
        public string Criteria { get; set; }
        public DateTime CreateDate { get; set; }
        public string UpdateUser { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
