namespace Rallato.Common
{
    /// <summary>
    /// The product's folders and server machine, so path users can take an instance instead of the
    /// static RegFuncs.
    /// </summary>
    public interface IPelneroPaths
    {
        string GetPelneroExePath();
        string GetDatabasePath();
        string GetCommonPath();
        string GetServerDatabasePath();
        string GetServerMachine();
    }
}
