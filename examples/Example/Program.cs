/*
 * A console walk-through of library helpers, where each step prints its result: folder paths, an
 * INI value written and read back, a ledger colour saved and read through a new model, two date
 * helpers, a scoped error log and a line-end fix. The log file is read only after its using block
 * has disposed the logger.
 */
using System;
using System.IO;
using Rallato.Shared.Nondb;
using Rallato.Shared.Nondb.RegModels;

namespace Example
{
    /// <summary>
    /// Calls a few of the library's helpers and prints what they returned.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("Exports folder:     " + RegFuncs.GetExportsPath());
            Console.WriteLine("Data folder:        " + RegFuncs.GetDatabasePath());

            string ini = Path.Combine(RegFuncs.GetDatabasePath(), "Example.ini");
            // The INI file sits in the data folder, so this write changes a file there.
            RegFuncs.WriteIniString("Versions", "Client", "7.4", ini);
            Console.WriteLine("INI Client version: " + RegFuncs.GetIniString("Versions", "Client", "none", ini));

            LedgerColorsSetupModel colors = new LedgerColorsSetupModel();
            colors.ML_CBPROC = "255,0,0";
            colors.WriteToReg();
            // A second, new model instance is read here, so the printed value shows what a fresh
            // model sees after WriteToReg.
            Console.WriteLine("Ledger colour saved and read back: " + new LedgerColorsSetupModel().ML_CBPROC);

            int years, months, days;
            DateUtilities.DateTimeDifference(new DateTime(2024, 1, 31), new DateTime(2026, 3, 1), out years, out months, out days);
            Console.WriteLine("Age between dates:  {0} years, {1} months, {2} days", years, months, days);
            Console.WriteLine("SQL date:           " + DateUtilities.GetSQLDateString(new DateTime(2026, 12, 14)));

            using (new GenericErrorLog("Example"))
            {
                Console.WriteLine("[E] This error line goes to the log file");
                Console.WriteLine("[T] This trace line is dropped unless LogTrace is set");
            }
            // Built by plain concatenation with no separator added between the exports path and
            // the host name.
            string log = RegFuncs.GetExportsPath() + System.Net.Dns.GetHostName() + ".Example.log";
            Console.WriteLine("Error log " + log + ", its entries between the header and the footer:");
            string[] logLines = File.ReadAllLines(log);
            // Skips 5 leading and 4 trailing lines: a 12-line log prints indexes 5 to 7. Fewer
            // than 9 lines makes the count negative, and string.Join throws
            // ArgumentOutOfRangeException.
            Console.WriteLine(string.Join(Environment.NewLine, logLines, 5, logLines.Length - 9));

            bool changed = false;
            // Each "\n" in the result is printed as the two characters \n so the line ends show;
            // changed starts false and is passed by ref.
            Console.WriteLine("Fixed line ends:    " + TextboxCorrection.FixCrLf("a\r\nb", ref changed).Replace("\n", "\\n") + " (changed: " + changed + ")");
        }
    }
}
