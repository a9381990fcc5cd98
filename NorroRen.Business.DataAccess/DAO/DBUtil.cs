/*
 * Extension helpers that turn named columns of an IDataRecord into typed .NET values. The
 * ...IfFieldPresent methods first check the record's column names with ReaderContainsFieldName and
 * return null or false when the column is absent, so one mapping can serve result sets that differ
 * in shape. The As... methods assume the column exists and map DBNull to null, zero, an empty
 * string or an exception. Most conversions pass the value through ToString() and then a Parse
 * call. AsPossiblyMaskedString combines AsString and AsDefaultInt to tag a value when a flag
 * column is set.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using log4net;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public static class DBUtil
    {
        /// <summary>
        /// Scans every column with a case-insensitive ordinal comparison, so "FILE_ID" matches
        /// "file_id". The scan runs again on every call, including once per row inside a read loop.
        /// A record with zero columns always gives false.
        /// </summary>
        public static bool ReaderContainsFieldName(this IDataRecord reader, string fieldToFind)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.GetName(i).Equals(fieldToFind, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        public static int? GetIntIfFieldPresent(this IDataRecord reader, string field)
        {
            // An absent column and a DBNull value both give null, so the caller cannot tell them
            // apart.
            if (!ReaderContainsFieldName(reader, field)) return null;
            if (reader[field] != DBNull.Value)
            {
                return int.Parse(reader[field].ToString());
            }
            return null;
        }

        public static bool GetYElseNIfFieldPresent(this IDataRecord reader, string field)
        {
            // Only the exact uppercase text "Y" gives true; "y", "N", DBNull and a missing column
            // all give false.
            return ReaderContainsFieldName(reader, field) && reader[field].ToString() == "Y";
        }

        public static decimal? GetDecimalIfFieldPresent(this IDataRecord reader, string field)
        {
            if (!ReaderContainsFieldName(reader, field)) return null;
            // This method has no DBNull check; every present value, including DBNull, goes to
            // ValueParser.ParseDecimal as text.
            return ValueParser.ParseDecimal((reader[field]).ToString());
        }

        public static DateTime? GetDateIfFieldPresent(this IDataRecord reader, string field)
        {
            // The short-circuit && keeps the indexer from being called for a missing column,
            // because it throws for an unknown name.
            return ReaderContainsFieldName(reader, field) && reader[field] != DBNull.Value ? DateTime.Parse(reader[field].ToString()) : (DateTime?) null;
        }

        public static bool? GetYNOrNullIfFieldPresent(this IDataRecord reader, string field)
        {
            // Returns one of three results: "Y" gives true, "N" gives false, and anything else
            // (DBNull, lowercase, other text) gives null, as does a missing column.
            if (!ReaderContainsFieldName(reader, field)) return null;
            
            if (reader[field].ToString().Equals("Y"))
            {
                return true;
            }
            if (reader[field].ToString().Equals("N"))
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// This method does no column check, unlike the IfFieldPresent family, so a missing column
        /// makes the indexer throw; DBNull gives null.
        /// </summary>
        public static decimal? AsNullableDecimal(this IDataRecord reader, string fieldName)
        {
            return reader[fieldName] != DBNull.Value ? decimal.Parse(reader[fieldName].ToString()) : (decimal?) null;
        }

        [ExcludeFromCodeCoverage]
        public static float? AsFloat(this IDataReader reader, string field)
        {
            return reader[field] != DBNull.Value ? float.Parse(reader[field].ToString()) : (float?) null;
        }

        public static DateTime? AsNullableDateTime(this IDataRecord reader, string fieldName)
        {
            // Convert.ToDateTime takes the raw object, so a provider DateTime is not round-tripped
            // through text.
            return reader[fieldName] != DBNull.Value ? Convert.ToDateTime(reader[fieldName]) : (DateTime?) null;
        }

        public static string AsNullableDateTimeToFormattedString(this IDataRecord record, string fieldName)
        {
            // DBNull gives an empty string rather than null. No culture is passed, so the '/' in
            // the format is replaced by the current culture's date separator.
            return record[fieldName] == DBNull.Value
                ? string.Empty
                : Convert.ToDateTime(record[fieldName]).ToString(@"MM/dd/yyyy");
        }

        [ExcludeFromCodeCoverage]
        public static DateTime AsDateTime(this IDataRecord reader, string fieldName)
        {
            // Reuses AsNullableDateTime and turns its null (DBNull) into an ArgumentException that
            // names the field.
            DateTime? value = AsNullableDateTime(reader, fieldName);
            if (value == null)
                throw new ArgumentException(string.Format("Null value for field <{0}> cannot be converted to an DateTime.", fieldName));
            return value.Value;
        }

        [ExcludeFromCodeCoverage]
        public static char? AsChar(this IDataReader reader, string field)
        {
            if (reader[field] != DBNull.Value)
            {
                // char.Parse needs text of exactly one character; longer text throws.
                return char.Parse(reader[field].ToString());
            }
            return null;
        }

        public static int AsInt(this IDataRecord reader, string field)
        {
            // This method is strict, unlike AsDefaultInt: DBNull throws instead of becoming 0.
            if (reader[field] != DBNull.Value)
            {
                return int.Parse(reader[field].ToString());
            }
            throw new ArgumentException(string.Format("Null value for field <{0}> cannot be converted to an int.", field));
        }

        public static int AsDefaultInt(this IDataRecord reader, string field)
        {
            // DBNull gives 0, so a null column and a stored 0 cannot be told apart.
            return reader[field] != DBNull.Value ? int.Parse(reader[field].ToString()) : 0;
        }

        public static string AsString(this IDataRecord reader, string fieldName)
        {
            return reader[fieldName] != DBNull.Value ? reader[fieldName].ToString() : null;
        }

        public static string AsPossiblyMaskedString(this IDataRecord reader, string field, string maskIndicator, string alternateMaskIndicator = null)
        {
            // Appends " +" when the row is flagged. For example, amount "500" with the mask column
            // equal to 1 gives "500 +"; a null amount is never tagged.
            var amount = AsString(reader, field);
            return ShouldMaskValue(reader, amount, maskIndicator, alternateMaskIndicator) ? amount + " +" : amount;
        }

        private static bool ShouldMaskValue(IDataRecord reader, string amount, string maskIndicator, string alternateMaskIndicator)
        {
            // Masking needs the mask column to equal 1, or else a given alternate column to equal
            // 1, and the amount to be non-blank. Flags are read through AsDefaultInt, so a DBNull
            // flag counts as 0 and a missing flag column throws.
            return (AsDefaultInt(reader, maskIndicator) == 1 || (alternateMaskIndicator != null && AsDefaultInt(reader, alternateMaskIndicator) == 1)) && !string.IsNullOrWhiteSpace(amount);
        }

    }
}
