/*
 * Exposes two log4net loggers, one for exceptions and one for information.
 */
using System;

namespace NorroRen.Business.Utility
{
    public interface ILoggers
    {
        log4net.ILog Exception { get; }
        log4net.ILog Information { get; }
    }
}
