using System;
using System.IO;
using NorroRen.Business.Domain;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using NorroRen.Tests.DataAccess;
using Xunit;

namespace NorroRen.Tests.Business
{
    // Document file storage on the file system, in a temporary folder each test creates and removes.
    public class DocumentFileStorageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "NorroRenStorage" + Guid.NewGuid().ToString("N"));
        private readonly string _root;
        private readonly string _local;

        public DocumentFileStorageTests()
        {
            _root = Path.Combine(_folder, "dfs");
            _local = Path.Combine(_folder, "local");
            // Only the parent folder exists; the root and local trees are left for SaveFile to
            // create when it needs them.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private SubmissionFile Upload(string content = "%PDF-1.4")
        {
            var temp = Path.Combine(_folder, "upload.tmp");
            File.WriteAllText(temp, content);
            // A file is stored at root/FilePath/FileId.pdf, and FileSize is compared with the
            // stored file's length.
            return new SubmissionFile { FileId = "F1", FilePath = Path.Combine("2024", "01", "T1"), TempFileName = temp, FileSize = content.Length };
        }

        [Fact]
        public void AnUploadMovesUnderTheRootAsFileIdPdfAndIsThenNotNewAtTheSameSize()
        {
            var storage = new DocumentFileStorage(_root, _local);
            var file = Upload();

            Assert.True(storage.SaveFile(file));

            var stored = Path.Combine(_root, "2024", "01", "T1", "F1.pdf");
            Assert.Equal("F1.pdf", file.FileName);
            Assert.Equal("%PDF-1.4", File.ReadAllText(stored));
            Assert.False(File.Exists(file.TempFileName));
            // Without the virus scan switch the local tree is never created.
            Assert.False(Directory.Exists(_local));
            Assert.Equal(Path.GetDirectoryName(stored), storage.GetFullSubmissionPath(file));
            // The stored file is 8 bytes, the same as FileSize, so it is not new; 99 differs, so
            // it is new.
            Assert.False(storage.IsNewFileByFileSize(file));
            file.FileSize = 99;
            Assert.True(storage.IsNewFileByFileSize(file));
            // F2 has no stored file, so it counts as new even at the matching size of 8.
            file.FileId = "F2";
            file.FileSize = 8;
            Assert.True(storage.IsNewFileByFileSize(file));
        }

        [Fact]
        public void WithTheVirusScanSwitchTheFileGoesThroughTheLocalTreeAndIsCopiedToTheRoot()
        {
            // With the switch on, the file is moved into the local tree, and that copy stays after
            // it is copied to the root.
            var storage = new DocumentFileStorage(_root, _local, FileUtil.MoveTo, new FeaturesOn("FileUploadVirusScan"));
            var file = Upload();

            Assert.True(storage.SaveFile(file));

            Assert.True(File.Exists(Path.Combine(_local, "2024", "01", "T1", "F1.pdf")));
            Assert.Equal("%PDF-1.4", File.ReadAllText(Path.Combine(_root, "2024", "01", "T1", "F1.pdf")));
            Assert.False(File.Exists(file.TempFileName));
        }

        [Fact]
        public void NoTempFileIsNotSavedAndAMissingUploadOrAVanishedLocalCopyThrows()
        {
            var storage = new DocumentFileStorage(_root, _local);
            var missing = Upload();
            File.Delete(missing.TempFileName);
            // This mover deletes the source instead of moving it, so no local copy appears and
            // SaveFile throws.
            var vanishing = new DocumentFileStorage(_root, _local, (source, target) => source.Delete(), new FeaturesOn("FileUploadVirusScan"));

            // An empty TempFileName returns false without throwing; a name whose file is gone
            // throws.
            Assert.False(storage.SaveFile(new SubmissionFile { FileId = "F1", FilePath = "x", TempFileName = "" }));
            Assert.Equal("Document file not saved. The uploaded file does not exist", Assert.Throws<ApplicationException>(() => storage.SaveFile(missing)).Message);
            Assert.Equal("Document file not saved. The uploaded file did not save in local temp path.", Assert.Throws<ApplicationException>(() => vanishing.SaveFile(Upload())).Message);
        }

        [Fact]
        public void TheSharedInstanceUsesTheConfiguredPathsUntilItIsReplaced()
        {
            try
            {
                // Setting null makes the next read build an instance from the configured paths,
                // and later reads give that same instance.
                DocumentFileStorage.Instance = null;
                Assert.Equal("/tmp/NorroRen/submissions", DocumentFileStorage.Instance.RootPath);
                Assert.Same(DocumentFileStorage.Instance, DocumentFileStorage.Instance);

                DocumentFileStorage.Instance = new DocumentFileStorage(_root, _local);
                Assert.Equal(_root, DocumentFileStorage.Instance.RootPath);
            }
            finally
            {
                // Resetting in finally leaves the configured instance for other tests, even when
                // an assertion fails.
                DocumentFileStorage.Instance = null;
            }
        }
    }
}
