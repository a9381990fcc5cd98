namespace NorroRen.Business.Utility
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class GuidHelper
    {
        public static bool IsGuid(string tabKey)
        {
            try
            {
                // Only FormatException is caught, so a null tabKey throws ArgumentNullException to
                // the caller.
                var guid = new Guid(tabKey);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
