/*
 * Holds an annual financial disclosure summary: fiscal-year-end and posting dates as text, the day
 * count between them, and the annual and audited files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class RecentAFDData
    {

        public RecentAFDData()
        {
            AnnualDocs = new List<SubmissionFile>();
            AuditedDocs = new List<SubmissionFile>();
        }

        public String FYE { get; set; }

        public String BlueFYE { get; set; }

        public String PostedDate { get; set; }

        /// <summary>
        /// Parses both strings with DateTime.Parse and counts whole days from FYE to posting, e.g.
        /// a posting 120 days after year end gives "120". Null, "N/A" or a negative count give
        /// "N/A". A gap of less than one day in either direction gives "0".
        /// </summary>
        public String TimeToDisclosure
        {
            get
            {
                if (PostedDate != null && FYE != null && PostedDate != "N/A" && FYE != "N/A")
                {
                    var dif = DateTime.Parse(PostedDate).Subtract(DateTime.Parse(FYE));
                    var value = dif.Days.ToString();
                    if (value.Contains("-"))
                    {
                        return "N/A";
                    }
                    else
                    {
                        return value;
                    }
                }
                else
                {
                    return "N/A";
                }
            }
        }

        public List<SubmissionFile> AnnualDocs { get; set; }

        public List<SubmissionFile> AuditedDocs { get; set; }
    }
}
