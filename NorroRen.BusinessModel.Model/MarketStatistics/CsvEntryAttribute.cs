/*
 * Attribute allowed only on properties, at most once each and not inherited, carrying a HeaderName
 * string.
 */
using System;

namespace NorroRen.BusinessModel.Model.MarketStatistics
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class CsvEntryAttribute : Attribute
    {
        public string HeaderName { get; set; }
    }
}
