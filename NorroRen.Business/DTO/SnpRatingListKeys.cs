namespace NorroRen.Business.DTO
{
    /// <summary>
    /// S&amp;P rating list entries that SNPSecurityRatingDTO ranks first, by rating type id.
    /// </summary>
    public enum SnpRatingListKeys
    {
        LongTermIssuerCredit,
        ShortTermIssuerCredit,
        LongTermInsurerFinancialStrength,
        UnderlyingLongTermIssueRating,
        UnderlyingShortTermIssueRating,
        EnhancedLongTermIssueRating,
        EnhancementProviderRating
    }
}
