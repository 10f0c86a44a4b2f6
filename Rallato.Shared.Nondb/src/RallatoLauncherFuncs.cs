/*
 * Starts other executables from the configured install folder and wraps two native entry points.
 * CreateProcess resolves the path, falls back to the bare name and refuses files that fail the
 * signature check; the launch methods then start the process, either without waiting or while
 * waiting for its exit code. The link, patient-education and patient variants pick the file and
 * arguments first. Most failures are caught and written to Console, giving false or -1. Deriving
 * from MarshalByRefObject lets the class be called by reference across AppDomain boundaries.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using System.Runtime.Remoting.Lifetime;
using System.Diagnostics;
using CertValidator;
using Rallato.Common;
using Rallato.Common.Helpers;

namespace Rallato.Shared.Nondb
{
    public class RallatoLauncherFuncs : MarshalByRefObject
    {
        public enum EHelpURLType
        {
            None = 0,
            EnhancementRequest = 1,
            OnDemandTraining = 2,
            SupportKnowledgebase = 3,
            ChatWithSupport = 4,
            EquipmentRepairt = 5,
            DentrixHiringSolution = 6,
            CyterioDentalEvents = 7,
            RemoteAssist = 8,
            URLMarketPlace = 9,
            URLHSOnTheWeb = 10,
            Contents = 11,
            ResourceCenter = 12,
        }

        internal const string RALLATO32 = "Rallato32.dll";
        internal const string DTXUTILS = "RallatoUtils_Dll.dll";

        /// <summary>
        /// The enum value is passed as a plain int through the cdecl convention.
        /// </summary>
        [DllImport(RALLATO32, CharSet = CharSet.Ansi, EntryPoint = "RALLATO_GoToHelpURL", CallingConvention = CallingConvention.Cdecl)]
        private static extern void RALLATO_GoToHelpURL( int URLtype);

        [DllImport(DTXUTILS, CharSet = CharSet.Ansi, EntryPoint = "DTXUTIL_CallEPrescribe", CallingConvention = CallingConvention.StdCall)]
        private static extern int DTXUTIL_CallEPrescribe(string szCmds, int lPatID, int lLocID, string sLaunchProvID);

        #region Create Exe Methods
        
        /// <summary>
        /// Returns a configured but unstarted Process; the caller owns it and must dispose it. It
        /// throws InvalidProgramException when the signature check fails, and the public callers
        /// catch that.
        /// </summary>
        private static Process CreateProcess(string a_Application, string a_ParamString)
        {
            string sExePath = RegFuncs.GetAppSettingsString("General", "ExePath", "C:\\Dentrix\\");
            if (sExePath == null)
            {
                sExePath = "C:\\Dentrix\\";
            }

            // If the file is not found under ExePath, the bare application name is used instead,
            // but the working directory below stays ExePath.
            string sPathToApplication = Path.Combine(sExePath, a_Application);

            Process p = new Process();

            if (!File.Exists(sPathToApplication))
            {
                sPathToApplication = a_Application;
            }

            if (!CertificateChecker.EnsureFileIsProperlySigned(sPathToApplication, false))
            {
                throw new InvalidProgramException("Application is not properly signed");
            }

            p.StartInfo.FileName = sPathToApplication;
            p.StartInfo.Arguments = a_ParamString;
            p.StartInfo.WorkingDirectory = sExePath;
            return p;
        }

        public static bool LaunchDentrixApp(string a_Application, string a_ParamString)
        {
            bool bRetVal = false;

            try
            {
                // Disposing the Process only releases this side's handle; the launched program
                // keeps running.
                using (Process p = CreateProcess(a_Application, a_ParamString))
                    bRetVal = p.Start();

                // The window is looked up by the file name without its extension, for example
                // "Foo.exe" becomes "Foo".
                ProcessHelper.BringWindowToFrontByName(a_Application.Substring(0, a_Application.LastIndexOf(".")));
            }
            catch (Exception e)
            {
                Console.WriteLine("Error launching " + a_Application + " : " + e.Message);
            }

            return bRetVal;
        }

        public static bool LaunchDentrixApp(EDentrixModule eModule, string paramString)
        {
            return LaunchDentrixApp(eModule.GetApplicationString(), paramString);
        }

        /// <summary>
        /// Blocks until the process exits. It returns -1 if the start failed or an exception was
        /// caught, so -1 can also be a real exit code.
        /// </summary>
        public static int LaunchDentrixAppAndWait(string a_Application, string a_ParamString)
        {
            int nRetVal = -1;

            try
            {
                using (Process pApp = CreateProcess(a_Application, a_ParamString))
                {
                    if(pApp.Start())
                    {
                        pApp.WaitForExit();

                        nRetVal = pApp.ExitCode; 
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error launching " + a_Application + " : " + e.Message);
            }

            return nRetVal;
        }


        //local function here based on what was in dtxlink.c which is going away
        public static bool LaunchDentrixLink()
        {
            bool bRetVal = false;

            // The ini file path is built by plain concatenation, so the path returned by
            // GetPelneroExePath must end in a separator.
            if (File.Exists(RegFuncs.GetPelneroExePath() + "dtxlink.ini"))
            {
                bRetVal = LaunchDentrixApp("RallatoLink.exe", "");
            }
            else
            {
                // Without dtxlink.ini, RallatoAd is launched; the RallatoLink argument is passed except
                // for the Canadian business region.
                if (BussinessRegionGetter.BusinessRuleRegion == EBusinessRuleRegion.Canada)
                {
                    bRetVal = LaunchDentrixApp("RallatoAd.exe", "");
                }
                else
                {
                    bRetVal = LaunchDentrixApp("RallatoAd.exe", "RallatoLink");
                }
            }

            return bRetVal;
        }

        public static bool LaunchPatientEducation(string a_Application, string a_ParamString)
        {
            bool bRetVal = false;

            // Returns false without launching when the help file that marks an installation is
            // missing.
            if (!IsPatientEducationInstalled())
            {
                return bRetVal;
            }
            string sPatEdPath =  RegFuncs.GetPatEdSettingsString("PATED", "PATH", "C:\\PATED\\");
            if (sPatEdPath == "")
            {
                sPatEdPath = "C:\\PATED\\";
            }
            try
            {
                Process p = new Process();
                // The folder and file name are concatenated directly, so the PATED PATH setting
                // needs a trailing separator. An empty setting falls back to the default folder.
                p.StartInfo.FileName = sPatEdPath + a_Application;
                p.StartInfo.Arguments = a_ParamString;
                p.StartInfo.WorkingDirectory = sPatEdPath;
                // A file that fails the signature check is simply not started and false is
                // returned; no exception is thrown here.
                if (CertificateChecker.EnsureFileIsProperlySigned(p.StartInfo.FileName, false))
                {
                    bRetVal = p.Start();
                }
                p.Dispose();
            }
            catch { }

            return bRetVal;
        }

        public static bool IsPatientEducationInstalled()
        {
            //Determine if PatEd installed by checking the true HELP file for PatEd
            string sPatEdPath = RegFuncs.GetPatEdSettingsString("PATED", "PATH", "C:\\PATED\\");
            if (sPatEdPath == "")
            {
                sPatEdPath = "C:\\PATED\\";
            }

            // Installation is judged only by whether pated30.hlp exists in the configured folder.
            if (File.Exists(sPatEdPath + "pated30.hlp"))
            {
                return true;
            }
  
            return false;  
        }

        public static void LaunchHelpURL(EHelpURLType eType)
        {
            try
            {
                // Failures to load or call the native function, such as a missing DLL or entry
                // point, surface as exceptions and are only logged.
                RALLATO_GoToHelpURL((int)eType);
            }
            catch (Exception e)
            {
                Console.WriteLine("LaunchHelpUrl failed : " + e.Message);
            }
        }

        #endregion

        #region RallatoUtil functions
        public static int CallEPrescribe(string cmds, int patId, int locId, string launchProvId)
        {
            // Not wrapped in try/catch, so failures to load or call the native function propagate
            // to the caller, and the native return value is passed back unchanged.
            return DTXUTIL_CallEPrescribe(cmds, patId, locId, launchProvId);
        }
        #endregion


        public static void LaunchDentrixAppWithPatient(EDentrixModule eDentrixModule, int patientId)
        {
            string sApp = eDentrixModule.GetApplicationString();
            // A patientId of 0 means no patient argument; for example, 42 gives "/ID42".
            string param = (patientId != 0) ? string.Format("/ID{0}", patientId) : string.Empty;

            // A module with no application string launches nothing, and the launch result is not
            // returned to the caller.
            if (!string.IsNullOrEmpty(sApp))
            {
                LaunchDentrixApp(sApp, param);
            }
        }
    }
}
