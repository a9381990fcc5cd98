/*
 * Represents one statistic row: a dated numeric value tagged by subsystem, procedure, category,
 * subcategory, function and item. Its subcategory description is an XML fragment of named COLUMN
 * elements, which GetSubCategoryDescriptionItems parses into name/value pairs; SortOrder reads the
 * SORT ORDER pair from them. Two comparers order statistics. One sorts by SortOrder ascending. The
 * other sorts by value descending and puts the OTHER subcategory last. Nested classes hold the
 * string codes used for categories, items, functions, subcategories and subsystems.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class Statistic
    {
        #region Properties
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public string SubSystem { get; set; }

        public string StatsProcedure { get; set; }

        public string Category { get; set; }

        public string SubCategory { get; set; }

        public string SubCategoryDescription { get; set; }

        public string StatsFunction { get; set; }

        public string StatsItem { get; set; }

        public double StatsValue { get; set; }

        /// <summary>
        /// Parses the description XML on every read, so sorting with SortOrderComparer re-parses on
        /// each comparison. The first SORT ORDER column decides: "2.5" returns 2.5, while an
        /// unparsable value or no such column returns 0.
        /// </summary>
        public double SortOrder {
            get {
                double sortOrder;
                foreach (var item in GetSubCategoryDescriptionItems())
                {
                    if (item.Name == "SORT ORDER")
                    {
                        if (double.TryParse(item.Value, out sortOrder))
                        {
                            return sortOrder;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
                return 0;
            }
        }
        public DateTime ExecutionDate { get; set; }

        #endregion

        #region Comparers

        /// <summary>
        /// Returns the first item whose decoded name equals nameToFind, or null when none matches.
        /// </summary>
        public static SubCategoryDescriptionItem FindByName(List<SubCategoryDescriptionItem> items, string nameToFind)
        {
            return items.Find(i => i.Name == nameToFind);                        
        }

        public class StatsValueComparer : System.Collections.Generic.IComparer<Statistic>
        {
            public int Compare(Statistic x, Statistic y)
            {
                // The two checks put an OTHER subcategory after every non-OTHER one, whatever
                // their values.
                if (x.SubCategory == Statistic.OTHER_SUBCAT && y.SubCategory != Statistic.OTHER_SUBCAT)
                {
                    return 1;
                }

                if (x.SubCategory != Statistic.OTHER_SUBCAT && y.SubCategory == Statistic.OTHER_SUBCAT)
                {
                    return -1;
                }

                // Arguments are swapped so larger values come first, e.g. values 10 and 4 order as
                // 10, 4. Two OTHER rows, or two non-OTHER rows, are both ordered here.
                return y.StatsValue.CompareTo(x.StatsValue);
            }
        }

        public class SortOrderComparer : System.Collections.Generic.IComparer<Statistic>
        {
            public int Compare(Statistic x, Statistic y)
            {
                // Ascending, so rows lacking a usable sort order get 0 and come before rows with
                // positive sort orders.
                return x.SortOrder.CompareTo(y.SortOrder);                
            }
        }

        #endregion 

        public const string OTHER_SUBCAT = "OTHER";

        public class CategoryType
        {
            public const string TRADE_TYPE = "TRADE TYPE";
            public const string PAR_TRADED_BY_SOURCE_OF_REPAYMENT = "PAR TRADED BY SOURCE OF REPAYMENT";
            public const string PAR_TRADED_BY_REMAINING_MATURITY = "PAR TRADED BY REMAINING MATURITY";
            public const string PAR_TRADED_BY_SECTOR_TOP = "PAR TRADED BY SECTOR TOP6";
            public const string PAR_TRADED_BY_SECTOR_ALL = "PAR TRADED BY SECTOR";
            public const string TRADE_SIZE = "PAR TRADED BY TRADE SIZE";
            public const string TOP_10_CUSIPS_BY_TRADE_COUNT = "TOP 10 CUSIPS BY TRADE COUNT";
            public const string COUPON_TYPE = "COUPON TYPE";
            public const string YIELD_CURVE = "YIELDCURVE";
        }

        public class StatsItemType
        {
            public const string CUSIP = "CUSIP";
            public const string TRADE = "TRADE";
            public const string PAR = "PAR";
        }

        public class StatsFunctionType
        {
            public const string COUNT = "COUNT";
            public const string SUM = "SUM";
        }

        public class SubCategoryType
        {
            public const string ALL_TRADES = "ALL TRADES";
            public const string INTERDEALER = "INTER-DEALER TRADE";
            public const string CUSTOMER_SOLD = "CUSTOMER SOLD";
            public const string CUSTOMER_BOUGHT = "CUSTOMER BOUGHT";
        }

        public class SubSystemType
        {
            public const string RTRS = "RTRS";
        }
        
        /// <summary>
        /// Escapes only an ampersand followed by a space, so text like "A &amp; B" loads as XML; an
        /// ampersand followed by anything else is left unchanged.
        /// </summary>
        public static string NormalizeXML(string xmlValue)
        {
            return xmlValue.Replace("& ", "&amp; ");
        }

        /// <summary>
        /// One named column from the description XML. The raw text is stored, and the getters
        /// decode it on each read.
        /// </summary>
        [Serializable]
        public class SubCategoryDescriptionItem
        {
            public const string DESCRIPTION = "DESC";

            private string _name;
            private string _value;

            public SubCategoryDescriptionItem(string name, string value)
            {
                Value = value;
                Name = name;
            }

            /// <summary>
            /// Returns the stored name with &amp;lt; and &amp;gt; decoded; the field itself keeps
            /// the text as it was set.
            /// </summary>
            public string Name
            {
                get
                {
                    return ReplaceSpecialChars(_name);
                }
                set
                {
                    _name = value;
                }
            }

            public string Value
            {
                get
                {
                    return ReplaceSpecialChars(_value);
                }
                set
                {
                    _value = value;
                }
            }
            /// <summary>
            /// Decodes only these two entities; a null argument throws.
            /// </summary>
            public string ReplaceSpecialChars(string item)
            {
                return item.Replace("&lt;", "<").Replace("&gt;", ">");
            }
        }

        /// <summary>
        /// Walks every node of the parsed description in document order and takes each element
        /// named COLUMN at any depth. Its NAME attribute becomes the name and its text the value.
        /// Yields an empty list when there are no COLUMN elements, and LoadXml throws if the
        /// normalized text is not well-formed XML.
        /// </summary>
        public List<SubCategoryDescriptionItem> GetSubCategoryDescriptionItems()
        {
            var items = new List<SubCategoryDescriptionItem>();
            var xml = new XmlDocument();
            xml.LoadXml(NormalizeXML(SubCategoryDescription));

            using (var reader = new XmlNodeReader(xml))
            {
                while (reader.Read())
                {
                    if (reader.Name == "COLUMN")
                    {
                        var name = reader.GetAttribute("NAME");
                        // ReadString collects the element's text content, which becomes the item's
                        // value.
                        var value = reader.ReadString();

                        var item = new SubCategoryDescriptionItem(name, value);
                        items.Add(item);
                    }
                }
            }

            return items;
        }
    }
}
