/*
 * Forwards each path lookup to the static RegFuncs methods, so callers can take the IPelneroPaths
 * interface instead of the static class while sharing the same process-wide cached values, such as
 * the database path, server data path and server machine name.
 */
using Rallato.Common;

namespace Rallato.Shared.Nondb
{
    /// <summary>
    /// Implements IPelneroPaths so ConfigDal can be non-static.
    /// </summary>
    public class RegFuncsInstance : IPelneroPaths
    {
        #region IPelneroPaths Members

        public string GetPelneroExePath()
        {
            return RegFuncs.GetPelneroExePath();
        }

        public string GetDatabasePath()
        {
            return RegFuncs.GetDatabasePath();
        }

        public string GetCommonPath()
        {
            return RegFuncs.GetCommonPath();
        }

        public string GetServerDatabasePath()
        {
            return RegFuncs.GetServerDatabasePath();
        }

        public string GetServerMachine()
        {
            return RegFuncs.GetServerMachine();
        }

        #endregion
    }
}
