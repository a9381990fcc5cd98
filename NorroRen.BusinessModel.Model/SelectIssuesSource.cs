namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// Where an issue in a selection list came from; the values are compared with an issue's
    /// int Source (3 is a primary offering, as in SearchResultSourceType.PreSale).
    /// </summary>
    public enum SelectIssuesSource
    {
        PrimaryOffering = 3
    }
}
