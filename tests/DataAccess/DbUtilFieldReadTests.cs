using System;
using System.Data;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // DBUtil's field reads that the DAO mappers rest on (optional columns, Y/N flags, masks).
    public class DbUtilFieldReadTests
    {
        /// <summary>
        /// Advances onto the single row so the field reads below have a current row; a fresh reader
        /// stands before the first row.
        /// </summary>
        private static IDataReader Row(string columns, params object[] values)
        {
            var reader = Database.Table(columns, values).CreateDataReader();
            reader.Read();
            return reader;
        }

        [Fact]
        public void OptionalColumnsReadAsNullWhenMissingOrDbNull()
        {
            Kit.EnUs();
            // Columns are declared in mixed case and read back in other cases ("y_flag", "n"), so
            // name lookup ignores case.
            var reader = Row("N, Y_FLAG, n_flag, odd, amount, d, nothing", 7m, "Y", "N", "x", "12.5", Kit.D(2024, 1, 2), null);

            Assert.True(reader.ReaderContainsFieldName("y_flag"));
            Assert.Equal(7, reader.GetIntIfFieldPresent("n"));
            Assert.Null(reader.GetIntIfFieldPresent("nothing"));
            Assert.Null(reader.GetIntIfFieldPresent("missing"));
            Assert.True(reader.GetYElseNIfFieldPresent("Y_FLAG"));
            Assert.False(reader.GetYElseNIfFieldPresent("missing"));
            // Only "Y" and "N" map to true and false; any other text and a missing column both
            // give null.
            Assert.Equal(new bool?[] { true, false, null, null }, new[] { reader.GetYNOrNullIfFieldPresent("Y_FLAG"), reader.GetYNOrNullIfFieldPresent("n_flag"), reader.GetYNOrNullIfFieldPresent("odd"), reader.GetYNOrNullIfFieldPresent("missing") });
            Assert.Equal(12.5m, reader.GetDecimalIfFieldPresent("amount"));
            Assert.Equal(Kit.D(2024, 1, 2), reader.GetDateIfFieldPresent("d"));
            Assert.Null(reader.GetDateIfFieldPresent("nothing"));
            // For a DBNull value, AsString gives null and AsDefaultInt gives 0, but AsInt throws
            // ArgumentException.
            Assert.Null(reader.AsString("nothing"));
            Assert.Equal(0, reader.AsDefaultInt("nothing"));
            Assert.Throws<ArgumentException>(() => reader.AsInt("nothing"));
        }

        [Theory]
        [InlineData(1, 0, "5000 +")]
        [InlineData(0, 1, "5000 +")]
        [InlineData(0, null, "5000")]
        public void AmountsAreMarkedWhenEitherMaskIndicatorIsOne(int mask, int? alternate, string expected)
        {
            // A null alternate indicator becomes DBNull and counts as not set, so only a 1 in
            // either column adds the " +" mark.
            var reader = Row("amount, mask, alt", "5000", (decimal)mask, (decimal?)alternate);

            Assert.Equal(expected, reader.AsPossiblyMaskedString("amount", "mask", "alt"));
        }
    }
}
