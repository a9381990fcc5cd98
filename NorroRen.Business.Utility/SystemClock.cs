namespace NorroRen.Business.Utility
{
    using System;

    /// <summary>
    /// The system clock.
    /// </summary>
    public class SystemClock : ISystemClock
    {
        /// <summary>
        /// Gets Now.
        /// </summary>
        public DateTime Now => DateTime.Now;

        /// <summary>
        /// Gets Today.
        /// </summary>
        public DateTime Today => DateTime.Today;
    }
}
