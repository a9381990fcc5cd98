/*
 * Reports whether a continuing-disclosure sub-type file entry is expired; entries of sub-type
 * BankLoanPre never count as expired here.
 */
namespace NorroRen.Business.DataAccess.DTO
{
    using NorroRen.BusinessModel.Model;
    public static class CdDtoExt
    {
        public static bool IsExpiredAndNotBankLoan(this ContinuingDisclosureSubTypeFilesDTO cdSubTypeFilesDto)
        {
            return cdSubTypeFilesDto.Expired && (cdSubTypeFilesDto.DisclosureSubType != ContinuingDisclosureSubType.BankLoanPre);
        }
    }
}
