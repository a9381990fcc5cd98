namespace NorroRen.Business.Utility
{
    using System;

    using log4net;

    /// <summary>
    /// Logger names are the literal property names "Exception" and "Information", looked up on each
    /// access.
    /// </summary>
    public class EmmaLoggers : ILoggers
    {
        /// <summary>
        /// Gets Exception.
        /// </summary>
        public ILog Exception => LogManager.GetLogger(nameof(this.Exception));

        /// <summary>
        /// Gets information.
        /// </summary>
        public ILog Information => LogManager.GetLogger(nameof(this.Information));
    }
}
