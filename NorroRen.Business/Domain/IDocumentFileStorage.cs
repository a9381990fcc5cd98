/*
 * Saves submission files, resolves each file's full path, exposes a root path, and judges whether
 * a file is new by its size.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public interface IDocumentFileStorage
    {
        bool SaveFile(SubmissionFile fileToSave);
        string GetFullSubmissionPath(SubmissionFile file);
        string RootPath { get; }
        bool IsNewFileByFileSize(SubmissionFile file);
    }
}
