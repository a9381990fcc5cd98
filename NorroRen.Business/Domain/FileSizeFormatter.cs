/*
 * Turns a byte count into a short size string, switching from KB to MB at exactly 1,048,576 bytes.
 */
using System;

namespace NorroRen.Business.Domain
{
    public class FileSizeFormatter
    {
        private const int megaByte = 1024 * 1024;
        private const int kiloByte = 1024;

        public static string FormatFileSize(int fileBytes)
        {
            var result = fileBytes.CompareTo(megaByte);
            // Smaller values, negatives included, take the KB branch. Example: 3000 bytes gives 3
            // KB, and 1,572,864 bytes gives 1.5 MB.
            return result == -1 ? FormatForKb(fileBytes) : FormatForMb(fileBytes);
        }

        private static string FormatForMb(int fileBytes)
        {
            return string.Format("{0} MB", Math.Round(fileBytes/(float) megaByte, 1));
        }

        private static string FormatForKb(int fileBytes)
        {
            return string.Format("{0} KB", Math.Round(fileBytes/(float) kiloByte, 0));
        }
    }
}
