/*
 * Sorts lists of Security objects by a field chosen as a string at run time. SecuritySorter looks
 * up the field name in SecurityComparer.securityFieldCompareMethodMap to get a method name. It
 * binds that static SecurityComparer method by reflection into a Comparison<Security> and passes
 * it to List.Sort; descending order uses the same name with "Desc" appended.
 * OriginalWithRefundedAndUnrefunded reuses the ascending Cusip9 sort to build a new list of
 * original securities, each followed by its linked securities.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.Utility;

namespace NorroRen.Business.Domain
{
    public class SecurityComparer
    {
        /// <summary>
        /// Keys are the sortField strings callers pass, and values are SecurityComparer method
        /// names rather than delegates. Renaming a Compare method therefore breaks sorting only at
        /// run time. Every mapped name also exists with "Desc" appended. The key "CouponKbs" points
        /// to CompareCouponRate.
        /// </summary>
        public static Dictionary<string, string> securityFieldCompareMethodMap;
        static SecurityComparer()
        {
            securityFieldCompareMethodMap = new Dictionary<string, string>();
            securityFieldCompareMethodMap["Cusip9"] = "CompareCusip9";
            securityFieldCompareMethodMap["MaturityDate"] = "CompareMaturityDate";
            securityFieldCompareMethodMap["DatedDate"] = "CompareDatedDate";
            securityFieldCompareMethodMap["DatedDate"] = "CompareDatedDate";
            securityFieldCompareMethodMap["CouponKbs"] = "CompareCouponRate";
            securityFieldCompareMethodMap["OriginalSize"] = "CompareOriginalSize";
            securityFieldCompareMethodMap["InitialOfferingPrice"] = "CompareInitialOfferingPrice";
            securityFieldCompareMethodMap["NiidsInitialOfferingPrice"] = "CompareNiidsInitialOfferingPrice";
            securityFieldCompareMethodMap["NiidsInitialOfferingYield"] = "CompareNiidsInitialOfferingYield";
            securityFieldCompareMethodMap["MaturityDescription"] = "CompareMaturityDescription";
        }

        /// <summary>
        /// Ascending comparers pass x's value, then y's, to CustomComparer.CompareAscNullAtBottom.
        /// Each must keep the (Security, Security) to int signature so CreateDelegate can bind it
        /// as a Comparison&lt;Security&gt;.
        /// </summary>
        public static int CompareCusip9(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.Cusip9, y.Cusip9);
        }

        public static int CompareCouponRate(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.CouponKbs, y.CouponKbs);
        }

        public static int CompareMaturityDate(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.MaturityDate, y.MaturityDate);
        }

        public static int CompareDatedDate(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.DatedDate, y.DatedDate);
        }

        public static int CompareOriginalSize(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.OriginalSize, y.OriginalSize);
        }

        public static int CompareMaturityDescription(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.MaturityDescription, y.MaturityDescription);
        }

        public static int CompareInitialOfferingPrice(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.InitialOfferingPrice, y.InitialOfferingPrice);
        }
        public static int CompareNiidsInitialOfferingPrice(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.NiidsInitialOfferingPrice, y.NiidsInitialOfferingPrice);
        }
        public static int CompareNiidsInitialOfferingYield(Security x, Security y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.NiidsInitialOfferingYield, y.NiidsInitialOfferingYield);
        }
        /// <summary>
        /// Descending comparers call CustomComparer.CompareDescNullAtBottom with the arguments
        /// reversed, y's value first. Changing either that order or the helper changes the
        /// resulting order.
        /// </summary>
        public static int CompareCusip9Desc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.Cusip9, x.Cusip9);
        }

        public static int CompareCouponRateDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.CouponKbs, x.CouponKbs);
        }

        public static int CompareOriginalSizeDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.OriginalSize, x.OriginalSize);
        }

        public static int CompareMaturityDateDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.MaturityDate, x.MaturityDate);
        }

        public static int CompareDatedDateDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.DatedDate, x.DatedDate);
        }

        public static int CompareMaturityDescriptionDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.MaturityDescription, x.MaturityDescription);
        }

        public static int CompareInitialOfferingPriceDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.InitialOfferingPrice, x.InitialOfferingPrice);
        }
        public static int CompareNiidsInitialOfferingPriceDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.NiidsInitialOfferingPrice, x.NiidsInitialOfferingPrice);
        }
        public static int CompareNiidsInitialOfferingYieldDesc(Security x, Security y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.NiidsInitialOfferingYield, x.NiidsInitialOfferingYield);
        }

    }

    public static class SecuritySorter
    {

        /// <summary>
        /// An unknown sortField throws KeyNotFoundException from the dictionary lookup. A mapped
        /// name with no matching static method makes CreateDelegate throw ArgumentException.
        /// List.Sort is not stable, so securities that compare equal may swap places.
        /// </summary>
        public static void SortSecurities(List<Security>securities, string sortField)
        {
            securities.Sort((Comparison < Security > )Delegate.CreateDelegate(typeof(Comparison<Security>), typeof(SecurityComparer), SecurityComparer.securityFieldCompareMethodMap[sortField]));
        }

        /// <summary>
        /// Appends "Desc" to the mapped name; for example, "MaturityDate" becomes
        /// CompareMaturityDateDesc.
        /// </summary>
        public static void SortSecuritiesDesc(List<Security>securities, string sortField)
        {
            securities.Sort((Comparison < Security > )Delegate.CreateDelegate(typeof(Comparison<Security>), typeof(SecurityComparer), SecurityComparer.securityFieldCompareMethodMap[sortField] + "Desc"));
        }

        /// <summary>
        /// The expression must be a key in securityFieldCompareMethodMap. The default branch leaves
        /// the list in its current order.
        /// </summary>
        public static void SortSecurities(List<Security> securities, string expression, System.Web.UI.WebControls.SortDirection direction)
        {
            switch (direction)
            {
                case System.Web.UI.WebControls.SortDirection.Ascending:
                    SortSecurities(securities, expression);
                    break;
                case System.Web.UI.WebControls.SortDirection.Descending:
                    SortSecuritiesDesc(securities, expression);
                    break;
                default:
                    break;
            }
        }

        //take a seperate pass thru to ensure that refunded and unrefunded cusips appear with
        //the original cusip of the refunded security
        public static List<Security>OriginalWithRefundedAndUnrefunded(List<Security>securitiesToSort)
        {
            // Returns a new list and leaves securitiesToSort in its given order, because both
            // lists sorted here are separate collections. A non-original whose
            // OriginalCusip9OfRefundedSecurity matches no original's Cusip9 does not appear in the
            // result.
            List<Security> securitiesSorted = new List<Security>();
            List<Security> origBondCusips = new List<Security>();
            foreach (Security s in securitiesToSort)
            {
                if (s.IsOriginalCusip)
                {
                    origBondCusips.Add(s);
                }
            }
            // Ordering the originals by Cusip9 puts the groups in ascending Cusip9 order.
            SortSecurities(origBondCusips, "Cusip9");
            foreach (Security s in origBondCusips)
            {
                string origCusip = s.Cusip9;
                // Scans the whole input once per original. Example: originals B and A, plus
                // non-originals A2 and A1 linked to A, give A, A1, A2, B. If two originals share a
                // Cusip9, each linked security is added under both.
                List<Security> secsOfRefundedCusips = securitiesToSort.FindAll((s1) => s1.OriginalCusip9OfRefundedSecurity == origCusip && !s1.IsOriginalCusip);
                SortSecurities(secsOfRefundedCusips, "Cusip9");
                securitiesSorted.Add(s);
                securitiesSorted.AddRange(secsOfRefundedCusips);
            }
 
            return securitiesSorted;
        }
    }
}
