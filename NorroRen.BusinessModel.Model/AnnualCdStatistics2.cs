namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// Continuing-disclosure statistics of one year; named only as a result type.
    /// </summary>
    public class AnnualCdStatistics2
    {
    }
}
