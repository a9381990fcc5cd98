/*
 * Builds continuing-disclosure file data for a CUSIP or issue. Submission file DTOs are loaded
 * through a SubmissionFileDAO, and each one gets a confirmation flag looked up once per distinct
 * TorrotoId. The result is then either returned sorted or grouped into sub-type lists by
 * ContinuingDisclosureSubmissionFileDtoMapper. The static lookups create their own DAO, while
 * GetMostRecentCDForAFD reads through the injected one and formats its chosen dates as MM/dd/yyyy
 * strings, with "N/A" or "-" when nothing qualifies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.RegulatoryEvent
{
  public class ContinuingDisclosureDataFileDTOBuilder : IContinuingDisclosureDataFileDTOBuilder
  {

    /// <summary>
    /// Read only by GetLatestAnnualAndAuditedCds; the static lookups and the interface methods that
    /// forward to them create their own SubmissionFileDAO instead.
    /// </summary>
    private readonly ISubmissionFileDAO _submissionFileDao;

    public ContinuingDisclosureDataFileDTOBuilder(ISubmissionFileDAO submissionFileDAO)
    {
      _submissionFileDao = submissionFileDAO;
    }

    /// <summary>
    /// Defaults the injected DAO to a new SubmissionFileDAO when no instance is supplied.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public ContinuingDisclosureDataFileDTOBuilder() : this(new SubmissionFileDAO())
    {
      
    }

    /// <summary>
    /// The explicit interface members forward to the static methods, so interface callers get the
    /// same data as static callers and do not go through _submissionFileDao.
    /// </summary>
    List<ContinuingDisclosureSubTypeFilesDTO> IContinuingDisclosureDataFileDTOBuilder.GetCDSubTypeFileDTOByCusip9(string cusip)
    {
      return GetCDSubTypeFileDTOByCusip9(cusip);
    }

    List<ContinuingDisclosureSubTypeFilesDTO> IContinuingDisclosureDataFileDTOBuilder.GetCDSubTypeFileDTOByIssue(string issueOrHashId)
    {
      return GetCDSubTypeFileDTOByIssue(issueOrHashId);
    }

    List<ContinuingDisclosureSubTypeFilesDTO> IContinuingDisclosureDataFileDTOBuilder.GetCDSubTypeFileDTOByNonCusipIssue(string issueId)
    {
      return GetCDSubTypeFileDTOByNonCusipIssue(issueId);
    }

    List<ContinuingDisclosureSubmissionFileDTO> IContinuingDisclosureDataFileDTOBuilder.GetCDSubmissionFileDTOsByCusip(string cusip)
    {
      return GetCDSubmissionFileDTOsByCusip(cusip);
    }

    void IContinuingDisclosureDataFileDTOBuilder.UpdateConfirmationFlagFileDTO(IEnumerable<ContinuingDisclosureSubmissionFileDTO> submissionFileDTOs)
    {
      UpdateConfirmationFlagFileDTO(submissionFileDTOs);
    }

    bool IContinuingDisclosureDataFileDTOBuilder.IsConfirmedUser(string torrotoId)
    {
      return IsConfirmedUser(torrotoId);
    }
    public static List<ContinuingDisclosureSubTypeFilesDTO> GetCDSubTypeFileDTOByCusip9(string cusip)
    {
      var submissionFileDao = new SubmissionFileDAO();
      var submissionFileDtos = submissionFileDao.GetCDSubmissionFileDTOsByCusip(cusip);
      // Flags are set before mapping so the grouped sub-type lists carry them.
      UpdateConfirmationFlagFileDTO(submissionFileDtos);
      return new ContinuingDisclosureSubmissionFileDtoMapper().GetCdSubTypeFiles(submissionFileDtos);
    }

    public RecentAFDData GetMostRecentCDForAFD(string cusip)
    {
      var docDefs = new RecentAFDData();
      var latestAnnualAndAuditedCds = GetLatestAnnualAndAuditedCds(cusip);

      // Sorting by end date first makes GroupBy yield year-ends newest first, and each group keeps
      // only its earliest posting. The first year-end whose earliest posting is on or after that
      // year-end wins. If the newest year-end's first filing was posted before it ended, that
      // year-end is skipped and the next older one is tried.
      var filteredcdAFD = latestAnnualAndAuditedCds
        .OrderByDescending(x => x.DisclosureData.EndDate)
        .GroupBy(x => x.DisclosureData.EndDate)
        .Select(g => g.OrderBy(p => p.SubmissionFile.PostingDate).First()).FirstOrDefault(t => t.SubmissionFile.PostingDate >= t.DisclosureData.EndDate);

      // Within one end date this puts the newest posting first, which sets the order of AnnualDocs
      // and AuditedDocs.
      var orderedLatestAnnualAndAuditedCds = latestAnnualAndAuditedCds
        .OrderByDescending(x => x.DisclosureData.EndDate).ThenByDescending(x => x.SubmissionFile.PostingDate).ToList();

      // A null filteredcdAFD means no year-end had a qualifying posting.
      if (filteredcdAFD?.DisclosureData.EndDate != null && (filteredcdAFD.SubmissionFile.PostingDate != null))
      {
        docDefs.FYE = Convert.ToDateTime(filteredcdAFD.DisclosureData.EndDate).ToString("MM/dd/yyyy");
        docDefs.PostedDate = Convert.ToDateTime(filteredcdAFD.SubmissionFile.PostingDate).ToString("MM/dd/yyyy");
        // These lists take every filing of the sub-type for the chosen end date, not only the
        // earliest one whose posting date went into PostedDate.
        docDefs.AnnualDocs = orderedLatestAnnualAndAuditedCds.Where(x => x.DisclosureData.DisclosureSubType == ContinuingDisclosureSubType.Annual && x.DisclosureData.EndDate == filteredcdAFD.DisclosureData.EndDate).Select(x => x.SubmissionFile).ToList();
        docDefs.AuditedDocs = orderedLatestAnnualAndAuditedCds.Where(x => x.DisclosureData.DisclosureSubType == ContinuingDisclosureSubType.Audited && x.DisclosureData.EndDate == filteredcdAFD.DisclosureData.EndDate).Select(x => x.SubmissionFile).ToList();
      }
      else
      {
        // AnnualDocs and AuditedDocs are not assigned on this path and keep whatever RecentAFDData
        // starts with.
        docDefs.FYE = "N/A";
        docDefs.PostedDate = "N/A";
      }

      // Set on every path, including "N/A". It uses only yearEnded filings, so it can name a
      // different year-end than FYE.
      docDefs.BlueFYE = GetLatestYearEndCdEndDate(latestAnnualAndAuditedCds);
      return docDefs;
    }

    private List<ContinuingDisclosureSubmissionFileDTO> GetLatestAnnualAndAuditedCds(string cusip)
    {
      // Today is midnight, so an end date carrying a time later on the current day is filtered
      // out.
      var currentDate = DateTime.Today;
      // Keeps only Annual and Audited filings for yearEnded or otherPeriodBeginning periods whose end date
      // is not after today. A null EndDate compares false and drops the row.
      var cdSubmissionFilesAnnualAndAudited = _submissionFileDao.GetCDSubmissionFileDTOsByCusip(cusip).ToList().FindAll(s =>
        s.DisclosureData.DisclosureSubType == ContinuingDisclosureSubType.Annual ||
        s.DisclosureData.DisclosureSubType == ContinuingDisclosureSubType.Audited)
        .Where(s => s.DisclosureData.EndDate <= currentDate && (s.DisclosureData.PeriodType == ContinuingDisclosurePeriodType.yearEnded ||
                                                                s.DisclosureData.PeriodType ==
                                                                ContinuingDisclosurePeriodType.otherPeriodBeginning))
        .ToList();
      return cdSubmissionFilesAnnualAndAudited;
    }

    private string GetLatestYearEndCdEndDate(List<ContinuingDisclosureSubmissionFileDTO> latestAnnualAndAuditedCds)
    {
      // Only yearEnded periods count here, so otherPeriodBeginning filings that can drive FYE are
      // ignored.
      var latestCd = latestAnnualAndAuditedCds.Where(s => s.DisclosureData.PeriodType == ContinuingDisclosurePeriodType.yearEnded)
        .OrderByDescending(x => x.DisclosureData.EndDate)
        .FirstOrDefault();
      if (latestCd == null || latestCd.DisclosureData.EndDate == null)
      {
        return "-";
      }

      return latestCd.DisclosureData.EndDate.Value.ToString("MM/dd/yyyy");
    }

    /// <summary>
    /// Maps the caller's list as given; confirmation flags are not set here.
    /// </summary>
    public List<ContinuingDisclosureSubTypeFilesDTO> GetCdSubTypesFilesFromSubmissionFiles(List<ContinuingDisclosureSubmissionFileDTO> cdFileDTOs)
    {
      var mapper = new ContinuingDisclosureSubmissionFileDtoMapper();
      var cdSubTypeFiles = mapper.GetCdSubTypeFiles(cdFileDTOs);
      return cdSubTypeFiles;
    }

    /// <summary>
    /// Same load, flag and map sequence as the CUSIP lookup, keyed by issue or hash id.
    /// </summary>
    public static List<ContinuingDisclosureSubTypeFilesDTO> GetCDSubTypeFileDTOByIssue(string issueOrHashId)
    {
      var submissionFileDao = new SubmissionFileDAO();
      var submissionFileDtos = submissionFileDao.GetCDSubmissionFileDTOsByIssue(issueOrHashId);
      UpdateConfirmationFlagFileDTO(submissionFileDtos);
      return new ContinuingDisclosureSubmissionFileDtoMapper().GetCdSubTypeFiles(submissionFileDtos);
    }

    public static List<ContinuingDisclosureSubTypeFilesDTO> GetCDSubTypeFileDTOByNonCusipIssue(string issueId)
    {
      var submissionFileDao = new SubmissionFileDAO();
      // Same sequence again, using the DAO's non-CUSIP issue query.
      var submissionFileDtos = submissionFileDao.GetCDSubmissionFileDTOsByNonCusipIssue(issueId);
      UpdateConfirmationFlagFileDTO(submissionFileDtos);
      return new ContinuingDisclosureSubmissionFileDtoMapper().GetCdSubTypeFiles(submissionFileDtos);
    }

    public static List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOsByCusip(string cusip)
    {
      var submissionFileDao = new SubmissionFileDAO();
      // Sorted newest posting first before flags are set, and returned flat rather than grouped.
      var submissionFileDtos = submissionFileDao.GetCDSubmissionFileDTOsByCusip(cusip).OrderByDescending(s => s.SubmissionFile.PostingDate).ToList();
      UpdateConfirmationFlagFileDTO(submissionFileDtos);
      return submissionFileDtos;
    }
    /// <summary>
    /// Sets ConfirmationFlag on every DTO in the sequence.
    /// </summary>
    public static void UpdateConfirmationFlagFileDTO(IEnumerable<ContinuingDisclosureSubmissionFileDTO> submissionFileDTOs)
    {
      // The cache lives for one call only. For files with ids A, A and empty, A is looked up once
      // and reused, and the empty id gets true with no lookup. Keys use the default case-sensitive
      // string comparison.
      var confirmationStatusCache = new Dictionary<string, bool>(20);
      foreach (var submissionFileDTO in submissionFileDTOs)
      {
        if (!string.IsNullOrEmpty(submissionFileDTO.TorrotoId))
        {
          if (confirmationStatusCache.ContainsKey(submissionFileDTO.TorrotoId))
          {
            submissionFileDTO.ConfirmationFlag = confirmationStatusCache[submissionFileDTO.TorrotoId];
          }
          else
          {
            submissionFileDTO.ConfirmationFlag = IsConfirmedUser(submissionFileDTO.TorrotoId);
            confirmationStatusCache[submissionFileDTO.TorrotoId] = submissionFileDTO.ConfirmationFlag;
          }
        }
        else
        {
          // A null or empty TorrotoId is treated as confirmed.
          submissionFileDTO.ConfirmationFlag = true;
        }
      }
    }

    public static bool IsConfirmedUser(string torrotoId)
    {
      // A new GatewayDataMerger is created on each call, so repeated ids are only saved by the
      // caller's cache.
      var mergeDataProvider = new GatewayDataMerger();
      return mergeDataProvider.GetConfirmationStatus(torrotoId);
    }
  }

  
}
