/*
 * Groups continuing disclosure submission file records into runs of adjacent records that share a
 * disclosure subtype, then sorts the groups. Each group takes its type, subtype, other text, short
 * text and category end date from its first record. A subtype that appears again after a different
 * one starts a new group.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Emma.Config;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain.RegulatoryEvent
{ 
    public class ContinuingDisclosureSubmissionFileDtoMapper
    {      
        private readonly IFeatureSetSwitch _featureSwitch;

        public ContinuingDisclosureSubmissionFileDtoMapper(IFeatureSetSwitch featureSwitch)
        {           
            _featureSwitch = featureSwitch;
        }
        
        [ExcludeFromCodeCoverage]
        public ContinuingDisclosureSubmissionFileDtoMapper()
            : this(new FeatureSetSwitch())
        {
        }
        
        /// <summary>
        /// Null or empty input returns an empty list. For example, records with subtypes A, A, B, A
        /// give three groups: A with two records, then B, then A with one.
        /// </summary>
        public List<ContinuingDisclosureSubTypeFilesDTO> GetCdSubTypeFiles(List<ContinuingDisclosureSubmissionFileDTO> cdFileDtOs)
        {
            var cdFilesList = new List<ContinuingDisclosureSubTypeFilesDTO>();
            // Acts as a placeholder so the count checks work before any real group exists.
            var cdFileDTO = new ContinuingDisclosureSubTypeFilesDTO();
            if (cdFileDtOs != null && cdFileDtOs.Count > 0)
            {
                // No subtype yet, so the first item always starts a group with its header fields.
                ContinuingDisclosureSubType? disclosureSubType = null;
                foreach (var item in cdFileDtOs)
                {
                    if (disclosureSubType != item.DisclosureData.DisclosureSubType)
                    {
                        // Adds the finished group; the count check keeps the empty placeholder out
                        // of the result.
                        if (cdFileDTO.CDFileDTOList.Count > 0)
                        {
                            cdFilesList.Add(cdFileDTO);
                        }
                        disclosureSubType = item.DisclosureData.DisclosureSubType;
                        cdFileDTO = new ContinuingDisclosureSubTypeFilesDTO();
                        cdFileDTO.DisclosureType = item.DisclosureType;
                        cdFileDTO.DisclosureSubType = item.DisclosureData.DisclosureSubType;
                        cdFileDTO.OtherText = item.DisclosureData.OtherText;
                        cdFileDTO.DisclosureSubTypeShortText = item.DisclosureData.DisclosureSubTypeShortText;
                        cdFileDTO.CategoryActiveToDate = item.DisclosureData.CategoryActiveToDate;
                    }
                    cdFileDTO.CDFileDTOList.Add(item);
                }
                // The last group is never followed by a subtype change, so it is added here.
                if (cdFileDTO.CDFileDTOList.Count > 0)
                {
                    cdFilesList.Add(cdFileDTO);
                }
            }
            // Uses the default comparer of ContinuingDisclosureSubTypeFilesDTO, so the output
            // order can differ from the input order.
            cdFilesList.Sort();
            return cdFilesList;
        }
			
    }
}
