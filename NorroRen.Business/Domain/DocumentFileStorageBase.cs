/*
 * Stores uploaded document files under a configured root folder and answers path and size
 * questions about them. SaveFile takes a SubmissionFile whose TempFileName points at the upload,
 * names the stored file from FileId with a .pdf extension, writes that name back onto the
 * SubmissionFile, and places the file under the root at FilePath. When the "FileUploadVirusScan"
 * feature is on, the upload first goes to the same relative path under the local temp root and is
 * then copied to the root; otherwise it is moved straight there. IsNewFileByFileSize and
 * GetFullSubmissionPath read the same root, so they expect FilePath and FileName as SaveFile left
 * them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.Utility;
using Emma.Config;
using log4net;

namespace NorroRen.Business.Domain
{
    public class DocumentFileStorageBase : IDocumentFileStorage
    {
        /// <summary>
        /// Moves the file named by its first argument to the location named by its second. The
        /// protected constructor supplies FileUtil.MoveTo, and the public one accepts any mover.
        /// </summary>
        private readonly Action<FileInfo,FileInfo> _moveFile;
        protected readonly string _rootPath;
        private readonly IFeatureSetSwitch _featureSetSwitch;
        /// <summary>
        /// Root of a parallel folder tree that receives the upload first when the virus-scan
        /// feature is on. File.Copy leaves the file there after it has been copied to _rootPath.
        /// </summary>
        protected readonly string _rootLocalTempPath;

         [ExcludeFromCodeCoverage]
        protected DocumentFileStorageBase(string rootPath, string rootLocalTempPath)
             : this(rootPath, rootLocalTempPath, FileUtil.MoveTo, new FeatureSetSwitch())
         { }

         /// <summary>
        /// Instatiate the DocumentFileStorage object.
        /// </summary>
        public DocumentFileStorageBase(string rootPath, string rootLocalTempPath, Action<FileInfo, FileInfo> fileMover, IFeatureSetSwitch featureSetSwitch)
        {
            _moveFile = fileMover;
            _rootPath = rootPath;
            _featureSetSwitch = featureSetSwitch;
            _rootLocalTempPath = rootLocalTempPath;
        }

        /// <summary>
        /// Attempts to save a document file, and return whether the file saved successfully or not.
        /// Moves the file into place on the file system.
        /// </summary>
        public bool SaveFile(SubmissionFile fileToSave)
        {
            // Only an empty TempFileName returns false. A missing upload or a missing local temp
            // copy throws ApplicationException instead of returning false.
            bool didSaveFile = true;
            if (string.IsNullOrEmpty(fileToSave.TempFileName))
            {
                didSaveFile = false;
                return didSaveFile;
            }

            // The name is rebuilt from FileId on every call and written back onto the input. For
            // example, FileId "7" with FilePath "A\B" gives FileName "7.pdf" and a target of
            // _rootPath\A\B\7.pdf. FilePath must be relative, because Path.Combine drops _rootPath
            // when its second part is rooted.
            fileToSave.FileName = string.Format("{0}.pdf", fileToSave.FileId);
            string targetFilePath = Path.Combine(fileToSave.FilePath, fileToSave.FileName);
            FileInfo targetFile = new FileInfo(Path.Combine(_rootPath, targetFilePath));

            ILog exceptionsLog = LogManager.GetLogger("Exception");

            FileInfo sourceFile = new FileInfo(fileToSave.TempFileName);
            if (sourceFile.Exists)
            {
                // DirectoryInfo.Create also makes any missing parent folders. The target folder is
                // prepared before either branch writes into it.
                CreateSubmissionFolderIfNecessary(Path.GetDirectoryName(targetFile.FullName));
                
                if (_featureSetSwitch.IsEnabled("FileUploadVirusScan"))
                {
                    FileInfo localTempTargetFile = new FileInfo(Path.Combine(_rootLocalTempPath, targetFilePath));
                    CreateSubmissionFolderIfNecessary(Path.GetDirectoryName(localTempTargetFile.FullName));
                    _moveFile(sourceFile, localTempTargetFile);

                    
                    // This is checked after the move. If the mover left nothing at the local temp
                    // path, the upload is treated as lost and the target under the root is never
                    // written.
                    if (localTempTargetFile.Exists)
                    {
                        // Overwrite is on, so an earlier stored file with the same FileId and
                        // FilePath is replaced.
                        File.Copy(localTempTargetFile.FullName, targetFile.FullName, true);

                        exceptionsLog.DebugFormat(@"DocumentFileStorageBase.SaveFile saved th.
Source File exists: {0}
Local Temp File exists {1}
Source File path: {2}
Local Temp File Path: {3}"
                            , sourceFile.Exists, localTempTargetFile.Exists, fileToSave.TempFileName
                            , localTempTargetFile);
                    }
                    else
                    {
                        exceptionsLog.WarnFormat(@"DocumentFileStorageBase.SaveFile error.
Source File exists: {0}
Local Temp File exists {1}
Source File path: {2}
Local Temp File Path: {3}"
                            , sourceFile.Exists, localTempTargetFile.Exists, fileToSave.TempFileName
                            , localTempTargetFile);
                        throw new ApplicationException(string.Format("Document file not saved. The uploaded file did not save in local temp path."));
                    }
                }
                else
                {
                    _moveFile(sourceFile, targetFile);
                }                
            }
            else
            {
                exceptionsLog.WarnFormat(@"DocumentFileStorageBase.SaveFile error.
Source File exists: {0}
TargetFile exists {1}
Source File path: {2}
Target File Path: {3}"
                    , sourceFile.Exists, targetFile.Exists, fileToSave.TempFileName, targetFilePath);
                throw new ApplicationException(string.Format("Document file not saved. The uploaded file does not exist"));
            }

            return didSaveFile;
        }

        protected virtual string GetFileName(SubmissionFile fileToSave)
        {
            return string.Format("{0}.pdf", fileToSave.FileId);
        }

        public string GetFullSubmissionPath(SubmissionFile file)
        {
            return Path.Combine(_rootPath, file.FilePath);
        }

        public virtual bool IsNewFileByFileSize(SubmissionFile file)
        {
            string filepath = Path.Combine(file.FilePath, file.FileName);
            FileInfo fileToSave = new FileInfo(Path.Combine(_rootPath, filepath));
            // A file counts as new when nothing is stored at FilePath/FileName under the root, or
            // when its stored length differs from FileSize. For example, a stored 1024-byte file
            // with FileSize 1024 returns false.
            if (fileToSave.Exists)
            {
                return !(fileToSave.Length == file.FileSize);
            }
            return true;
        }

        /// <summary>
        /// Root Path.
        /// </summary>
        public string RootPath { get { return _rootPath; } }

        private static void CreateSubmissionFolderIfNecessary(string targetPath)
        {
            DirectoryInfo targetFolder = new DirectoryInfo(targetPath);

            if (!targetFolder.Exists)
            {
                targetFolder.Create();
            }
        }
    }
}
