/*
 * Drives the program launcher against copies of a small test program that records each start as
 * name|arguments|folder in a launched.log file in that folder. The static constructor signs one
 * copy and places it under the file names the launcher asks for, plus an unsigned copy, in a temp
 * exe folder and a patient education folder. Tests point the ExePath setting or a registry PATH at
 * those folders, call the launcher and read the records back with WaitForLaunches. The last case
 * checks the named mutexes used to count running module instances.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Rallato.Common;
using Rallato.Shared.Nondb;
using Xunit;

namespace Rallato.Tests
{
    public class LauncherTests
    {
        /// <summary>
        /// GUID-named folders keep separate runs apart; the static constructor fills them once per
        /// test class.
        /// </summary>
        private static readonly string ExeDir = Path.Combine(Path.GetTempPath(), "exe-" + Guid.NewGuid().ToString("N"));
        private static readonly string PatEdDir = Path.Combine(Path.GetTempPath(), "pated-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Signs a copy of the program stand-in with a throwaway certificate trusted only in this
        /// user's store, and places it under the names the launcher asks for.
        /// </summary>
        static LauncherTests()
        {
            Directory.CreateDirectory(ExeDir);
            Directory.CreateDirectory(PatEdDir);
            string work = Path.Combine(ExeDir, "signing");
            Directory.CreateDirectory(work);
            string signedExe = Path.Combine(work, "signed.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Launched.exe"), signedExe);
            // Makes a self-signed certificate, signs the copy with it and adds it to the current
            // user's trust list. The signed copies are then launched, while Unsigned.exe is
            // refused, as the tests expect.
            Tool(work, "makecert", "-r -n \"CN=Rallato Test\" -sv key.pvk cert.cer");
            Tool(work, "cert2spc", "cert.cer cert.spc");
            Tool(work, "signcode", "-spc cert.spc -v key.pvk signed.exe");
            Tool(work, "certmgr", "-add -c Trust cert.cer");
            foreach (string name in new[] { "RallatoAd.exe", "RallatoLink.exe", "PresentSlide.exe" })
                File.Copy(signedExe, Path.Combine(ExeDir, name));
            File.Copy(signedExe, Path.Combine(PatEdDir, "PatEd.exe"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Launched.exe"), Path.Combine(ExeDir, "Unsigned.exe"));
        }

        private static void Tool(string dir, string tool, string args)
        {
            // Output is redirected and read to the end before WaitForExit, since a tool blocked on
            // a full output pipe would never exit.
            ProcessStartInfo psi = new ProcessStartInfo(tool, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
        }

        private static string[] WaitForLaunches(string dir, int count)
        {
            string log = Path.Combine(dir, "launched.log");
            // Polls up to 200 times at 100 ms, about 20 seconds, until the log has at least count
            // lines. The log is deleted once read so the next wait sees only new launches. On
            // timeout, whatever lines exist are returned and the caller's assertion reports the
            // shortfall.
            for (int i = 0; i < 200; i++)
            {
                if (File.Exists(log))
                {
                    string[] lines = File.ReadAllLines(log);
                    if (lines.Length >= count)
                    {
                        File.Delete(log);
                        return lines;
                    }
                }
                Thread.Sleep(100);
            }
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        private static void UseExePath()
        {
            // The region is set to UnitedStates here because the link launch depends on it and the
            // link case changes it.
            RegFuncs.WriteAppSettings("General", "ExePath", ExeDir + "/", true);
            RegFuncs.WriteAppSettings("General", "BusinessRuleRegion", (int)EBusinessRuleRegion.UnitedStates);
        }

        [Fact]
        public void LaunchesSignedProgramsByNameAndModule()
        {
            UseExePath();
            // Launching by file name or by module starts the program with the given arguments,
            // with the exe folder as its working folder.
            Assert.True(RallatoLauncherFuncs.LaunchDentrixApp("RallatoAd.exe", "/a b"));
            Assert.Equal(new[] { "RallatoAd.exe|/a b|" + ExeDir }, WaitForLaunches(ExeDir, 1));
            Assert.True(RallatoLauncherFuncs.LaunchDentrixApp(EDentrixModule.PresentSlide, "/x"));
            Assert.Equal(new[] { "PresentSlide.exe|/x|" + ExeDir }, WaitForLaunches(ExeDir, 1));

            // The waiting launch returns 3 here. The unsigned copy gives -1, and the plain launch
            // refuses it just as it refuses a missing file.
            Assert.Equal(3, RallatoLauncherFuncs.LaunchDentrixAppAndWait("RallatoLink.exe", "1 2 3"));
            // The finished run still wrote a record, removed here so it doesn't count toward the
            // next wait.
            WaitForLaunches(ExeDir, 1);
            Assert.Equal(-1, RallatoLauncherFuncs.LaunchDentrixAppAndWait("Unsigned.exe", "1"));
            Assert.False(RallatoLauncherFuncs.LaunchDentrixApp("Unsigned.exe", ""));
            Assert.False(RallatoLauncherFuncs.LaunchDentrixApp("Missing.exe", ""));

            // A patient id of 12 becomes /ID12, while 0 passes no arguments. The two starts may
            // finish in either order, so the records are sorted.
            RallatoLauncherFuncs.LaunchDentrixAppWithPatient(EDentrixModule.PresentSlide, 12);
            RallatoLauncherFuncs.LaunchDentrixAppWithPatient(EDentrixModule.PresentSlide, 0);
            string[] lines = WaitForLaunches(ExeDir, 2);
            Array.Sort(lines);
            Assert.Equal(new[] { "PresentSlide.exe|/ID12|" + ExeDir, "PresentSlide.exe||" + ExeDir }, lines);
        }

        [Fact]
        public void LinkLaunchDependsOnTheIniFileAndRegion()
        {
            UseExePath();
            // With dtxlink.ini in the exe folder, RallatoLink.exe starts directly. Without it,
            // RallatoAd.exe starts with RallatoLink as its argument, and under Canada with no
            // argument. The region is set back at the end.
            File.WriteAllText(Path.Combine(ExeDir, "dtxlink.ini"), "");
            Assert.True(RallatoLauncherFuncs.LaunchDentrixLink());
            Assert.Equal(new[] { "RallatoLink.exe||" + ExeDir }, WaitForLaunches(ExeDir, 1));

            File.Delete(Path.Combine(ExeDir, "dtxlink.ini"));
            Assert.True(RallatoLauncherFuncs.LaunchDentrixLink());
            Assert.Equal(new[] { "RallatoAd.exe|RallatoLink|" + ExeDir }, WaitForLaunches(ExeDir, 1));

            RegFuncs.WriteAppSettings("General", "BusinessRuleRegion", (int)EBusinessRuleRegion.Canada);
            Assert.True(RallatoLauncherFuncs.LaunchDentrixLink());
            Assert.Equal(new[] { "RallatoAd.exe||" + ExeDir }, WaitForLaunches(ExeDir, 1));
            RegFuncs.WriteAppSettings("General", "BusinessRuleRegion", (int)EBusinessRuleRegion.UnitedStates);
        }

        [Fact]
        public void PatientEducationHelpAndEPrescribe()
        {
            // Patient education counts as installed only when pated30.hlp exists in the folder
            // stored under PATH; until then the launch fails too.
            RegistryKey patEd = Registry.CurrentUser.CreateSubKey(@"Software\Pelnero Dental Systems, Inc.\DENTRIX Patient Education\PATED");
            patEd.SetValue("PATH", PatEdDir + "/");
            Assert.False(RallatoLauncherFuncs.IsPatientEducationInstalled());
            Assert.False(RallatoLauncherFuncs.LaunchPatientEducation("PatEd.exe", "/topic"));
            File.WriteAllText(Path.Combine(PatEdDir, "pated30.hlp"), "");
            Assert.True(RallatoLauncherFuncs.IsPatientEducationInstalled());
            Assert.True(RallatoLauncherFuncs.LaunchPatientEducation("PatEd.exe", "/topic"));
            Assert.Equal(new[] { "PatEd.exe|/topic|" + PatEdDir }, WaitForLaunches(PatEdDir, 1));

            // Help and e-prescribe requests are recorded in logs under SettingsFileTests.StubRoot
            // and checked by their last line; the e-prescribe arguments appear joined by '|'.
            RallatoLauncherFuncs.LaunchHelpURL(RallatoLauncherFuncs.EHelpURLType.Contents);
            Assert.Equal("11", File.ReadAllLines(Path.Combine(SettingsFileTests.StubRoot, "HelpURL.log")).Last());
            Assert.Equal(0, RallatoLauncherFuncs.CallEPrescribe("/rx", 5, 6, "DDS1"));
            Assert.Equal("/rx|5|6|DDS1", File.ReadAllLines(Path.Combine(SettingsFileTests.StubRoot, "EPrescribe.log")).Last());
        }

        [Fact]
        public void ModuleInstancesAreCountedByMutex()
        {
            // Mutex names are BRIVINO- plus the module name, with an instance number appended.
            Assert.Equal("BRIVINO-PresentSlide", RallatoInstanceEnforcementFunctions.GenerateMutexBaseName(EDentrixModule.PresentSlide));
            RegFuncs.WriteAppSettings("PRESENTER", "MaxCount", 3);
            // This module's limit comes from PRESENTER MaxCount; an unknown module value gets 1.
            Assert.Equal(3, RallatoInstanceEnforcementFunctions.GetMaxAllowedInstanceCount(EDentrixModule.PresentSlide));
            Assert.Equal(1, RallatoInstanceEnforcementFunctions.GetMaxAllowedInstanceCount((EDentrixModule)99));
            Assert.False(RallatoInstanceEnforcementFunctions.IsModuleRunning(EDentrixModule.PresentSlide));
            // With a limit of 3, held mutexes numbered 2, 3 and 4 count as 2 running, so number 4,
            // beyond the limit, is not counted. They are created owned, so each is released on
            // this thread and disposed before the count drops back to 0.
            Mutex[] held = { new Mutex(true, "BRIVINO-PresentSlide2"), new Mutex(true, "BRIVINO-PresentSlide3"), new Mutex(true, "BRIVINO-PresentSlide4") };
            Assert.True(RallatoInstanceEnforcementFunctions.IsModuleRunning(EDentrixModule.PresentSlide));
            Assert.Equal(2, RallatoInstanceEnforcementFunctions.ModuleRunningCount(EDentrixModule.PresentSlide));
            foreach (Mutex mutex in held)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
            Assert.False(RallatoInstanceEnforcementFunctions.IsModuleRunning(EDentrixModule.PresentSlide));
            Assert.Equal(0, RallatoInstanceEnforcementFunctions.ModuleRunningCount(EDentrixModule.PresentSlide));
        }
    }
}
