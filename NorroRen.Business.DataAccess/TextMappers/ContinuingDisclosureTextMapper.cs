/*
 * Converts continuing disclosure enums to and from stored text codes, and builds display text,
 * document names and search option lists from disclosure data. All members are static. The only
 * shared state is SubTypeLookup, a dictionary built on the first call that parses a sub-type code.
 * MapDateStringFromDisclosureDataToStringValue turns the period type and dates of one
 * ContinuingDisclosureData into a trailing phrase. The list, short-string and document-name
 * builders append that phrase after a type or sub-type label. Several methods come in enum-to-code
 * and code-to-enum pairs, so a code added to one side must also be added to its partner for values
 * to round-trip.
 */
using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorroRen.Business.DataAccess.TextMappers
{
    public class ContinuingDisclosureTextMapper
    {
        /// <summary>
        /// Fallback text that MapDisclosureOptionsToStringValue returns when the option list is
        /// empty or the type is Undisclosed.
        /// </summary>
        public const string NON_INDEXED_LONG_MESSAGE = "No indexing information provided - document will be publicly displayed as an unindexed submission";

        /// <summary>
        /// Fallback name that MapCDDocumentName returns under the same empty-or-Undisclosed
        /// condition.
        /// </summary>
        public const string NON_INDEXED_SHORT_MESSAGE = "Unindexed Continuing Disclosure";

        public const string SHOW_ALL_CD_TYPES = "Show All Document Filings";

        public const string SHOW_ALL_CD_CATEGORIES = "Show All Categories";
        public const string SHOW_ALL_SECURITY_TYPES = "Show All Security Types";

        /// <summary>
        /// Text and code pairs that GetFRCategoriesForSearch puts into its list, with each text as
        /// the key and its code as the value.
        /// </summary>
        public const string FR_RAPID_ANNUAL_FILER_TEXT = "Timing of Annual Financial Filing";
        public const string FR_RAPID_ANNUAL_FILER_CODE = "RAPID";
        public const string FR_GAAP_FINANCIAL_TEXT = "GAAP Financial Statements";
        public const string FR_GAAP_FINANCIAL_CODE = "GAAP";

        /// <summary>
        /// Converts a sub-type to its stored code. Most codes mirror the member name, but several
        /// do not: PeriodicOther becomes OTHER_ANNUAL, MergerAcquisition becomes CONSOLIDATION, and
        /// ChangeFiscalYear becomes YEAR_TIMING_CHANGE. Any member without a case, such as
        /// CategoryUnreported, returns null. SubTypeLookup holds the reverse of this table, so the
        /// two must change together.
        /// </summary>
        public static string MapEnumValueToDatabaseString(ContinuingDisclosureSubType disclosureSubType)
        {
            switch (disclosureSubType)
            {
                case ContinuingDisclosureSubType.Adverse_Tax_Opinion:
                    return "ADVERSE_TAX_OPINION";
                case ContinuingDisclosureSubType.Annual:
                    return "ANNUAL";
                case ContinuingDisclosureSubType.Audited:
                    return "AUDITED";
                case ContinuingDisclosureSubType.Bond_Call:
                    return "BOND_CALL";
                case ContinuingDisclosureSubType.Credit_Enhancement_Draw:
                    return "CREDIT_ENHANCE_DRAW";
                case ContinuingDisclosureSubType.Debt_Service_Reserve_Draw:
                    return "DEBT_SVC_RSRV_DRAW";
                case ContinuingDisclosureSubType.Defeasance:
                    return "DEFEASANCE";
                case ContinuingDisclosureSubType.Disclosure_Failure:
                    return "DISCLOSURE_FAILURE";
                case ContinuingDisclosureSubType.Nonpayment_Default:
                    return "NONPAYMENT_DEFAULT";
                case ContinuingDisclosureSubType.PeriodicOther:
                    return "OTHER_ANNUAL";
                case ContinuingDisclosureSubType.OtherEvent:
                    return "OTHER_EVENT";
                case ContinuingDisclosureSubType.PI_Delinquency:
                    return "PI_DELINQUENCY";
                case ContinuingDisclosureSubType.Amendment:
                    return "AMENDMENT";
                case ContinuingDisclosureSubType.ObligatedPerson:
                    return "OBLIGATED_PERSON";
                case ContinuingDisclosureSubType.InvestorNotice:
                    return "INVESTOR_NOTICE";
                case ContinuingDisclosureSubType.IRSCommunication:
                    return "IRS_COMMUNICATION";
                case ContinuingDisclosureSubType.Bid:
                    return "BID";
                case ContinuingDisclosureSubType.Capital:
                    return "CAPITAL";
                case ContinuingDisclosureSubType.Litigation:
                    return "LITIGATION";
                case ContinuingDisclosureSubType.PartyChangeTender:
                    return "TENDER_CHANGE";
                case ContinuingDisclosureSubType.PartyChange:
                    return "PARTY_CHANGE";
                case ContinuingDisclosureSubType.Merger:
                    return "MERGER";
                case ContinuingDisclosureSubType.Derivative:
                    return "DERIVATIVE";
                case ContinuingDisclosureSubType.TrusteeChange:
                    return "TRUSTEE_CHANGE";
                case ContinuingDisclosureSubType.Quarterly:
                    return "QUARTERLY";
                case ContinuingDisclosureSubType.Rating_Change:
                    return "RATING_CHANGE";
                case ContinuingDisclosureSubType.TenderOffer:
                    return "TENDER_OFFER";
                case ContinuingDisclosureSubType.MergerAcquisition:
                    return "CONSOLIDATION";
                case ContinuingDisclosureSubType.Bankruptcy:
                    return "BANKRUPTCY";
                case ContinuingDisclosureSubType.FailureToProvideEventFilingInformation:
                    return "EVENT_FAILURE";
                case ContinuingDisclosureSubType.Release_Substitution_Or_Sale:
                    return "RELEASE_OF_PROPERTY";
                case ContinuingDisclosureSubType.Rights_Modification:
                    return "RIGHTS_MODIFICATIONS";
                case ContinuingDisclosureSubType.Substitution:
                    return "SUBSTITUTION";
                case ContinuingDisclosureSubType.ChangeFiscalYear:
                    return "YEAR_TIMING_CHANGE";
                case ContinuingDisclosureSubType.ChangeAccountingStandard:
                    return "ACCT_STANDARD_CHANGE";
                case ContinuingDisclosureSubType.Interim:
                    return "INTERIM";
                case ContinuingDisclosureSubType.Budget:
                    return "BUDGET";
                case ContinuingDisclosureSubType.InvestmentPolicy:
                    return "POLICY";
                case ContinuingDisclosureSubType.MaterialProvided:
                    return "MATERIAL_PROVIDED";
                case ContinuingDisclosureSubType.ConsultantReports:
                    return "CONSULTANT_REPORTS";
                case ContinuingDisclosureSubType.InitialAbs:
                    return "INITIAL_ABS";
                case ContinuingDisclosureSubType.QuarterlyAbs:
                    return "QUARTERLY_ABS";
                case ContinuingDisclosureSubType.AnnualAbs:
                    return "ANNUAL_ABS";
                case ContinuingDisclosureSubType.OtherAbs:
                    return "OTHER_ABS";
                case ContinuingDisclosureSubType.BankLoan:
                    return "BANK_LOAN";
                case ContinuingDisclosureSubType.FinObligIncurrence:
                    return "FIN_OBLIG_INCURRENCE";
                case ContinuingDisclosureSubType.FinObligDiff:
                    return "FIN_OBLIG_DIFF";
                case ContinuingDisclosureSubType.BankLoanPre:
                    return "BANK_LOAN_PRE";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Stored code for a period type. MapDatabaseValueToPeriodEnumValue and
        /// MapDatabaseTextToPeriodType read these same five codes back.
        /// </summary>
        public static string MapPeriodEnumValueToDatabaseValue(ContinuingDisclosurePeriodType periodType)
        {
            switch (periodType)
            {
                case ContinuingDisclosurePeriodType.monthBeginning:
                    return "MONTH_BEGIN";
                case ContinuingDisclosurePeriodType.yearEnded:
                    return "YEAR_END";
                case ContinuingDisclosurePeriodType.quarterly:
                    return "QUARTERLY";
                case ContinuingDisclosurePeriodType.asOf:
                    return "AS_OF";
                case ContinuingDisclosurePeriodType.otherPeriodBeginning:
                    return "OTHER_PERIOD_BEGIN";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the noun that goes into the phrase " for the {0} ended". For example, yearEnded
        /// gives "year" and quarterly gives "quarter". The argument is read through .Value, so a
        /// null argument throws InvalidOperationException instead of reaching the default branch.
        /// </summary>
        public static string MapPeriodEnumValueToStringValue(ContinuingDisclosurePeriodType? periodType)
        {
            switch (periodType.Value)
            {
                case ContinuingDisclosurePeriodType.monthBeginning:
                    return "month beginning";
                case ContinuingDisclosurePeriodType.yearEnded:
                    return "year";
                case ContinuingDisclosurePeriodType.quarterly:
                    return "quarter";
                case ContinuingDisclosurePeriodType.asOf:
                    return "as of";
                case ContinuingDisclosurePeriodType.otherPeriodBeginning:
                    return "other period beginning";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Nullable parse of a period code. An unknown code or a null code returns null.
        /// MapDatabaseTextToPeriodType takes the same input but returns otherPeriodBeginning
        /// instead, so callers choose between the two by how they need unknown codes handled.
        /// </summary>
        public static ContinuingDisclosurePeriodType? MapDatabaseValueToPeriodEnumValue(string databaseValue)
        {
            switch (databaseValue)
            {
                case "MONTH_BEGIN":
                    return ContinuingDisclosurePeriodType.monthBeginning;
                case "YEAR_END":
                    return ContinuingDisclosurePeriodType.yearEnded;
                case "QUARTERLY":
                    return ContinuingDisclosurePeriodType.quarterly;
                case "AS_OF":
                    return ContinuingDisclosurePeriodType.asOf;
                case "OTHER_PERIOD_BEGIN":
                    return ContinuingDisclosurePeriodType.otherPeriodBeginning;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Upper-case label for a disclosure type. MapDisclosureTypeToFileNameValue returns the
        /// same wording in title case for document names. Values without a case return null.
        /// </summary>
        public static string MapDisclosureTypeToStringValue(ContinuingDisclosureType cdType)
        {
            switch (cdType)
            {
                case ContinuingDisclosureType.Annual:
                    return "FINANCIAL/OPERATING FILING";
                case ContinuingDisclosureType.Event:
                    return "EVENT FILING";
                case ContinuingDisclosureType.Undisclosed:
                    return "DISCLOSURE TYPE OR CATEGORY NOT REPORTED";
                case ContinuingDisclosureType.ABS:
                    return "ASSET-BACKED SECURITIES FILING";
                case ContinuingDisclosureType.BANKLOAN:
                    return "BANK LOAN/ALTERNATIVE FINANCING FILING";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Title-case form of the type labels, used by MapCDDocumentName as the start of a document
        /// name.
        /// </summary>
        public static string MapDisclosureTypeToFileNameValue(ContinuingDisclosureType cdType)
        {
            switch (cdType)
            {
                case ContinuingDisclosureType.Annual:
                    return "Financial Operating Filing";
                case ContinuingDisclosureType.Event:
                    return "Event Filing";
                case ContinuingDisclosureType.Undisclosed:
                    return "Disclosure type or category not reported";
                case ContinuingDisclosureType.ABS:
                    return "Asset-Backed Securities Filing";
                case ContinuingDisclosureType.BANKLOAN:
                    return "Bank Loan/Alternative Financing Filing";
                default:
                    return null;
            }
        }

        ///<summary>
        ///The return string is ready to use to display 
        ///</summary>
        public static string MapDisclosureOptionsToStringValue(ContinuingDisclosureType currentDisclosureType, List<ContinuingDisclosureData> disclosureDataList, bool includeAllSubTypes)
        {
            // The list is read before anything is appended, so a null disclosureDataList throws
            // NullReferenceException rather than producing the fallback message.
            StringBuilder disclosureDescription = new StringBuilder();
            if (disclosureDataList.Count > 0 && currentDisclosureType != ContinuingDisclosureType.Undisclosed)
            {
                // Full mode writes one line per option. Short mode describes only the first option
                // and marks any further options with an ellipsis.
                if (includeAllSubTypes == true)
                {
                    string subDesc;
                    foreach (ContinuingDisclosureData disclosureData in disclosureDataList)
                    {
                        // OtherText is prefixed with ": " only when it is present, so an entry
                        // without it has no dangling colon.
                        subDesc = string.IsNullOrEmpty(disclosureData.OtherText) ? string.Empty : string.Format(": {0}", disclosureData.OtherText);
                        // AppendLine ends every entry with a newline, including the last one. For
                        // example, an entry "Audited" with yearEnded ending 06/30/2021 gives
                        // "Audited for the year ended 06/30/2021" followed by a newline.
                        disclosureDescription.AppendLine(string.Format("{0}{1}{2}", disclosureData.DisclosureSubTypeText, subDesc, MapDateStringFromDisclosureDataToStringValue(disclosureData)));
                    }
                }
                else
                {
                    disclosureDescription.Append(disclosureDataList[0].DisclosureSubTypeText);
                    // The marker is added only when there are more options. For example, two
                    // options whose first is "Audited", with yearEnded ending 06/30/2021, give
                    // "Audited...  for the year ended 06/30/2021". The doubled space comes from
                    // "... " followed by the date phrase's own leading space.
                    if (disclosureDataList.Count > 1)
                    {
                        disclosureDescription.Append("... ");
                    }

                    // The date phrase always comes from the first option, even when later options
                    // have different periods.
                    disclosureDescription.Append(MapDateStringFromDisclosureDataToStringValue(disclosureDataList[0]));
                }
            }
            else
            {
                disclosureDescription.Append(NON_INDEXED_LONG_MESSAGE);
            }

            return disclosureDescription.ToString();
        }

        ///<summary>
        ///The return string is ready to use to display
        ///</summary>
        public static string MapStringValueFromDisclosureData(ContinuingDisclosureData disclosureData)
        {
            // Builds the OtherText and date suffix that follows a sub-type label. For example,
            // OtherText "Series A" with yearEnded ending 12/31/2021 gives ": Series A, for the
            // year ended 12/31/2021". When no date is set, the trailing comma remains: ": Series
            // A,".
            StringBuilder dateString = new StringBuilder();
            if (!string.IsNullOrEmpty(disclosureData.OtherText))
            {
                dateString.Append(string.Format(": {0},", disclosureData.OtherText));
            }

            dateString.Append(MapDateStringFromDisclosureDataToStringValue(disclosureData));
            return dateString.ToString();
        }

        /// <summary>
        /// Every non-empty result starts with a space so it can be appended straight after a label.
        /// Dates use the MM/dd/yyyy pattern, in which "/" becomes the current culture's date
        /// separator. An empty string means no date is known.
        /// </summary>
        public static string MapDateStringFromDisclosureDataToStringValue(ContinuingDisclosureData disclosureData)
        {
            // The period type takes priority. AsOfDate and DatedDate are consulted only when no
            // period type is set.
            if (disclosureData.PeriodType != null)
            {
                switch (disclosureData.PeriodType)
                {
                    // Year and quarter share one phrase, with the noun taken from
                    // MapPeriodEnumValueToStringValue. For example, quarterly ending 03/31/2022
                    // gives " for the quarter ended 03/31/2022". EndDate must have a value, or
                    // .Value throws InvalidOperationException.
                    case ContinuingDisclosurePeriodType.yearEnded:
                    case ContinuingDisclosurePeriodType.quarterly:
                        return string.Format(" for the {0} ended {1:MM/dd/yyyy}", MapPeriodEnumValueToStringValue(disclosureData.PeriodType), disclosureData.EndDate.Value);
                    case ContinuingDisclosurePeriodType.monthBeginning:
                        return string.Format(" for the month beginning {0:MM/dd/yyyy}", disclosureData.BeginDate.Value);
                    case ContinuingDisclosurePeriodType.otherPeriodBeginning:
                        // Both BeginDate and EndDate must be set for this branch. For example,
                        // 01/01/2022 and 06/30/2022 give " for the period from 01/01/2022 to
                        // 06/30/2022".
                        return string.Format(" for the period from {0:MM/dd/yyyy} to {1:MM/dd/yyyy}", disclosureData.BeginDate.Value, disclosureData.EndDate.Value);
                    default:
                        // Handles asOf and any period value not listed above. AsOfDate must then
                        // be set, or .Value throws.
                        return string.Format(" as of {0:MM/dd/yyyy}", disclosureData.AsOfDate.Value);
                }
            }
            else if (disclosureData.AsOfDate != null)
            {
                return string.Format(" as of {0:MM/dd/yyyy}", disclosureData.AsOfDate.Value);
            }
            else if (disclosureData.DatedDate != null)
            {
                return string.Format(" dated {0:MM/dd/yyyy}", disclosureData.DatedDate.Value);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Picks the same date that the text phrase is built from, so the date shown and the date
        /// returned agree. Two differences apply: otherPeriodBeginning returns only EndDate, and
        /// the period branches return the nullable field directly, so a missing date yields null
        /// here instead of throwing. With no period and no dates, the result is null.
        /// </summary>
        public static DateTime? MapDisclosureDataToPeriodDate(ContinuingDisclosureData disclosureData)
        {
            if (disclosureData.PeriodType != null)
            {
                switch (disclosureData.PeriodType)
                {
                    case ContinuingDisclosurePeriodType.yearEnded:
                    case ContinuingDisclosurePeriodType.quarterly:
                    case ContinuingDisclosurePeriodType.otherPeriodBeginning:
                        return disclosureData.EndDate;
                    case ContinuingDisclosurePeriodType.monthBeginning:
                        return disclosureData.BeginDate;
                    default:
                        return disclosureData.AsOfDate;
                }
            }
            else if (disclosureData.AsOfDate != null)
            {
                return disclosureData.AsOfDate.Value;
            }
            else if (disclosureData.DatedDate != null)
            {
                return disclosureData.DatedDate.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reverse of MapDisclosureTypeEnumToDatabaseTextCodeForEnum. "UNDISCLOSED", null and any
        /// unrecognised code all fall to Undisclosed, so Undisclosed round-trips through
        /// "UNDISCLOSED".
        /// </summary>
        public static ContinuingDisclosureType MapDatabaseTextToDisclosureType(string disclosureText)
        {
            switch (disclosureText)
            {
                case "FINANCIAL":
                    return ContinuingDisclosureType.Annual;
                case "EVENT":
                    return ContinuingDisclosureType.Event;
                case "ABS":
                    return ContinuingDisclosureType.ABS;
                case "BANKLOAN":
                    return ContinuingDisclosureType.BANKLOAN;
                default:
                    return ContinuingDisclosureType.Undisclosed;
            }
        }

        /// <summary>
        /// Non-nullable counterpart of MapDatabaseValueToPeriodEnumValue. An unknown or null code
        /// is treated as otherPeriodBeginning. Formatting that value later requires both BeginDate
        /// and EndDate.
        /// </summary>
        public static ContinuingDisclosurePeriodType MapDatabaseTextToPeriodType(string periodText)
        {
            switch (periodText)
            {
                case "MONTH_BEGIN":
                    return ContinuingDisclosurePeriodType.monthBeginning;
                case "YEAR_END":
                    return ContinuingDisclosurePeriodType.yearEnded;
                case "QUARTERLY":
                    return ContinuingDisclosurePeriodType.quarterly;
                case "OTHER_PERIOD_BEGIN":
                    return ContinuingDisclosurePeriodType.otherPeriodBeginning;
                case "AS_OF":
                    return ContinuingDisclosurePeriodType.asOf;
                default:
                    return ContinuingDisclosurePeriodType.otherPeriodBeginning;
            }
        }

        /// <summary>
        /// Null until the first MapDatabaseTextToDisclosureSubType call, which fills it through
        /// LoadSubTypeLookup. After that it is reused for the life of the process.
        /// </summary>
        private static Dictionary<string, ContinuingDisclosureSubType> SubTypeLookup;
        private static void LoadSubTypeLookup()
        {
            // Each code returned by MapEnumValueToDatabaseString appears here as a key mapping
            // back to the same member. Keys must be unique, because a repeated key in a collection
            // initializer throws ArgumentException when the dictionary is built.
            SubTypeLookup = new Dictionary<string, ContinuingDisclosureSubType>() {
                { "ANNUAL" , ContinuingDisclosureSubType.Annual },
                { "AUDITED" , ContinuingDisclosureSubType.Audited },
                { "DISCLOSURE_FAILURE" , ContinuingDisclosureSubType.Disclosure_Failure },
                { "QUARTERLY" , ContinuingDisclosureSubType.Quarterly },
                { "OTHER_ANNUAL" , ContinuingDisclosureSubType.PeriodicOther },
                { "PI_DELINQUENCY" , ContinuingDisclosureSubType.PI_Delinquency },
                { "NONPAYMENT_DEFAULT" , ContinuingDisclosureSubType.Nonpayment_Default },
                { "DEBT_SVC_RSRV_DRAW" , ContinuingDisclosureSubType.Debt_Service_Reserve_Draw },
                { "CREDIT_ENHANCE_DRAW" , ContinuingDisclosureSubType.Credit_Enhancement_Draw },
                { "SUBSTITUTION" , ContinuingDisclosureSubType.Substitution },
                { "ADVERSE_TAX_OPINION" , ContinuingDisclosureSubType.Adverse_Tax_Opinion },
                { "RIGHTS_MODIFICATIONS" , ContinuingDisclosureSubType.Rights_Modification },
                { "BOND_CALL" , ContinuingDisclosureSubType.Bond_Call },
                { "DEFEASANCE" , ContinuingDisclosureSubType.Defeasance },
                { "RELEASE_OF_PROPERTY" , ContinuingDisclosureSubType.Release_Substitution_Or_Sale },
                { "RATING_CHANGE" , ContinuingDisclosureSubType.Rating_Change },
                { "EVENT_FAILURE" , ContinuingDisclosureSubType.FailureToProvideEventFilingInformation },
                { "OTHER_EVENT" , ContinuingDisclosureSubType.OtherEvent },
                { "YEAR_TIMING_CHANGE" , ContinuingDisclosureSubType.ChangeFiscalYear },
                { "ACCT_STANDARD_CHANGE" , ContinuingDisclosureSubType.ChangeAccountingStandard },
                { "INTERIM" , ContinuingDisclosureSubType.Interim },
                { "BUDGET" , ContinuingDisclosureSubType.Budget },
                { "POLICY" , ContinuingDisclosureSubType.InvestmentPolicy },
                { "MATERIAL_PROVIDED" , ContinuingDisclosureSubType.MaterialProvided },
                { "CONSULTANT_REPORTS" , ContinuingDisclosureSubType.ConsultantReports },
                { "AMENDMENT" , ContinuingDisclosureSubType.Amendment },
                { "OBLIGATED_PERSON" , ContinuingDisclosureSubType.ObligatedPerson },
                { "INVESTOR_NOTICE" , ContinuingDisclosureSubType.InvestorNotice },
                { "IRS_COMMUNICATION" , ContinuingDisclosureSubType.IRSCommunication },
                { "TENDER_OFFER" , ContinuingDisclosureSubType.TenderOffer },
                { "BID" , ContinuingDisclosureSubType.Bid },
                { "CAPITAL" , ContinuingDisclosureSubType.Capital },
                { "LITIGATION" , ContinuingDisclosureSubType.Litigation },
                { "MERGER" , ContinuingDisclosureSubType.Merger },
                { "CONSOLIDATION" , ContinuingDisclosureSubType.MergerAcquisition },
                { "PARTY_CHANGE" , ContinuingDisclosureSubType.PartyChange },
                { "TENDER_CHANGE" , ContinuingDisclosureSubType.PartyChangeTender },
                { "DERIVATIVE" , ContinuingDisclosureSubType.Derivative },
                { "BANKRUPTCY" , ContinuingDisclosureSubType.Bankruptcy },
                { "TRUSTEE_CHANGE" , ContinuingDisclosureSubType.TrusteeChange },
                { "INITIAL_ABS" , ContinuingDisclosureSubType.InitialAbs },
                { "QUARTERLY_ABS" , ContinuingDisclosureSubType.QuarterlyAbs },
                { "ANNUAL_ABS" , ContinuingDisclosureSubType.AnnualAbs },
                { "OTHER_ABS" , ContinuingDisclosureSubType.OtherAbs },
                { "BANK_LOAN" , ContinuingDisclosureSubType.BankLoan },
                { "FIN_OBLIG_INCURRENCE" , ContinuingDisclosureSubType.FinObligIncurrence },
                { "FIN_OBLIG_DIFF" , ContinuingDisclosureSubType.FinObligDiff },
                { "BANK_LOAN_PRE" , ContinuingDisclosureSubType.BankLoanPre }
            };
        }

        /// <summary>
        /// The lookup table is built on first use. Codes must match exactly and are case-sensitive.
        /// An unknown code returns CategoryUnreported. A null code makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public static ContinuingDisclosureSubType MapDatabaseTextToDisclosureSubType(string subTypeText)
        {
            if (SubTypeLookup == null)
            {
                LoadSubTypeLookup();
            }

            // Looks the key up twice, once for ContainsKey and once for the indexer.
            if (SubTypeLookup.ContainsKey(subTypeText))
                return SubTypeLookup[subTypeText];
            else
                return ContinuingDisclosureSubType.CategoryUnreported;
        }

        ///<summary>
        ///Map the database code to the nicer text and return the string ready to display
        ///</summary>
        public static string MapDatabaseTextToShortString(string disclosureSubTypes, Dictionary<string, SortedList<string, string>> disclosureCategoryMap)
        {
            // Searches every category's list for an entry whose value equals the code and returns
            // that entry's key as the display text. The outer dictionary is walked in its
            // enumeration order and each SortedList in key order, so when a code appears under
            // several categories, the first match found wins.
            foreach (var disclosureEntry in disclosureCategoryMap)
            {
                foreach (var subTypeCategory in disclosureEntry.Value)
                {
                    if (subTypeCategory.Value == disclosureSubTypes)
                    {
                        return subTypeCategory.Key;
                    }
                }
            }

            // Text returned when no category lists the code.
            // MapDisclosureCategoryCodeToShortString stores it unchanged for each unmatched code.
            return "&lt;Disclosure category not reported&gt";
        }

        /// <summary>
        /// Stored code for a disclosure type. Undisclosed and any value without a case become
        /// "UNDISCLOSED".
        /// </summary>
        public static string MapDisclosureTypeEnumToDatabaseTextCodeForEnum(ContinuingDisclosureType disclosureType)
        {
            switch (disclosureType)
            {
                case ContinuingDisclosureType.Annual:
                    return "FINANCIAL";
                case ContinuingDisclosureType.Event:
                    return "EVENT";
                case ContinuingDisclosureType.ABS:
                    return "ABS";
                case ContinuingDisclosureType.BANKLOAN:
                    return "BANKLOAN";
                default:
                    return "UNDISCLOSED";
            }
        }

        /// <summary>
        /// Builds a one-line summary of a single disclosure. Bank loans and the two
        /// financial-obligation sub-types have their own formats. Every other sub-type gets its
        /// short text, then the OtherText and date suffix, then any category rule-change disclaimer
        /// for the current time.
        /// </summary>
        public static string MapDisclosureDataToShortStringAndPeriod(ContinuingDisclosureData data)
        {
            if (data.DisclosureSubType == ContinuingDisclosureSubType.BankLoan)
                return string.Format("Bank Loan Disclosure for {0}{1}", data.OtherText, MapDateStringFromDisclosureDataToStringValue(data));

            if (data.DisclosureSubType == ContinuingDisclosureSubType.FinObligIncurrence || data.DisclosureSubType == ContinuingDisclosureSubType.FinObligDiff)
                return FormatFinOblig(data);

            // The disclaimer is computed for DateTime.Now and is preceded by one space only when
            // it is non-empty, so the result can vary with the time it is built.
            return string.Format("{0}{1}{2}", data.DisclosureSubTypeShortText, MapStringValueFromDisclosureData(data), (!string.IsNullOrEmpty(data.CategoryRuleChangeDisclaimer(DateTime.Now)) ? " " + data.CategoryRuleChangeDisclaimer(DateTime.Now) : string.Empty));
        }

        /// <summary>
        /// Builds the financial-obligation summary. The short text comes first, then ": OtherText",
        /// then the first subcategory's type description. Each subcategory description follows,
        /// then the date phrase and the disclaimer.
        /// </summary>
        public static string FormatFinOblig(ContinuingDisclosureData data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(data.DisclosureSubTypeShortText);

            if (!string.IsNullOrEmpty(data.OtherText))
                sb.Append(": " + data.OtherText);

            // CdSubcategories is read without a null check, so it must be non-null.
            if (data.CdSubcategories.Count > 0)
            {
                // Only the first subcategory's type description is written, once, as a heading for
                // all the descriptions that follow.
                if (!string.IsNullOrEmpty(data.CdSubcategories[0].SubcategoryTypeDesc))
                    sb.Append(", " + data.CdSubcategories[0].SubcategoryTypeDesc);

                foreach (var sub in data.CdSubcategories)
                {
                    // The separator depends on the list size. One subcategory is joined with a
                    // space, as in "X, T A". Several subcategories are each joined with a comma,
                    // as in "X, T, A, B".
                    sb.Append((data.CdSubcategories.Count > 1 ? ", " : " ") + sub.SubcategoryDesc);
                }
            }

            sb.Append(MapDateStringFromDisclosureDataToStringValue(data));

            if (!string.IsNullOrEmpty(data.CategoryRuleChangeDisclaimer(DateTime.Now)))
                sb.Append(" " + data.CategoryRuleChangeDisclaimer(DateTime.Now));

            return sb.ToString();
        }

        /// <summary>
        /// Names a submission's document from its type. Only Event filings add the date phrase of
        /// the first option, for example "Event Filing as of 03/01/2022". Other indexed types use
        /// the bare type label. An empty option list or an Undisclosed type gives the unindexed
        /// name.
        /// </summary>
        public static string MapCDDocumentName(ContinuingDisclosureSubmission submission)
        {
            string documentName;
            if (submission.DisclosureOptions.Count > 0 && submission.DisclosureType != ContinuingDisclosureType.Undisclosed)
            {
                string documentDesc = MapDisclosureTypeToFileNameValue(submission.DisclosureType);
                if (submission.DisclosureType == ContinuingDisclosureType.Event)
                {
                    documentName = string.Format("{0}{1}", documentDesc, MapDateStringFromDisclosureDataToStringValue(submission.DisclosureOptions[0]));
                }
                else
                {
                    documentName = documentDesc;
                }
            }
            else
            {
                documentName = NON_INDEXED_SHORT_MESSAGE;
            }

            return documentName;
        }
        /// <summary>
        /// Returns a new dictionary on each call, keyed by display label with the search code as
        /// the value. "FR" is a search-only code that none of the type mappings produce.
        /// </summary>
        public static Dictionary<string, string> GetStringsForCDTypeSearch()
        {
                return new Dictionary<string, string>() {
                {" - Financial/Operating Filing", "FINANCIAL"},
                {" - Event Filing", "EVENT"},
                {" - Disclosure type or category not reported", "UNDISCLOSED"},
                {"Financial Statement Information", "FR"}};
        }

        /// <summary>
        /// IssueType is checked before SecurityType and wins when both match. For example,
        /// IssueType "529" with SecurityType "CUSIP6" gives "529 Savings Plan". Any other
        /// combination returns null.
        /// </summary>
        public static string SecurityTypeDisplayValue(Issue issue)
        {
            switch (issue.IssueType)
            {
                case "529":
                    return "529 Savings Plan";
                case "ABLE":
                    return "ABLE Program";
                case "OTHERMFS":
                    return "Other MFS";
            }

            switch (issue.SecurityType)
            {
                case "CUSIP6":
                    return "Commercial Paper";
                case "NONCUSIP":
                    return "Non-CUSIP";
            }

            return null;
        }

        /// <summary>
        /// Writes each option's sub-type code followed by a comma, then drops the final comma. For
        /// example, Annual and Audited give "ANNUAL,AUDITED". An empty list gives string.Empty. A
        /// sub-type with no code adds an empty field, so the output can contain adjacent commas.
        /// </summary>
        public static string CommaDelimittedDisclosureDataSubTypeString(List<ContinuingDisclosureData> disclosureOptions)
        {
            StringBuilder disclosureDescription = new StringBuilder();
            foreach (ContinuingDisclosureData disclosureData in disclosureOptions)
            {
                disclosureDescription.Append(string.Format("{0},", ContinuingDisclosureTextMapper.MapEnumValueToDatabaseString(disclosureData.DisclosureSubType)));
            }

            if (!string.IsNullOrEmpty(disclosureDescription.ToString()))
            {
                // Safe to cut one character here because a non-empty builder always ends with the
                // comma just appended.
                return disclosureDescription.ToString().Substring(0, disclosureDescription.ToString().Length - 1);
            }

            return string.Empty;
        }

        /// <summary>
        /// Replaces cdInformation.DisclosureSubTypes with a new list that holds one display string
        /// per code, in the same order as DisclosureSubTypeCodes. Codes that no category lists get
        /// the not-reported text. The argument is changed in place and nothing is returned.
        /// </summary>
        public static void MapDisclosureCategoryCodeToShortString(RecentCDInformation cdInformation, Dictionary<string, SortedList<string, string>> disclosureCategoryMap)
        {
            cdInformation.DisclosureSubTypes = new List<string>();
            foreach (string subTypeCode in cdInformation.DisclosureSubTypeCodes)
            {
                cdInformation.DisclosureSubTypes.Add(ContinuingDisclosureTextMapper.MapDatabaseTextToShortString(subTypeCode, disclosureCategoryMap));
            }
        }

        public static SortedList<string, string> GetFRCategoriesForSearch()
        {
            // The SortedList orders entries by their display text, so the order the caller sees
            // depends on the text and not on the order written here.
            return new SortedList<string, string>() { {FR_RAPID_ANNUAL_FILER_TEXT, FR_RAPID_ANNUAL_FILER_CODE}, {FR_GAAP_FINANCIAL_TEXT, FR_GAAP_FINANCIAL_CODE}};
        }
    }
}
