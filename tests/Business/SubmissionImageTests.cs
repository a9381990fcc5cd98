using Emma.Config;
using NorroRen.Business.Domain;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.Business
{
    // Preview images of pre-sale and official-statement documents.
    public class SubmissionImageTests
    {
        internal const string FileColumns = "transaction_id, file_id, document_id, file_name, file_path, file_order, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, update_user, file_desc, file_status, file_posting_date_time, source_file";

        internal static Database Files(params object[][] rows)
        {
            var db = Fresh();
            db.Answer("pkg_submission.sp_get_all_document_files", Named(FileColumns, rows));
            return db;
        }

        [Fact]
        public void TheFirstCurrentFileGivesTheImageNamesPathAndFlags()
        {
            // F0 is skipped as NOTCURRENT and F2 as coming after F1, so every answer comes from
            // F1. F2's IMAGE_T must not make the _T image exist.
            Files(R("file_id", "F0", "document_id", "D1", "file_status", "NOTCURRENT", "IMAGE_T", 1m),
                R("file_id", "F1", "document_id", "D1", "file_path", "/2024/T1", "IMAGE_F", 1m), R("file_id", "F2", "document_id", "D1", "IMAGE_T", 1m));

            var image = new PreSaleSubmissionImage("D1", "T1");

            // Names are built from the file id whether or not the flag is set, and a null suffix
            // gives the _T name.
            Assert.Equal(new[] { "F1_F.gif", "F1_T.gif", "F1_T.gif", "/2024/T1" }, new[] { image.ImageName("_F"), image.ImageName("_T"), image.ImageName(null), image.ImagePath });
            Assert.Equal(new[] { true, false }, new[] { image.ImageExists("_F"), image.ImageExists("_T") });
            var sent = Sent("pkg_submission.sp_get_all_document_files");
            Assert.Equal(new[] { "D1", "T1" }, new[] { sent["p_document_id"], sent["p_transaction_id"] });
        }

        [Fact]
        public void AChosenFileMayBeArchivedAndNoFileGivesNoImage()
        {
            Files(R("file_id", "F0", "document_id", "D1", "file_status", "NOTCURRENT", "IMAGE_T", 1m));

            // A named file id is used even when that file is NOTCURRENT.
            var chosen = new PreSaleSubmissionImage("D1", "F0", "T1");
            var none = new OSSubmissionImage("D1", "T1");
            var unknown = new PreSaleSubmissionImage("D1", "F9", "T1");

            Assert.Equal(new object[] { "F0_T.gif", true }, new object[] { chosen.ImageName("_T"), chosen.ImageExists("_T") });
            // With no file found, the name and path are null rather than empty.
            Assert.Equal(new object[] { null, null, false }, new object[] { none.ImageName("_F"), none.ImagePath, none.ImageExists("_F") });
            Assert.Null(unknown.ImagePath);
        }
    }
}
