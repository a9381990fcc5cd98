/*
 * Compares two AlertRegistration objects by their alert flags, optionally together with group name
 * and subscribed subcategory lists. Each group-name variant first runs the matching flag
 * comparison and then compares names with string equality. The plain flag comparison checks seven
 * flags. The subtype variant also checks CDBLDocAlertFlag and three subcategory lists, which are
 * compared as sets with a count check.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorroRen.BusinessModel.Model
{
    public static class AlertRegistrationExtension
    {
        /// <summary>
        /// Both arguments must be non-null, because their properties are read directly.
        /// </summary>
        public static bool AreAlertFlagsAndGroupNameEqual(this AlertRegistration reg1, AlertRegistration reg2)
        {
            return AreAllAlertFlagsEqual(reg1, reg2) && reg1.GroupName == reg2.GroupName;
        }

        /// <summary>
        /// Only these seven flags are compared, so two registrations that differ only in
        /// CDBLDocAlertFlag or in their subcategory lists are equal here.
        /// </summary>
        public static bool AreAllAlertFlagsEqual(this AlertRegistration reg1, AlertRegistration reg2)
        {
            return reg1.PMDocAlertFlag == reg2.PMDocAlertFlag
                   && reg1.CDEventDocAlertFlag == reg2.CDEventDocAlertFlag
                   && reg1.CDFinancialDocAlertFlag == reg2.CDFinancialDocAlertFlag
                   && reg1.CDABSDocAlertFlag == reg2.CDABSDocAlertFlag
                   && reg1.CDUndisclosedDocAlertFlag == reg2.CDUndisclosedDocAlertFlag
                   && reg1.ShortDocAlertFlag == reg2.ShortDocAlertFlag
                   && reg1.TradeAlertFlag == reg2.TradeAlertFlag;
        }

        /// <summary>
        /// Evaluation stops early: GroupName is read only when the subtype comparison has returned
        /// true.
        /// </summary>
        public static bool AreAlertFlagsWithSubtypesAndGroupNameEqual(this AlertRegistration reg1, AlertRegistration reg2)
        {
            return AreAllAlertFlagsWithSubtypesEqual(reg1, reg2) && reg1.GroupName == reg2.GroupName;
        }

        public static bool AreAllAlertFlagsWithSubtypesEqual(this AlertRegistration reg1, AlertRegistration reg2)
        {
            // Starts true, so when either registration is null the method returns true without
            // comparing anything.
            bool retValue = true;

            if (reg1 != null
                && reg2 != null)
            {
                retValue = reg1.PMDocAlertFlag == reg2.PMDocAlertFlag
                           && reg1.CDUndisclosedDocAlertFlag == reg2.CDUndisclosedDocAlertFlag
                           && reg1.ShortDocAlertFlag == reg2.ShortDocAlertFlag
                           && reg1.TradeAlertFlag == reg2.TradeAlertFlag
                           && reg1.CDEventDocAlertFlag == reg2.CDEventDocAlertFlag
                           && reg1.CDFinancialDocAlertFlag == reg2.CDFinancialDocAlertFlag
                           && reg1.CDABSDocAlertFlag == reg2.CDABSDocAlertFlag
                           && reg1.CDBLDocAlertFlag == reg2.CDBLDocAlertFlag
                           && AreSubcategoriesListEqual(reg1.SubscribedEventSubcategories, reg2.SubscribedEventSubcategories)
                           && AreSubcategoriesListEqual(reg1.SubscribedFinSubcategories, reg2.SubscribedFinSubcategories)
                           && AreSubcategoriesListEqual(reg1.SubscribedABSSubcategories, reg2.SubscribedABSSubcategories);
            }

            return retValue;
        }

        /// <summary>
        /// Compares as sets plus a count check: [1,2,2] and [1,1,2] both have count 3 and Except
        /// finds nothing missing either way, so they are equal. Order is ignored, and both lists
        /// must be non-null.
        /// </summary>
        private static bool AreSubcategoriesListEqual(List<int> list1, List<int> list2)
        {
            return list1.Count == list2.Count
                   && !list1.Except(list2).Any()
                   && !list2.Except(list1).Any();
        }
    }
}
