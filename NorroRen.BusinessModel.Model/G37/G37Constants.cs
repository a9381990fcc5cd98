/*
 * Names the G37 record kinds as string constants. Because they are const, their values are
 * compiled into each calling assembly, so changing one means rebuilding those callers.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37Constants
    {
        public const string Contribution = "Contribution";
        public const string Payment = "Payment";
        public const string BondBallot = "BondBallot";
        public const string IssuerBD = "IssuerBD";
        public const string IssuerMA = "IssuerMA";
        public const string BallotOffering = "BallotOffering";
        public const string Document = "Document";
        public const string Reimbursement = "Reimbursement";
    }
}
