/*
 * Turns a pasted block of CUSIP entries into validated securities plus a map of rejected entries.
 * ProcessSearchString resets all state, splits the text and passes each token through
 * CusipValidator. A 9-character result becomes one SubmitterSecurity, and a 6-character result,
 * when allowed, is expanded through IssuerDAO into the issuer's securities. Anything else is
 * recorded as an error. The properties reflect only the most recent call.
 */
using System;
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Domain
{
    [Serializable]
    public class BulkUploadDelegator : IBulkUploadDelegator
    {
        private readonly List<string> _validatedCUSIP6s = new List<string>();
        /// <summary>
        /// Split with RemoveEmptyEntries drops empty pieces, so "A,,B" or a trailing line break
        /// yields just A and B. Spaces are not delimiters, so "A, B" passes " B" to the validator.
        /// </summary>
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
            // Results from any earlier call, the exceeded flag included, are discarded first.
            Clear();
            var cusips = searchString.Split(_stringDelimiters, StringSplitOptions.RemoveEmptyEntries);

            foreach (var cusip in cusips)
            {
                var cusipValidator = new CusipValidator(cusip, true);
                var validCusip = cusipValidator.GetValidCusip();
                if (!String.IsNullOrEmpty(validCusip))
                {
                    if (validCusip.Length == 9)
                    {
                        var submitterSecurity = new SubmitterSecurity();
                        var security = new Security();
                        security.Cusip9 = validCusip;
                        security.Cusip6 = cusipValidator.GetCusip6();
                        security.CusipIssueCode = cusipValidator.GetCusipIssue(); ;
                        security.CusipCheckDigit = cusipValidator.CheckDigit.ToString();
                        submitterSecurity.Security = security;
                        submitterSecurity.SelectedForContinuingDisclosure = true;

                        // Indexer assignment lets a repeated CUSIP9 replace the earlier entry
                        // instead of throwing, so the count grows only for new CUSIPs.
                        _submitterSecuritiesDictionary[validCusip] = submitterSecurity;
                    }
                    else if (validCusip.Length == 6 && allowCusip6 == true)
                    {
                        _validatedCUSIP6s.Add(validCusip);
                        // Each CUSIP6 token gets its own lookup. A CUSIP6 listed twice is looked
                        // up and recorded twice, though its securities collapse into single
                        // dictionary entries.
                        var issuerWithSecurities = new IssuerDAO().GetIssuerDetailsWithSecuritiesForAGivenCusip(validCusip);
                        _issuerWithSecuritiesList.Add(issuerWithSecurities);
                        AddToSubmitterSecuritiesDictionary(issuerWithSecurities.SubmitterSecurities);
                    }
                    else
                    {
                        // Reached for a 6-character CUSIP when allowCusip6 is false, or for any
                        // other length the validator returns.
                        _errorDictionary[cusip.Trim()] = "Invalid CUSIP";
                    }
                }
                else
                {
                    _errorDictionary[cusip.Trim()] = "Invalid CUSIP";
                }

                // The limit is checked after each token, so a CUSIP6 can overshoot it. With a
                // limit of 10 and 8 entries, an issuer adding 5 leaves 13 entries and sets the
                // flag. Reaching the limit exactly on the last token also sets it.
                if (stopProcessingAtRecord > 0 && _submitterSecuritiesDictionary.Count >= stopProcessingAtRecord)
                {
                    _maxRecordsExceeded = true;
                    break;
                }
            }
        }


        private void AddToSubmitterSecuritiesDictionary(IEnumerable<SubmitterSecurity> submitterSecurities)
        {
            foreach (var ss in submitterSecurities)
            {
                // Issuer securities are validated again, and only those with a valid CUSIP9 are
                // kept.
                var cusipValidator = new CusipValidator(ss.Security.Cusip9);
                if (cusipValidator.GetValidCusip() != null)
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
        /// ValidatedCUSIP9s and SubmitterSecurities return fresh copies. ValidatedCUSIP6s and
        /// IssuerWithSecuritiesList return the internal lists, which the next call clears.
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
