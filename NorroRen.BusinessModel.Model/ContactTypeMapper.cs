/*
 * Converts ContactType values to uppercase codes and back again. GetStringValueForContactType maps
 * twelve members to codes, and GetEnumFromStringValue accepts those same codes in any case, so
 * each mapped value survives the round trip. Unknown input gives an empty string in one direction
 * and null in the other.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    public class ContactTypeMapper
    {
        /// <summary>
        /// A null argument and any member not listed both return string.Empty, so a caller cannot
        /// tell a missing type from an unmapped one.
        /// </summary>
        public static string GetStringValueForContactType(ContactType? type)
        {
            if (type.HasValue)
            {
                switch (type.Value)
                {
                    case ContactType.Issuer:
                        return "ISSUER";
                    case ContactType.Agent:
                        return "AGENT";
                    case ContactType.Dealer:
                        return "DEALER";
                    case ContactType.Obligor:
                        return "OBLIGOR";
                    case ContactType.Document:
                        return "DOCUMENT";
                    // Some codes differ from the member name: SecondaryMarketAgent is SMAGENT,
                    // FormalSecondaryMarketAgent is FORMALSMAGENT and MunicipalAdvisor is MA.
                    // GetEnumFromStringValue must use the same strings in lowercase.
                    case ContactType.SecondaryMarketAgent:
                        return "SMAGENT";
                    case ContactType.Submitter:
                        return "SUBMITTER";
                    case ContactType.TORROTO:
                        return "TORROTO";
                    case ContactType.FormalIssuer:
                        return "FORMALISSUER";
                    case ContactType.FormalObligor:
                        return "FORMALOBLIGOR";
                    case ContactType.FormalSecondaryMarketAgent:
                        return "FORMALSMAGENT";
                    case ContactType.MunicipalAdvisor:
                        return "MA";
                    default:
                        return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Lowercases the input with ToLower and matches it against lowercase codes, so "Issuer",
        /// "ISSUER" and "issuer" all give Issuer. Unmatched text gives null, and a null argument
        /// throws because ToLower is called on it.
        /// </summary>
        public static ContactType? GetEnumFromStringValue(string typeString)
        {
            switch (typeString.ToLower())
            {
                case "issuer":
                    return ContactType.Issuer;
                case "agent":
                    return ContactType.Agent;
                case "dealer":
                    return ContactType.Dealer;
                case "obligor":
                    return ContactType.Obligor;
                case "document":
                    return ContactType.Document;
                case "smagent":
                    return ContactType.SecondaryMarketAgent;
                case "submitter":
                    return ContactType.Submitter;
                case "torroto":
                    return ContactType.TORROTO;
                case "formalissuer":
                    return ContactType.FormalIssuer;
                case "formalobligor":
                    return ContactType.FormalObligor;
                case "formalsmagent":
                    return ContactType.FormalSecondaryMarketAgent;
                case "ma":
                    return ContactType.MunicipalAdvisor;
                default:
                    return null;
            }
        }
    }
}
