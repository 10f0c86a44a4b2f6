namespace Rallato.Common
{
    /// <summary>
    /// Program modules that are launched or limited by name; the member name is also the mutex
    /// base name used by RallatoInstanceEnforcementFunctions.
    /// </summary>
    public enum EDentrixModule
    {
        PresentSlide,
    }

    public static class EDentrixModuleExtensions
    {
        /// <summary>
        /// The module's program file name in the exe path.
        /// </summary>
        public static string GetApplicationString(this EDentrixModule eModule)
        {
            switch (eModule)
            {
                case EDentrixModule.PresentSlide:
                    return "PresentSlide.exe";
                default:
                    return string.Empty;
            }
        }
    }
}
