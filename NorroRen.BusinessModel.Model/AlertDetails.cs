/*
 * Holds what is shown for one alert: a group's ID, name and CUSIP count, and one security's CUSIP,
 * description, issue, state and plan text.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class AlertDetails
    {
        public string GroupID { get; set; }
        public string GroupName { get; set; }
        public int GroupCusipCount { get; set; }

        public string CusipName { get; set; }
        public string SecurityDescription { get; set; }
        public string IssueID { get; set; }
        public string State { get; set; }
        public string PlanDescription { get; set; }

        /// <summary>
        /// Joins CusipName and SecurityDescription with one space, and a null part becomes empty,
        /// so "123" with a null description gives "123 ".
        /// </summary>
        public string FormatIndividualSecurity
        {
            get { return String.Format("{0} {1}", CusipName, SecurityDescription); }
        }
    }
}
