/*
 * Gives callers one entry point to four agency rating sources. The fetch methods call the matching
 * processor and turn any exception into a logged error and a null result, so a page can still
 * render when one source fails. The shaping methods pass a null input straight back as null
 * without calling a processor, so a failed fetch flows through them unchanged. They are not
 * wrapped in try blocks, so exceptions raised while shaping reach the caller. The parameterless
 * constructor wires in the concrete processors, and the other constructor accepts substitutes.
 */
namespace NorroRen.Business.Domain.Ratings
{
    using NorroRen.Business.Utility;

    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using NorroRen.Business.DTO;
    using NorroRen.BusinessModel.Model.Ratings;

    public class AggregateRatingsProcessor : IAggregateRatingsProcessor
    {
        private readonly IFitchRatingsProcessor _fitchRatingsProcessor;

        private readonly IKrollRatingsProcessor _krollRatingsProcessor;

        private readonly IMoodysRatingsProcessor _moodysRatingsProcessor;

        private readonly ISnpRatingsProcessor _snpRatingsProcessor;

        /// <summary>
        /// Created per instance rather than injected; every caught fetch exception is written
        /// through its Information logger's Error method.
        /// </summary>
        private readonly EmmaLoggers _loggers = new EmmaLoggers();

        public AggregateRatingsProcessor(
            IFitchRatingsProcessor fitchRatingsProcessor,
            IKrollRatingsProcessor krollRatingsProcessor,
            IMoodysRatingsProcessor moodysRatingsProcessor,
            ISnpRatingsProcessor snpRatingsProcessor)
        {
            _fitchRatingsProcessor = fitchRatingsProcessor;
            _krollRatingsProcessor = krollRatingsProcessor;
            _moodysRatingsProcessor = moodysRatingsProcessor;
            _snpRatingsProcessor = snpRatingsProcessor;
        }

        [ExcludeFromCodeCoverage]
        public AggregateRatingsProcessor()
            : this(new FitchRatingsProcessor(), new KrollRatingsProcessor(), new MoodysRatingsProcessor(), new SnpRatingsProcessor())
        {
        }

        /// <summary>
        /// Gives three outcomes: the Fitch data when present, an IsEmpty placeholder when the
        /// processor returns null (no data for the CUSIP), and null when the call throws. The
        /// initial IsEmpty value is always overwritten, so a caller can tell "no rating" from
        /// "lookup failed" by checking for null.
        /// </summary>
        public FitchSecurityRatingData GetRatingsForSecurityDetails(string cusip)
        {
            FitchSecurityRatingData ratingsData = new FitchSecurityRatingData() { IsEmpty = true };

            try
            {
                FitchSecurityRatingData fitchSecurityRatingData = _fitchRatingsProcessor.GetFitchRatings(cusip);
                if (fitchSecurityRatingData == null)
                {
                    fitchSecurityRatingData = new FitchSecurityRatingData() { IsEmpty = true };
                }

                ratingsData = fitchSecurityRatingData;
            }
            catch (System.Exception ex)
            {
                _loggers.Information.Error(ex);
                ratingsData = null;
            }

            return ratingsData;
        }

        /// <summary>
        /// Returns null on failure rather than an empty list, so callers must check for null before
        /// using the result; the Moodys and S&amp;P fetches below behave the same way.
        /// </summary>
        public List<KrollRatingDTO> GetKrollRatings(string cusip)
        {
            try
            {
                return _krollRatingsProcessor.GetKrollRatings(cusip);
            }
            catch (System.Exception ex)
            {
                _loggers.Information.Error(ex);
                return null;
            }
        }

        public MoodysRatingsData GetMoodysRatings(string cusip)
        {
            try
            {
                return _moodysRatingsProcessor.GetMoodysRatings(cusip);
            }
            catch (System.Exception ex)
            {
                _loggers.Information.Error(ex);
                return null;
            }
        }

        public List<SNPSecurityRatingDTO> GetSnpRatings(string cusip)
        {
            try
            {
                return _snpRatingsProcessor.GetSnpRatings(cusip);
            }
            catch (System.Exception ex)
            {
                _loggers.Information.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Passing a null from a failed fetch returns null at once, so this and the shaping methods
        /// below can be chained directly after a fetch.
        /// </summary>
        public List<SNPSecurityRatingDTO> GetDefaultRatings(List<SNPSecurityRatingDTO> ratings)
        {
            if (ratings == null)
            {
                return null;
            }

            return _snpRatingsProcessor.GetDefaultRatings(ratings);
        }

        public List<SNPSecurityRatingDTO> GetAdditionalRatings(List<SNPSecurityRatingDTO> ratings)
        {
            if (ratings == null)
            {
                return null;
            }

            return _snpRatingsProcessor.GetAdditionalRatings(ratings);
        }

        /// <summary>
        /// Overloaded with the Kroll version below; the argument type selects which processor
        /// handles the call.
        /// </summary>
        public List<MoodysRatingDTO> GetDefaultCurrentRatings(MoodysRatingsData ratingsData)
        {
            if (ratingsData == null)
            {
                return null;
            }

            return _moodysRatingsProcessor.GetDefaultCurrentRatings(ratingsData);
        }

        public List<MoodysUrlGroup> GetUrlGroups(MoodysRatingsData ratingsData)
        {
            if (ratingsData == null)
            {
                return null;
            }

            return _moodysRatingsProcessor.GetUrlGroups(ratingsData);
        }

        public List<KrollRatingDTO> GetDefaultCurrentRatings(List<KrollRatingDTO> currentRatings)
        {
            if (currentRatings == null)
            {
                return null;
            }

            return _krollRatingsProcessor.GetDefaultCurrentRatings(currentRatings);
        }

        public List<KrollRatingDTO> GetAdditionalCurrentRatings(List<KrollRatingDTO> currentRatings)
        {
            if (currentRatings == null)
            {
                return null;
            }

            return _krollRatingsProcessor.GetAdditionalCurrentRatings(currentRatings);
        }

        /// <summary>
        /// Delegates to the Kroll processor's ResearchUrlText and returns its text unchanged.
        /// </summary>
        public string GetKrollResearchUrl(List<KrollRatingDTO> currentRatings)
        {
            if (currentRatings == null)
            {
                return null;
            }

            return _krollRatingsProcessor.ResearchUrlText(currentRatings);
        }


    }
}
