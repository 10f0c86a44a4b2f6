// Stand-in for the product's programs that RallatoLauncherFuncs starts (RallatoAd.exe,
// RallatoLink.exe, a module's program, the Patient Education program), which these machines
// lack. Copied under those names, it appends "<its file name>|<arguments>|<working folder>" to
// launched.log beside itself and exits with the number of its arguments.
using System;
using System.IO;

namespace Launched
{
    static class Program
    {
        static int Main(string[] args)
        {
            string exe = typeof(Program).Assembly.Location;
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(exe), "launched.log"),
                Path.GetFileName(exe) + "|" + string.Join(" ", args) + "|" + Environment.CurrentDirectory + Environment.NewLine);
            return args.Length;
        }
    }
}
