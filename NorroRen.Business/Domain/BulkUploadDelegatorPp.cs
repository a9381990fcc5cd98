/*
 * Performs the same token parsing as BulkUploadDelegator but with different lookups. Here the
 * validator is built with validateSecurity set, and a 9-character result is stored with only
 * Cusip9 filled in. A 6-character result is expanded through DsaSearchPpDao, which can leave out
 * matured or completely called securities, and is then mapped by MapToIssuerWithSecurities. State
 * is cleared on each call and keyed by CUSIP9, so the properties hold only the last call's
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emma.UtilityCommon;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    [Serializable]
    public class BulkUploadDelegatorPp : IBulkUploadDelegator, IBulkUploadDelegatorPp
    {
        private readonly List<string> _validatedCUSIP6s = new List<string>();
        private readonly string[] _stringDelimiters = new[] { ",", "\r\n", "\r", "\n", ";", "\t", "|" };
        private readonly Dictionary<String, String> _errorDictionary = new Dictionary<String, String>();
        private readonly Dictionary<String, SubmitterSecurity> _submitterSecuritiesDictionary = new Dictionary<String, SubmitterSecurity>();
        private readonly List<IssuerWithSecurities> _issuerWithSecuritiesList = new List<IssuerWithSecurities>();
        private bool _maxRecordsExceeded;
        public bool MaximumRecordsExceeded
        {
            get { return _maxRecordsExceeded; }
        }

        public void ProcessSearchString(string searchString, bool allowCusip6, int stopProcessingAtRecord = 0)
        {
            // The overload without filters includes matured and called securities.
            ProcessSearchString(searchString, allowCusip6, false, false, stopProcessingAtRecord);
        }
        public void ProcessSearchString(string searchString, bool allowCusip6, bool excludeMatured, bool excludeCompletelyCalled, int stopProcessingAtRecord = 0)
        {
            // Clearing first means no results from an earlier call survive, even when the new
            // input yields no tokens.
            Clear();
            var cusips = searchString.Split(_stringDelimiters, StringSplitOptions.RemoveEmptyEntries);

            foreach (var cusip in cusips)
            {
                var cusipValidator = new CusipValidator(cusip, true, validateSecurity:true);
                var validCusip = cusipValidator.ValidCusip;
                if (!String.IsNullOrEmpty(validCusip))
                {
                    if (validCusip.Length == 9)
                    {
                            // Only the CUSIP9 is carried. No Cusip6, issue code, check digit or
                            // SelectedForContinuingDisclosure is set here, unlike
                            // BulkUploadDelegator.
                            _submitterSecuritiesDictionary[validCusip] = new SubmitterSecurity {Security = new Security {Cusip9 = validCusip}};
                     }
                    else if (validCusip.Length == 6 && allowCusip6 == true)
                    {
                        _validatedCUSIP6s.Add(validCusip);
                        // Each CUSIP6 gets its own query with a one-element list, and both
                        // exclusion flags are passed straight through.
                        var securities = new DsaSearchPpDao().GetSecurityC9sByCusip6(new List<string>{validCusip}, 
                            excludeMatured, excludeCompletelyCalled);
                        var issuerWithSecurities = MapToIssuerWithSecurities(securities);
                        _issuerWithSecuritiesList.Add(issuerWithSecurities);
                        AddToSubmitterSecuritiesDictionary(issuerWithSecurities.SubmitterSecurities);
                    }
                    else
                    {
                        // A 6-character CUSIP lands here when allowCusip6 is false.
                        _errorDictionary[cusip.Trim()] = "Invalid CUSIP";
                    }
                }
                else
                {
                    _errorDictionary[cusip.Trim()] = "Invalid CUSIP";
                }

                // Zero or a negative limit means no limit.
                if (stopProcessingAtRecord > 0 && _submitterSecuritiesDictionary.Count >= stopProcessingAtRecord)
                {
                    // A whole issuer is added before the check, so the count can exceed the limit.
                    // The flag is also set when the limit is hit exactly, even on the last token.
                    _maxRecordsExceeded = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Builds an IssuerWithSecurities whose only filled member is SubmitterSecurities, with
        /// each C9InfoPp's SecurityId becoming a Cusip9. An empty list gives an issuer with no
        /// securities, which adds nothing to the dictionary.
        /// </summary>
        public IssuerWithSecurities MapToIssuerWithSecurities(List<C9InfoPp> list)
        {
            return new IssuerWithSecurities
            {
                SubmitterSecurities = list.Select( i => new SubmitterSecurity
                {
                    Security = new Security {Cusip9= i.SecurityId }
                }).ToList()
            };
        }

        private void AddToSubmitterSecuritiesDictionary(IEnumerable<SubmitterSecurity> submitterSecurities)
        {
            foreach (var ss in submitterSecurities)
            {
                // Each mapped SecurityId is validated again without the extra flags. Only valid
                // ones are stored, overwriting any entry with the same CUSIP9.
                var cusipValidator = new CusipValidator(ss.Security.Cusip9);
                if (cusipValidator.ValidCusip != null)
                {
                    _submitterSecuritiesDictionary[ss.Security.Cusip9] = ss;
                }
            }
        }

        private void Clear()
        {
            _validatedCUSIP6s.Clear();
            _issuerWithSecuritiesList.Clear();
            _submitterSecuritiesDictionary.Clear();
            _errorDictionary.Clear();
            _maxRecordsExceeded = false;
        }

        public Dictionary<String, String> ErrorDictionary { get { return _errorDictionary; } }
        /// <summary>
        /// The CUSIP9 and security lists are copies, while ValidatedCUSIP6s and
        /// IssuerWithSecuritiesList are the live lists that the next call empties.
        /// </summary>
        public List<String> ValidatedCUSIP9s { get { return new List<String>(_submitterSecuritiesDictionary.Keys); } }
        public List<String> ValidatedCUSIP6s { get { return _validatedCUSIP6s; } }
        public List<SubmitterSecurity> SubmitterSecurities
        {
            get
            {
                return new List<SubmitterSecurity>(_submitterSecuritiesDictionary.Values);
            }
        }
        public List<IssuerWithSecurities> IssuerWithSecuritiesList { get { return _issuerWithSecuritiesList; } }
    }
}
