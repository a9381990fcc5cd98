/*
 * Declares one operation that returns a log4net logger for a given name.
 */
namespace NorroRen.Business.Utility
{
  using log4net;

  public interface ILogManager
  {
    ILog GetLogger(string name);
  }
}
