namespace NorroRen.BusinessModel.Model.Ratings
{
    /// <summary>
    /// A long-term rating symbol and its value, for rating pick lists.
    /// </summary>
    public class LtRating
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
