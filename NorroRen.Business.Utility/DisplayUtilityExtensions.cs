namespace NorroRen.Business.Utility
{
    /// <summary>
    /// The <see cref="DisplayUtilityExtensions"/>.
    /// </summary>
    public static class DisplayUtilityExtensions
    {
        public static string FormatNullable<T>(this T? value, string format) where T : struct, System.IFormattable
        {
            // Null gives an empty string. The null provider means the current culture formats the
            // value.
            return !value.HasValue ? string.Empty : value.Value.ToString(format, null);
        }
    }
}
