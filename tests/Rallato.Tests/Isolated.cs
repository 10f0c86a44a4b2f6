using System;

namespace Rallato.Tests
{
    /// <summary>
    /// Runs a test body in an AppDomain of its own, so that the library's once-per-process
    /// settings and caches start empty there.
    /// </summary>
    public static class Isolated
    {
        public static void Run(CrossAppDomainDelegate body)
        {
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
            AppDomain domain = AppDomain.CreateDomain("isolated", null, setup);
            try
            {
                domain.DoCallBack(body);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
