/*
 * Checks an ARS or VRDO search form, setting _isValid false and appending a user-facing message
 * for each failure rather than stopping at the first. Validate runs every check in sequence: a "no
 * criteria" test chosen by search type, CUSIP normalization, the base class's ValidateDateRange
 * for each date pair, date order comparisons only when all pairs passed, then numeric range and
 * liquidity provider text checks. Validate only ever sets _isValid to false and never clears
 * ValidationMessages, so both persist on the instance across calls.
 */
using System;
using System.Collections.Generic;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.Validation {
    public class ArsVrdoSearchValidator : SearchValidatorBase {
        /// <summary>
        /// Comparer&lt;DateTime?&gt;.Default ranks null below any date and equal to null, so a null
        /// begin never trips the "&gt; 0" checks below, while a real begin against a null end
        /// would.
        /// </summary>
        private readonly Comparer<DateTime?> _dateComparer = Comparer<DateTime?>.Default;

        /// <summary>
        /// Messages from every Validate call on this instance accumulate in this list.
        /// </summary>
        public ArsVrdoSearchValidator() {
            ValidationMessages = new List<string>();
        }

        public void Validate(ArsVrdoSearchCriteriaForm searchCriteriaForm) {
            // Each "no criteria" test applies only to its own search type: an ARS form needs any
            // one field or checkbox, a VRDO form needs at least one reset date.
            if (searchCriteriaForm.SearchType == ArsVrdoSearchType.ARS && CriteriaNotSpecifiedArsSearch(searchCriteriaForm)) {
                _isValid = false;
                ValidationMessages.Add("You must enter search criteria in at least one field.");
            }

            if (searchCriteriaForm.SearchType == ArsVrdoSearchType.VRDO && CriteriaNotSpecifiedVrdoSearch(searchCriteriaForm)) {
                _isValid = false;
                ValidationMessages.Add("At least Reset Date \"from\" or Reset Date \"to\" is required.");
            }

            // On success this overwrites criteria.Cusip with the value CusipValidator returns, so
            // the caller's form holds the normalized CUSIP afterwards.
            ValidateCusip(searchCriteriaForm);

            // Ordering checks parse the date strings, so they run only when every pair passed
            // AreAllDatesValid; otherwise only the flag is set here.
            if (AreAllDatesValid(searchCriteriaForm)) {
                CompareDateRanges(searchCriteriaForm);
            } else {
                _isValid = false;
            }

            // These run regardless of earlier failures, so one call can report problems in every
            // section of the form.
            ValidateNumericFields(searchCriteriaForm);
            ValidateLiquidityFacilityProviderIdentity(searchCriteriaForm);
        }

        /// <summary>
        /// Each begin/end pair goes to the base ValidateFloats with the label used in its messages;
        /// the five pairs are checked independently.
        /// </summary>
        private void ValidateNumericFields(ArsVrdoSearchCriteriaForm searchCriteriaForm) {
            ValidateFloats(searchCriteriaForm.InterestRateBegin, searchCriteriaForm.InterestRateEnd,
                           "Interest Rate");

            ValidateFloats(searchCriteriaForm.MinimumRateBegin, searchCriteriaForm.MinimumRateEnd,
                           "Minimum Rate");

            ValidateFloats(searchCriteriaForm.MaximumRateBegin, searchCriteriaForm.MaximumRateEnd,
                           "Maximum Rate");

            ValidateFloats(searchCriteriaForm.ResetPeriodBegin, searchCriteriaForm.ResetPeriodEnd,
                           "Reset Period");

            ValidateFloats(searchCriteriaForm.BidToCoverRatioBegin, searchCriteriaForm.BidToCoverRatioEnd,
                           "Bid to Cover Ratio");
        }

        /// <summary>
        /// Each range is compared only when both ends are non-empty; a begin later than its end
        /// adds one message, and equal dates pass because only a positive comparison fails.
        /// </summary>
        private void CompareDateRanges(ArsVrdoSearchCriteriaForm criteria) {
            if (!string.IsNullOrEmpty(criteria.MaturityDateBegin) && !string.IsNullOrEmpty(criteria.MaturityDateEnd)) {
                if (_dateComparer.Compare(ValueParser.ParseDate(criteria.MaturityDateBegin),
                                          ValueParser.ParseDate(criteria.MaturityDateEnd)) > 0) {
                    _isValid = false;
                    ValidationMessages.Add("Maturity Date To must be later than Maturity Date From.");
                }
            }

            // For VRDO searches the auction date fields hold the reset dates, so this one method
            // covers both search types.
            ValidateAuctionDate(criteria);

            if (!string.IsNullOrEmpty(criteria.RateEffectiveDateBegin) && !string.IsNullOrEmpty(criteria.RateEffectiveDateEnd)) {
                if (_dateComparer.Compare(ValueParser.ParseDate(criteria.RateEffectiveDateBegin),
                                          ValueParser.ParseDate(criteria.RateEffectiveDateEnd)) > 0) {
                    _isValid = false;
                    ValidationMessages.Add("Rate Effective Date To must be later than Rate Effective Date From.");
                }
            }

            if (!string.IsNullOrEmpty(criteria.LiquidityFacilityExpirationDateBegin) &&
                !string.IsNullOrEmpty(criteria.LiquidityFacilityExpirationDateEnd)) {
                if (_dateComparer.Compare(ValueParser.ParseDate(criteria.LiquidityFacilityExpirationDateBegin),
                    ValueParser.ParseDate(criteria.LiquidityFacilityExpirationDateEnd)) > 0) {
                    _isValid = false;
                    ValidationMessages.Add("Liquidity Facility Expiration Date To must be later than Liquidity Facility Expiration Date From.");
                }
            }
        }

        private void ValidateAuctionDate(ArsVrdoSearchCriteriaForm criteria) {
            if (!string.IsNullOrEmpty(criteria.AuctionDateBegin) && !string.IsNullOrEmpty(criteria.AuctionDateEnd)) {
                if (_dateComparer.Compare(ValueParser.ParseDate(criteria.AuctionDateBegin),
                    ValueParser.ParseDate(criteria.AuctionDateEnd)) > 0) {
                    _isValid = false;
                    // The wording follows the search type so VRDO users see "Reset Date" instead
                    // of "Auction Date".
                    ValidationMessages.Add(criteria.SearchType == ArsVrdoSearchType.VRDO
                                               ? "Reset Date \"to\" must be later than Reset Date \"from\"."
                                               : "Auction Date To must be later than Auction Date From.");
                }

                // The span limit applies to VRDO searches only, and only when end is after begin.
                // End must be earlier than begin plus 31 days: a 30-day difference passes, a
                // 31-day difference fails. DateTime.Parse throws on text it cannot read; this path
                // is reached only after AreAllDatesValid returned true.
                if (criteria.SearchType == ArsVrdoSearchType.VRDO && _dateComparer.Compare(ValueParser.ParseDate(criteria.AuctionDateEnd), ValueParser.ParseDate(criteria.AuctionDateBegin)) > 0) {
                    if (DateTime.Parse(criteria.AuctionDateBegin).AddDays(31) <= DateTime.Parse(criteria.AuctionDateEnd)) {
                        _isValid = false;
                        ValidationMessages.Add("Reset Date range may not span more than 31 days.");
                    }
                }
            }
        }

        /// <summary>
        /// Uses &amp;= rather than &amp;&amp; so every pair is checked and can report its own
        /// problem even after an earlier pair failed; the result is true only if all four pairs
        /// pass.
        /// </summary>
        private bool AreAllDatesValid(ArsVrdoSearchCriteriaForm criteria) {
            var datesValid = true;

            if (criteria.SearchType == ArsVrdoSearchType.VRDO) {
                // VRDO forms keep reset dates in the auction fields but pass the reset-date
                // control names as keys.
                datesValid &= ValidateDateRange(criteria.AuctionDateBegin, "resetDateBeginTextBox", criteria.AuctionDateEnd, "resetDateEndTextBox");
            } else {
                datesValid &= ValidateDateRange(criteria.AuctionDateBegin, "auctionDateBeginTextBox", criteria.AuctionDateEnd, "auctionDateEndTextBox");
            }

            datesValid &= ValidateDateRange(criteria.MaturityDateBegin, "maturityDateBeginTextBox", criteria.MaturityDateEnd, "maturityDateEndTextBox");
            datesValid &= ValidateDateRange(criteria.RateEffectiveDateBegin, "rateEffectiveDateBeginTextBox", criteria.RateEffectiveDateEnd, "rateEffectiveDateEndTextBox");
            datesValid &= ValidateDateRange(criteria.LiquidityFacilityExpirationDateBegin, "liquidityFacilityExpirationDateBegin", criteria.LiquidityFacilityExpirationDateEnd, "liquidityFacilityExpirationDateEnd");

            return datesValid;
        }

        /// <summary>
        /// An empty CUSIP is skipped; otherwise a null from GetValidCusip rejects it.
        /// </summary>
        private void ValidateCusip(ArsVrdoSearchCriteriaForm criteria) {
            if (!string.IsNullOrEmpty(criteria.Cusip)) {
                var cusipValidator = new CusipValidator(criteria.Cusip);
                if (cusipValidator.GetValidCusip() == null) {
                    ValidationMessages.Add("Please provide a valid CUSIP.");
                    _isValid = false;
                } else {
                    criteria.Cusip = cusipValidator.GetValidCusip();
                }
            }
        }

        /// <summary>
        /// Both checks run independently, so one value can add two messages. The length check trims
        /// first, so "  ab " counts as 2 characters and fails. A fresh SearchStringValidator is
        /// used each time so no earlier messages carry into its result.
        /// </summary>
        private void ValidateLiquidityFacilityProviderIdentity(ArsVrdoSearchCriteriaForm criteria) {
            if (!string.IsNullOrEmpty(criteria.LiquidityFacilityProviderIdentity)) {
                var stringValidator = new SearchStringValidator();
                if (!stringValidator.Validate(criteria.LiquidityFacilityProviderIdentity)) {
                    ValidationMessages.Add("Please enter Identity of Liquidity Provider using alphanumeric characters only.");
                    _isValid = false;
                }

                if (criteria.LiquidityFacilityProviderIdentity.Trim().Length < 3) {
                    ValidationMessages.Add("Please enter Identity of Liquidity Provider that is at least 3 characters long.");
                    _isValid = false;
                }
            }
        }

        /// <summary>
        /// True only when every text field is empty and every checkbox is unchecked; any single
        /// value, even one checked box, counts as criteria.
        /// </summary>
        private static bool CriteriaNotSpecifiedArsSearch(ArsVrdoSearchCriteriaForm searchCriteriaForm) {
            return
                string.IsNullOrEmpty(searchCriteriaForm.Cusip) &&
                string.IsNullOrEmpty(searchCriteriaForm.State) &&
                string.IsNullOrEmpty(searchCriteriaForm.SetByAuctionRateType) &&
                string.IsNullOrEmpty(searchCriteriaForm.SetByAgentRateType) &&
                string.IsNullOrEmpty(searchCriteriaForm.SetByFormulaRateType) &&
                string.IsNullOrEmpty(searchCriteriaForm.AllHoldRateRateType) &&
                string.IsNullOrEmpty(searchCriteriaForm.MaximumRateRateType) &&
                string.IsNullOrEmpty(searchCriteriaForm.AuctionDateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.AuctionDateEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.MaturityDateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.MaturityDateEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.InterestRateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.InterestRateEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.MinimumRateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.MinimumRateEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.MaximumRateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.MaximumRateEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.ResetPeriodBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.BidToCoverRatioBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.BidToCoverRatioEnd) &&
                searchCriteriaForm.AuctionParticipantDealer == false &&
                searchCriteriaForm.AuctionParticipantIssuer == false &&
                searchCriteriaForm.AuctionParticipantCustomer == false &&
                string.IsNullOrEmpty(searchCriteriaForm.ResetPeriodEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.RateEffectiveDateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.RateEffectiveDateEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.LiquidityFacilityExpirationDateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.LiquidityFacilityExpirationDateEnd) &&
                string.IsNullOrEmpty(searchCriteriaForm.LiquidityFacilityProviderIdentity) &&
                searchCriteriaForm.LiquidityFacilityStandbyBondPurchaseAgreement == false &&
                searchCriteriaForm.LiquidityFacilityLetterOfCredit == false &&
                searchCriteriaForm.LiquidityFacilitySelfLiquidity == false;
        }

        /// <summary>
        /// For VRDO only the reset dates, stored in the auction date fields, count as criteria;
        /// other fields alone do not satisfy the search.
        /// </summary>
        private static bool CriteriaNotSpecifiedVrdoSearch(ArsVrdoSearchCriteriaForm searchCriteriaForm) {
            return
                string.IsNullOrEmpty(searchCriteriaForm.AuctionDateBegin) &&
                string.IsNullOrEmpty(searchCriteriaForm.AuctionDateEnd);
        }
    }
}
