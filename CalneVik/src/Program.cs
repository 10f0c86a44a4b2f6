/*
 * Starts the Windows Forms message loop on a new Main form, passing true only when the first
 * command-line argument is exactly "/min".
 */
using System;
using System.Windows.Forms;

namespace CalneVik
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            string[] args = Environment.GetCommandLineArgs();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // GetCommandLineArgs puts the executable path at index 0, so args[1] is the first real
            // argument, and the comparison is case-sensitive.
            if (args.Length > 1 && args[1] == "/min")
            {
                Application.Run(new Main(true));
            }
            else
            {
                Application.Run(new Main(false));
            }
        }
    }
}
