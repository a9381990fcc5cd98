/*
 * Holds one monthly statistic row built by CdStatisticsDao. Each Is… flag compares Type
 * case-sensitively with one fixed code, so a null or lower-case Type makes every flag false.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.Business.DataAccess.DAO
{
    public class CdStatSummary2
    {
        public string CategoryDescription { get; set; }

        public string Category { get; set; }

        public string Type { get; set; }

        public int Month { get; set; }

        public int Count { get; set; }

        public int Year { get; set; }

        public bool IsFinancialType => "FINANCIAL".Equals(this.Type);

        public bool IsBankLoanType => "BANKLOAN".Equals(this.Type);

        public bool IsAbsType => "ABS".Equals(this.Type);

        [ExcludeFromCodeCoverage]
        public bool IsEventType => "EVENT".Equals(this.Type);
    }
}
