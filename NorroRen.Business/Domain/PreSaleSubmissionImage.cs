/*
 * Looks up a pre-sale submission's file for a document and transaction and exposes the names and
 * existence flags of its thumbnail and full-size GIF images. The two-argument constructor keeps
 * only "CURRENT" files and uses the first one. The three-argument constructor picks a file by id
 * with DocumentBuilder.FindSubmissionFile. When no file is chosen, the names stay null and both
 * flags are false.
 */
using System.Collections.Generic;
using System.IO;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public class PreSaleSubmissionImage
    {
        private readonly List<SubmissionFile> _psSubmissionFiles;
        private readonly SubmissionFile _file;
        private readonly bool _thumbnailExists;
        private readonly bool _fullsizeExists;
        private readonly string _thumbnailName;
        private readonly string _fullsizeName;

        public PreSaleSubmissionImage(string documentId, string transactionId)
        {
            _psSubmissionFiles= SubmissionFileDAO.GetAllFilesByDocumentIdAndTransactionId(documentId, transactionId);
            // Status must equal "CURRENT" exactly. Any other value, including null, is dropped
            // before the first remaining file is taken.
            _psSubmissionFiles.RemoveAll(file => file.Status != "CURRENT");
            if (_psSubmissionFiles.Count > 0)
            {
                _file = _psSubmissionFiles[0];
                var imageName = Path.GetFileNameWithoutExtension(_file.FileName);
                // The flags come from the file record, not from a check on disk.
                _thumbnailExists = _file.ThumbnailExists;
                _fullsizeExists = _file.FullSizeExists;
                // Image names replace the file's extension; for example, FileName "7.pdf" gives
                // "7_T.gif" and "7_F.gif".
                _thumbnailName = string.Format("{0}{1}.gif", imageName, "_T");
                _fullsizeName = string.Format("{0}{1}.gif", imageName, "_F");
            }
        }

        public PreSaleSubmissionImage(string documentId, string fileId, string transactionId)
        {
            _psSubmissionFiles = SubmissionFileDAO.GetAllFilesByDocumentIdAndTransactionId(documentId, transactionId);

            // Searches the unfiltered list, so this constructor can pick a file whose Status is
            // not "CURRENT".
            _file = DocumentBuilder.FindSubmissionFile(_psSubmissionFiles, documentId, fileId);
            if (_file != null)
            {
                var imageName = Path.GetFileNameWithoutExtension(_file.FileName);
                _thumbnailExists = _file.ThumbnailExists;
                _fullsizeExists = _file.FullSizeExists;
                _thumbnailName = string.Format("{0}{1}.gif", imageName, "_T");
                _fullsizeName = string.Format("{0}{1}.gif", imageName, "_F");
            }
        }

        public string ImageName(string imageType)
        {
            switch (imageType)
            {
                // Only "_F" selects the full-size image. Any other imageType, including null,
                // falls back to the thumbnail, and ImageExists follows the same rule.
                case "_F":
                    return _fullsizeName;
                default:
                    return _thumbnailName;
            }
        }

        public string ImagePath
        {
            get
            {
                if (_psSubmissionFiles.Count > 0 && _file != null)
                {
                    return _file.FilePath;
                }
                return null;
            }
        }

        public bool ImageExists(string imageType)
        {
            switch (imageType)
            {
                case "_F":
                    return _fullsizeExists;
                default:
                    return _thumbnailExists;
            }
        }
    }
}
