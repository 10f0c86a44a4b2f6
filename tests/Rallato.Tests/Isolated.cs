using System;

namespace Rallato.Tests
{
    /// <summary>
    /// Runs a test body in an AppDomain of its own, so that the library's once-per-process
    /// settings and caches start empty there. A failure comes back as its text.
    /// </summary>
    public static class Isolated
    {
        public static void Run(CrossAppDomainDelegate body)
        {
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
            AppDomain domain = AppDomain.CreateDomain("isolated", null, setup);
            try
            {
                domain.DoCallBack(new Runner { Body = body }.Run);
                string failure = (string)domain.GetData("failure");
                if (failure != null)
                    throw new Exception(failure);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Serializable]
        private class Runner
        {
            public CrossAppDomainDelegate Body;

            public void Run()
            {
                try
                {
                    Body();
                }
                catch (Exception e)
                {
                    AppDomain.CurrentDomain.SetData("failure", e.ToString());
                }
            }
        }
    }
}
