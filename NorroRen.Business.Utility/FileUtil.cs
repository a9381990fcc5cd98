namespace NorroRen.Business.Utility
{
    using System.IO;

    /// <summary>
    /// The file util.
    /// </summary>
    public class FileUtil
    {
        /// <summary>
        /// Moves file from source to target directory.
        /// </summary>
        /// <param name="sourceFile">The source file.</param>
        /// <param name="targetFile">The target file.</param>
        public static void MoveTo(FileInfo sourceFile, FileInfo targetFile)
        {
            // Copy file from the source to target directories and delete it there afterwards
            sourceFile.CopyTo(targetFile.FullName, true);
            // Copying with overwrite replaces an existing target. If Delete fails, the file
            // remains in both places.
            sourceFile.Delete();
        }
    }
}
