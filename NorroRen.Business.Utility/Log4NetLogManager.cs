/*
 * Implements the logger lookup by passing the name straight to log4net's static LogManager.
 */
namespace NorroRen.Business.Utility
{
  using log4net;

  public class Log4NetLogManager : ILogManager
  {
    public ILog GetLogger(string name)
    {
      return LogManager.GetLogger(name);
    }
  }
}
