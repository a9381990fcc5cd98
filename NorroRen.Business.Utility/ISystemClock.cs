/*
 * Declares a source for the current date and for the current date and time.
 */
using System;

namespace NorroRen.Business.Utility
{
    public interface ISystemClock
    {
        DateTime Today { get; }
        DateTime Now { get; }
    }
}
