namespace NorroRen.Business.Utility
{
    /// <summary>
    /// The <see cref="Scale"/>.
    /// </summary>
    public class Scale
    {
        /// <summary>
        /// The One Million.
        /// </summary>
        public const long OneMillion = 1000000;

        /// <summary>
        /// The Ten Million.
        /// </summary>
        public const long TenMillion = 10000000;

        /// <summary>
        /// The ThirtyMillion.
        /// </summary>
        public const long ThirtyMillion = 30000000;

        /// <summary>
        /// The FiftyMillion.
        /// </summary>
        public const long FiftyMillion = 50000000;

        /// <summary>
        /// The HundredMillion.
        /// </summary>
        public const long HundredMillion = 100000000;

        /// <summary>
        /// The FiveHundredMillion.
        /// </summary>
        public const long FiveHundredMillion = 500000000;

        /// <summary>
        /// The OneBillion.
        /// </summary>
        public const long OneBillion = 1000000000;
    }
}
