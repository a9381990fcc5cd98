/*
 * Declares an exception type with no members of its own; both constructors pass their arguments
 * straight to Exception.
 */
namespace NorroRen.Business.Charts
{
    using System;

    public class StatisticsNotFoundException : Exception
    {
        /// <summary>
        /// Keeps the caught cause as InnerException, so its stack trace stays available after
        /// wrapping.
        /// </summary>
        public StatisticsNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public StatisticsNotFoundException(string message)
            : base(message)
        {
        }
    }
}
