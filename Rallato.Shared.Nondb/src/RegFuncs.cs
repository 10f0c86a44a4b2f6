using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Rallato.Common;
using System.Security.Principal;
using System.Net;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Rallato.Shared.Nondb
{
    /// <summary>
    /// Static helpers over the kernel32 profile calls, the Rallato32 native exports and the
    /// application registry keys. Several paths are cached in static fields, so a value read once
    /// stays for the life of the process.
    /// </summary>
    public class RegFuncs : System.MarshalByRefObject
    {

        #region Constants

        private const string k_Rallato32DLLName = "Rallato32.DLL";
        private const string k_kernel32DLLName = "kernel32";
        private const string GENERAL_REG_SECTION = "General";

        /// <summary>
        /// Size that information will be stored in adjustments.inf
        /// if no decimal in estimate, add 1 to char size for coutner
        /// </summary>
        public const uint AdjustmentsInfStringLength = 912;

        /// <summary>
        /// Code page used to turn the raw bytes from the profile calls into strings. Text outside
        /// this page does not round-trip.
        /// </summary>
        private const string DefaultEncodingName = "windows-1252"; // Windows Latin-1

        /// <summary>
        /// Fixed byte buffer for profile reads. A longer value comes back cut off with no error.
        /// </summary>
        private const int OptionValueBufferSize = 300;

        #endregion

        #region Private Variable

        /// <summary>
        /// Holds the message of the last caught registry exception. Each registry helper resets it
        /// to null when it starts, so it only reflects the most recent call.
        /// </summary>
        private static string strLastError;

        /* Patient Education registry */
        private const string PATIENTEDUCATION_SUBKEYPATH = @"Software\Pelnero Dental Systems, Inc.\DENTRIX Patient Education\";

        private const string PELNERO_SUBKEYPATH = @"Software\Pelnero Dental Systems, Inc.\Dentrix\";
        /// <summary>
        /// Values under the General section that are never written to HKCU and that ReadAppSettings
        /// reads only from HKLM. The match is case-insensitive.
        /// </summary>
        private static readonly List<string> SkipForCurrentUserHiveValues = new List<string>
        {
            "ServerMachineName",
            "Path",
            "CommonPath",
            "DocPath",
            "DXPort",
            "ExePath",
            "Installed Version",
            "ServerMachineLastIP"
        };

        /// <summary>
        /// Each cache below starts as null and is filled on first use. An empty string counts as
        /// filled, so a failed native read stays cached.
        /// </summary>
        private static string _patientPicturePath = null;

        private static string strDatabasePath = null;
        private static string strServerDatabasePath = null;
        private static string strServerMachine = null;
        private static string serverIpAddress = null;
        private static string strDocPath = null;

        #endregion

        #region DLL Imports

        /********************************/
        /*         KERNEL32.DLL         */
        /********************************/
        #region kernel32.dll Imports

        [DllImport(k_kernel32DLLName, SetLastError = true)]
        private static extern int WritePrivateProfileString(
                                                                string pSection,
                                                                string pKey,
                                                                string pValue,
                                                                string pFile
                                                            );

        [DllImport(k_kernel32DLLName, SetLastError = true)]
        private static extern int WritePrivateProfileStruct(
                                                                string pSection,
                                                                string pKey,
                                                                string pValue,
                                                                int pValueLen,
                                                                string pFile
                                                            );

        [DllImport(k_kernel32DLLName, SetLastError = true)]
        private static extern int GetPrivateProfileString(
                                                            string pSection,
                                                            string pKey,
                                                            string pDefault,
                                                            byte[] prReturn,
                                                            int pBufferLen,
                                                            string pFile
                                                        );

        [DllImport(k_kernel32DLLName, SetLastError = true)]
        private static extern int GetPrivateProfileStruct(
                                                            string pSection,
                                                            string pKey,
                                                            byte[] prReturn,
                                                            int pBufferLen,
                                                            string pFile
                                                        );

        #endregion

        /********************************/
        /*        RALLATO32.DLL Imports     */
        /********************************/
        #region RALLATO32.DLL Imports

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_InTutorMode();

        [DllImport(k_Rallato32DLLName, SetLastError = true)]
        private static extern int RALLATO_GetPrivateProfileInt(
                                                            string pSection,
                                                            string pKey,
                                                            int pDefault,
                                                            string groupName
                                                          );

        [DllImport(k_Rallato32DLLName, SetLastError = true)]
        private static extern int RALLATO_GetPrivateProfileString(
                                                                string pSection,
                                                                string pKey,
                                                                string pDefault,
                                                                byte[] prReturn,
                                                                int pBufferLen,
                                                                string groupName
                                                             );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_GetCurrentDbCommonPath(
                                                                StringBuilder PathBuff,
                                                                int iPathBuffSize
                                                            );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern UInt32 RALLATO_GetPrivateInfString(
                                                                string Section,
                                                                string KeyName,
                                                                string lpDefault,
                                                                StringBuilder lpReturnedString,
                                                                UInt32 nSize
                                                            );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern UInt32 RALLATO_GetPrivateInfInt(
                                                            string lpSection, 
                                                            string lpKeyName,
                                                            int iDefault
                                                         );


        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_WritePrivateInfString(
                                                                string lpSection,
                                                                string lpKeyName,
                                                                string lpString
                                                           );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_GetDocPath(
                                                                StringBuilder PathBuff,
                                                                int iPathBuffSize
                                                            );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_GetExportPath(
                                                                StringBuilder PathBuff,
                                                                int iPathBuffSize
                                                            );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_GetPatientPicturePath(
                                                                StringBuilder PathBuff,
                                                                int iPathBuffSize
                                                            );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_GetDxWebUpdatePath(
                                                                StringBuilder PathBuff,
                                                                int iPathBuffSize
                                                            );

        [DllImport(k_Rallato32DLLName, CallingConvention = CallingConvention.StdCall)]
        private static extern int RALLATO_GetEClaimsPath(
                                                                StringBuilder PathBuff,
                                                                int iPathBuffSize
                                                            );

        #endregion

        #endregion

        #region INI File Functions

        /// <summary>
        /// Replacement for the win32 function. Uses the encoding to parse the returned bytes.
        /// </summary>
        public static string GetIniString(string pSection, string pKey, string pDefault, string IniFilename)
        {
            // The buffer is byte[] rather than StringBuilder so the result can be decoded with
            // DefaultEncodingName.
            var buffer = new byte[OptionValueBufferSize]; //.For documentation, see http://msdn.microsoft.com/en-us/library/windows/desktop/ms724353(v=vs.85).aspx
            // The return value is the number of characters copied, not counting the terminator. A
            // too-long value is cut to fit the buffer.
            var charactersReturned = GetPrivateProfileString(pSection, pKey, pDefault, buffer, OptionValueBufferSize, IniFilename);

            // GetString never returns null, so the "?? pDefault" below never applies. pDefault is
            // only used through the native call.
            var value = System.Text.Encoding.GetEncoding(DefaultEncodingName).GetString(buffer, 0, charactersReturned).TrimEnd('\0');
            return value ?? pDefault;
        }

        /// <summary>
        /// Registry version of GetPrivateProfileInt()
        /// </summary>
        public static int GetRegPrivateProfileInteger(string pSection, string pKey, int pDefault, string groupName)
        {
            return RALLATO_GetPrivateProfileInt(pSection, pKey, pDefault, groupName);
        }

        /// <summary>
        /// Replacement for GetPrivateProfileString for Registry usage
        /// </summary>
        public static string GetRegPrivateProfileString(string sectionName, string keyName, string defaultValue, string groupName)
        {
            var returnStringBuff = new byte[OptionValueBufferSize];
            // The native call is given the byte length of the buffer. The result is decoded the
            // same way as in GetIniString.
            int returnLength = RALLATO_GetPrivateProfileString(sectionName, keyName, defaultValue,
                                                           returnStringBuff, OptionValueBufferSize, groupName);
            // A length of zero means nothing was copied, and the caller's default is returned as
            // given.
            if (returnLength > 0)
            {
                return System.Text.Encoding.GetEncoding(DefaultEncodingName).GetString(returnStringBuff, 0, returnLength).TrimEnd('\0');
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes an informational ini file setting for the Client and Server installed versions.
        /// </summary>
        public static int WriteIniString(string pSection, string pKey, string pValue, string IniFilename)
        {
            // Refuses a blank file name before it reaches the native call. An exception is used
            // here, not a return code.
            if (string.IsNullOrWhiteSpace(IniFilename))
            {
                // Added this because I don't know how the DAL ini file could be stored in the C:\.  There must be
                // a bug somewhere causing this new file that is now being created in the C:\.
                throw new ArgumentException("File name cannot be null or empty.");
            }

            return WritePrivateProfileString(pSection, pKey, pValue, IniFilename);
        }

        #endregion

        #region INF File Functions

        public static string GetInfString(string pSection, string pKey, string pDefault)
        {
            const uint defaultStringSize = 255;
            // The StringBuilder capacity and nSize must match, so the native side never writes
            // past the buffer.
            var returnStringBuff = new StringBuilder((int)defaultStringSize);

            RALLATO_GetPrivateInfString(pSection, pKey, pDefault, returnStringBuff, defaultStringSize);

            return returnStringBuff.ToString();
        }

        public static string GetInfString(string pSection, string pKey, string pDefault, uint size)
        {
            // Raises any smaller size to 255, so 255 is the minimum buffer. For example, size 100
            // becomes 255 and size 1024 stays 1024.
            if (size < 255)//.Needed because 255 is the size of the buffer in MCI this doesn't seem sufficient but no way to know.
                size = 255;

            var returnStringBuff = new StringBuilder((int) size);

            RALLATO_GetPrivateInfString(pSection, pKey, pDefault, returnStringBuff, size);

            return returnStringBuff.ToString();
        }

        [Obsolete("This function has a confusing name, just call the override to GetInfString with a size parameter.")]
        public static string GetInfStringSize(string pSection, string pKey, string pDefault, uint size)
        {
            return GetInfString(pSection, pKey, pDefault, size);
        }




        public static int WriteInfString(string pSection, string pKey, string pValue)
        {
            return RALLATO_WritePrivateInfString(pSection, pKey, pValue);
        }

        public static int ReadInfInt(string pSection, string pKey, int defaultValue)
        {
            // The native uint is cast straight to int. Values above int.MaxValue come back
            // negative.
            return (int)RALLATO_GetPrivateInfInt(pSection, pKey, defaultValue);
        }

        /// <summary>
        /// Writes value.ToString(). A null value throws inside the try, and the method then returns
        /// 0.
        /// </summary>
        public static int WriteInfValue(string pSection, string pKey, object value)
        {
            int iRetVal = 0;

            try
            {
                iRetVal = WriteInfString(pSection, pKey, value.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("Error parsing WriteInfInt in WriteInfInt() : " + e.Message);
            }

            return iRetVal;
        }

        #endregion


        #region Registry Functions

        /// <summary>
        /// Depending on the running environment, a user identity is either user or machine specific.
        /// The common one for applications to check is WindowsIdentity.GetCurrent().IsSystem
        /// which will be true only if the identity is machine wide.
        /// </summary>
        public static bool RunningAsSYSTEM()
        {
            using (WindowsIdentity user = WindowsIdentity.GetCurrent())
            {
                return user.IsSystem;
            }
        }
        
        /// <summary>
        /// Returns null when the key or value is missing, or when access throws. In the throwing
        /// case strLastError holds the message, and callers cannot tell this apart from a missing
        /// value.
        /// </summary>
        private static object GetRegistryObject(RegistryKey HiveKey, string strSection, string strValue)
        {
            object objVal;
            RegistryKey objSubKey;

            objVal = null;
            objSubKey = null;

            strLastError = null;

            try
            {
                //// get to the right registry location
                objSubKey = HiveKey.OpenSubKey(PELNERO_SUBKEYPATH + strSection);

                if (objSubKey != null)
                {
                    objVal = objSubKey.GetValue(strValue);

                    if (objVal != null)
                    {
                        objSubKey.Close();
                        return objVal;
                    }

                    objSubKey.Close();
                }
            }
            catch (Exception exc)
            {
                strLastError = exc.Message;
                return null;
            }

            return null;
        }

        /// <summary>
        /// The HKCU key wins whenever it exists, even if it is empty. HKLM is read only when the
        /// HKCU key is absent. If neither exists, the result is an empty array, never null.
        /// </summary>
        public static string[] GetSubKeyNames(string strSection)
        {
            RegistryKey subKey = null;
            string[] subKeyNames = new string[0];

            strLastError = null;

            try
            {
                //// get to the right registry location
                subKey = Registry.CurrentUser.OpenSubKey(PELNERO_SUBKEYPATH + strSection);

                if (subKey != null)
                {
                    subKeyNames = subKey.GetSubKeyNames();
                }
                else
                {
                    subKey = Registry.LocalMachine.OpenSubKey(PELNERO_SUBKEYPATH + strSection);

                    if (subKey != null)
                    {
                        subKeyNames = subKey.GetSubKeyNames();
                    }
                }
            }
            catch (Exception exc)
            {
                strLastError = exc.Message;
            }

            return subKeyNames;
        }

        public static void DeleteSubKeyTree(string strSection, string subKey)
        {
            strLastError = null;

            try
            {
                // grab the opened subkey for the  active installation of Pelnero
                using (RegistryKey keyHandle = Registry.CurrentUser.OpenSubKey(PELNERO_SUBKEYPATH + strSection, true))
                {
                    // make sure we have a valid folder for out inputs
                    if (keyHandle != null)
                    {
                        // Only works on HKCU. The subkey is deleted with all its children.
                        keyHandle.DeleteSubKeyTree(subKey);
                    }
                }
            }
            catch (Exception exc)
            {
                strLastError = exc.Message;
            }
        }

        public static void DeleteRegistryObject(string strSection, string subKey)
        {
            strLastError = null;

            try
            {
                // grab the opened subkey for the  active installation of Pelnero
                using (RegistryKey keyHandle = Registry.CurrentUser.OpenSubKey(PELNERO_SUBKEYPATH + strSection, true))
                {
                    // make sure we have a valid folder for out inputs
                    if (keyHandle != null)
                    {
                        // A missing value throws, and the error is stored in strLastError instead
                        // of being raised.
                        keyHandle.DeleteValue(subKey);
                    }
                }
            }
            catch (Exception exc)
            {
                strLastError = exc.Message;
            }
        }

        /// <summary>
        /// Reads only HKCU. strDefault is returned when nothing is found.
        /// </summary>
        public static string GetPatEdSettingsString(string strSection, string strValue, string strDefault)
        {
            object objValue = null;

            /* first check the current user and see if there are any value(s) there */
            objValue = GetPatEdRegistryObject(Registry.CurrentUser, strSection, strValue);
            if (objValue != null)
            {
                return objValue.ToString();
            }

            return strDefault;
        }

        public static string GetPelneroExePath()
        {
            string path = GetAppSettingsString(GENERAL_REG_SECTION, @"ExePath", @"C:\Pelnero\");
            // Makes sure the path ends with a backslash so callers can append file names directly.
            // An empty value is left empty.
            if (!string.IsNullOrEmpty(path) && !path.EndsWith(@"\"))
                path = path + @"\";
            return path;
        }

        public static string GetDatabasePath()
        {
            // Filled once from the native call. A later change to the current database is not seen
            // until the process restarts.
            if (strDatabasePath == null)
            {
                var sb = new StringBuilder(255);

                RALLATO_GetCurrentDbCommonPath(sb, 255);

                strDatabasePath = sb.ToString();
            }

            return strDatabasePath;
        }


        public static string GetCommonPath()
        {
            string commonPath;
            string dataPath = GetDatabasePath();
            string sPath = string.Empty;

            // The parent of the data folder, taken after the trailing separator is removed. For
            // example, C:\Pelnero\Data\ gives C:\Pelnero\. A root path makes GetParent return
            // null, and ToString then throws.
            sPath = Directory.GetParent(dataPath.TrimEnd(new char[] { Path.DirectorySeparatorChar })).ToString();
            commonPath = sPath + Path.DirectorySeparatorChar;

            return commonPath;
        }

        public static string GetServerDatabasePath()
        {
            if (strServerDatabasePath == null)
                strServerDatabasePath = GetAppSettingsString(GENERAL_REG_SECTION, @"ServerDataPath", @"C:\Pelnero\Data\");
            return strServerDatabasePath;
        }

        public static string GetServerMachine()
        {
            if (strServerMachine == null)
                strServerMachine = GetAppSettingsString(GENERAL_REG_SECTION, @"ServerMachineName", @"localhost");
            return strServerMachine;
        }

        public static bool GetLastSuccessfulIPInfo(out string serverName, out string serverIP)
        {
            serverName = "";
            serverIP = "";

            // Stored as "name;ip". Both parts must be present and non-empty, and there must be
            // exactly one ';'.
            string serverNameAndIP = GetAppSettingsString(GENERAL_REG_SECTION, @"ServerMachineLastIP", "");

            if (serverNameAndIP.Length == 0)
                return false;

            string[] splitServerNameAndIP = serverNameAndIP.Split(new char[] { ';' });

            if (splitServerNameAndIP.Length != 2)
                return false;

            if (splitServerNameAndIP[0].Length < 1 || splitServerNameAndIP[1].Length < 1)
                return false;

            serverName = splitServerNameAndIP[0];
            serverIP = splitServerNameAndIP[1];

            return true;
        }
        /// <summary>
        /// Returns the server machine IP using the ServerMachineName setting
        /// from the Registry, and copies this value to class variable.
        /// 
        /// Will return the ServerMachineName to expose the server machine after
        /// it is set to blank when we're on a Client and the server is Win 8+.
        /// </summary>
        public static string GetServerIpAddress()
        {
            // The first call resolves and caches the address, including any fallback, so the
            // lookup is never retried in this process.
            if (serverIpAddress == null)
            {
                string hostName = GetServerMachine();

                try
                {
                    // A registry flag that forces the fallback path below.
                    if (GetAppSettingsInt("GENERAL", "SIMULATE_DNS_FAILURE", 0) == 1)
                        throw new Exception("Simulated DNS Failure is turned on.  Acting as if DNS is failing.");

                    // Uses the first IPv4 address. If the host has none, FirstOrDefault gives null
                    // and ToString throws, which goes to the same fallback.
                    serverIpAddress = Dns.GetHostEntry(hostName).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToString();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("There was an error getting the server ip address.  Attempting to use last successful info : " + ex.Message);

                    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
                    // Added this to handle scenario in Bug 30120 : TS-C1703-033 Having issues connecting my workstation to my server.
                    string serverName;
                    string serverIP;
                    // The stored IP is used only when its recorded name matches the current host
                    // name, ignoring case. This stops a stale entry for another server from being
                    // used.
                    if (GetLastSuccessfulIPInfo(out serverName, out serverIP) && string.Compare(hostName, serverName, true) == 0)
                    {
                        serverIpAddress = serverIP;
                        return serverIpAddress;
                    }
                    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

                    Console.WriteLine("There was an error getting the server ip address and no valid last successful info : " + ex.Message);
                    // As a last resort the host name itself is cached and returned in place of an
                    // IP.
                    serverIpAddress = hostName;
                }
            }

            return serverIpAddress;
        }


        public static bool InTutorMode()
        {
            int iRetVal = 0;

            iRetVal = RALLATO_InTutorMode();

            // Any non-zero native result means tutor mode is on.
            if (iRetVal == 0)
                return false;

            return true;
        }

        public static string GetDocPath()
        {
            if (strDocPath == null)
            {
                var sb = new StringBuilder(255);

                RALLATO_GetDocPath(sb, 255);

                strDocPath = sb.ToString();
            }
            return strDocPath;
        }

        public static string GetExportsPath()
        {
            // NOTE: do not cache this value, as it can be changed by the Bridge and Exports features
            var sb = new StringBuilder(255);

            RALLATO_GetExportPath(sb, 255);

            return sb.ToString();
        }

        public static string GetPatientPicturePath()
        {
            // The first call also creates the picture and Thumbnails folders if they are missing.
            // Later calls skip that check.
            if (_patientPicturePath == null)
            {
                var sb = new StringBuilder(255);

                RALLATO_GetPatientPicturePath(sb, 255);

                _patientPicturePath = sb.ToString();

                if (!Directory.Exists(_patientPicturePath))
                {
                    Directory.CreateDirectory(_patientPicturePath);
                }
                // The recursive call is safe here because _patientPicturePath is already set, so
                // it returns the cached value at once.
                if (!Directory.Exists(GetPatientPictureThumbPath()))
                {
                    Directory.CreateDirectory(GetPatientPictureThumbPath());
                }
            }
            return _patientPicturePath;

        }

        public static string GetPatientPictureThumbPath()
        {
            // Assumes the picture path ends with a separator, since no separator is added here.
            return GetPatientPicturePath() + @"Thumbnails\";
        }

        public static string GetDxWebUpdatePath()
        {
            var sb = new StringBuilder(255);

            RALLATO_GetDxWebUpdatePath(sb, 255);

            return sb.ToString();
        }

        public static string GetEClaimsPath()
        {
            var sb = new StringBuilder(255);

            RALLATO_GetEClaimsPath(sb, 255);

            return sb.ToString();
        }

        [Obsolete("The QuickBill.ini file has been removed as of G7.4")]
        public static string GetQuickBillIniPath()
        {
            return Path.Combine(GetPelneroExePath(), "QuickBill", "QuickBill.ini");
        }
        #endregion

        #region Support Functions

        /// <summary>
        /// HKCU overrides HKLM. A value present in either hive wins over strDefault.
        /// </summary>
        public static string GetAppSettingsString(string strSection, string strValue, string strDefault)
        {
            object objValue = null;

            // first check the current user and see if there are any value(s) there
            objValue = GetRegistryObject(Registry.CurrentUser, strSection, strValue);

            if (objValue != null)
            {
                return objValue.ToString();
            }

            // if NOT then check the local machine and see if there are any values there
            objValue = GetRegistryObject(Registry.LocalMachine, strSection, strValue);

            if (objValue != null)
            {
                return objValue.ToString();
            }

            return strDefault;
        }

        /// <summary>
        /// Gets the setting directly out of HKLM without checking HKCU first
        /// </summary>
        /// <returns>string</returns>
        public static string GetHklmAppSettingsString(string strSection, string strValue, string strDefault)
        {
            // Defaults to string, no HKCU
            object objValue = GetRegistryObject(Registry.LocalMachine, strSection, strValue);

            if (objValue != null)
            {
                return objValue.ToString();
            }

            return strDefault;
        }

        /// <summary>
        /// Gets the setting directly out of HKLM without checking HKCU first
        /// </summary>
        /// <returns>uint</returns>
        public static uint GetHklmAppSettingsInt(string strSection, string strValue, uint iDefault)
        {
            // Defaults to string, no HKCU
            object objValue = GetRegistryObject(Registry.LocalMachine, strSection, strValue);

            if (objValue != null)
            {
                // uint.Parse throws if the value is not numeric or is negative. This method does
                // not catch that.
                return uint.Parse(objValue.ToString());
            }

            return iDefault;
        }

        public static uint GetAppSettingsInt(string strSection, string strValue, uint iDefault)
        {
            object objValue = null;

            // first check the current user and see if there are any value(s) there
            objValue = GetRegistryObject(Registry.CurrentUser, strSection, strValue);

            if (objValue != null)
            {
                // Same as above: a non-numeric or negative value throws to the caller, and there
                // is no fallback to HKLM or the default.
                return uint.Parse(objValue.ToString());
            }

            // if NOT then check the local machine and see if there are any values there
            objValue = GetRegistryObject(Registry.LocalMachine, strSection, strValue);

            if (objValue != null)
            {
                return uint.Parse(objValue.ToString());
            }

            return iDefault;
        }

        public static bool GetAppSettingsBool(string strSection, string strValue, bool iDefault)
        {
            try
            {
                object objValue = null;

                // first check the current user and see if there are any value(s) there
                // NOTE: this registry value is sometimes registerd as an Int32 (Dword) and sometimes a String
                objValue = GetRegistryObject(Registry.CurrentUser, strSection, strValue);
                if (objValue != null)
                {
                    // It is case sensitive in pulling value out of the registry.  Some setting using Bool and
                    // some using BOOL, so I added this case-insensitive TryParse statement.
                    return (objValue is Int32) ? ((Int32)objValue != 0) : (objValue.ToString() == "1" || (objValue.ToString() != "0" && bool.Parse(objValue.ToString().ToLower())));
                }

                // if NOT then check the local machine and see if there are any values there
                // NOTE: this registry value is sometimes registerd as an Int32 (Dword) and sometimes a String
                objValue = GetRegistryObject(Registry.LocalMachine, strSection, strValue);
                if (objValue != null)
                {
                    // It is case sensitive in pulling value out of the registry.  Some setting using Bool and
                    // some using BOOL, so I added this ToLower() statement.
                    return (objValue is Int32) ? ((Int32)objValue != 0) : (objValue.ToString() == "1" || (objValue.ToString() != "0" && bool.Parse(objValue.ToString().ToLower())));
                }

                // This branch is never reached, because a non-null objValue, a string "1" or "0"
                // included, already returned above.
                if (objValue != null && objValue is String)
                {
                    return (objValue as string) == "1"; // We've found cases of storing value as a string.
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Catching exception in GetAppSettingsBool() returning default value : " + ex.Message);
            }

            // if no value eventually, give them back the default value
            return iDefault;
        }

        public static object ReadAppSettings(string section, string valueKey, object defaultvalue)
        {
            return ReadAppSettings(section, valueKey, defaultvalue, false);
        }

        public static object ReadAppSettings(string section, string valueKey, object defaultvalue, bool useLocalMachine)
        {
            RegistryKey startkey = Registry.CurrentUser;
            // HKLM is used when running as SYSTEM, for the skip-listed General values, or when
            // useLocalMachine is set.
            if ((RunningAsSYSTEM() || SkipForCurrentUserHive(section, valueKey)) || useLocalMachine)
                startkey = Registry.LocalMachine;
            var retval = GetRegistryObject(startkey, section, valueKey);
            if (retval == null)
            {
                return defaultvalue;
            }
            return retval;
        }

        public static void WriteAppSettings(string section, string valueKey, object valueItem)
        {
            // Writes to HKCU only. When running as SYSTEM or for a skip-listed value, nothing is
            // written and no error is reported.
            WriteAppSettings(section, valueKey, valueItem, false, RegistryValueKind.None);
        }

        public static void WriteAppSettings(string section, string valueKey, object valueItem, bool useLocalMachine)
        {
            WriteAppSettings(section, valueKey, valueItem, useLocalMachine, RegistryValueKind.None);
        }

        public static void WriteAppSettings(string section, string valueKey, object valueItem, RegistryValueKind registryValueKind)
        {
            WriteAppSettings(section, valueKey, valueItem, false, registryValueKind);
        }

        private static void WriteAppSettings(string section, string valueKey, object valueItem, bool useLocalMachine, RegistryValueKind registryValueKind)
        {
            if (useLocalMachine)
            {
                SetRegistryObject(Registry.LocalMachine, section, valueKey, valueItem, registryValueKind);
            }
            else if (!RunningAsSYSTEM() && !SkipForCurrentUserHive(section, valueKey))
            {
                SetRegistryObject(Registry.CurrentUser, section, valueKey, valueItem, registryValueKind);
            }
        }

        private static bool SkipForCurrentUserHive(string section, string valueKey)
        {
            var skipForCurrentUserHive = false;
            // Compared in upper case, so "general" also matches.
            if (GENERAL_REG_SECTION.ToUpperInvariant() == section.ToUpperInvariant())
            {
                skipForCurrentUserHive = SkipForCurrentUserHiveValues.Any(filter => filter.ToUpperInvariant() == valueKey.ToUpperInvariant());
            }
            return skipForCurrentUserHive;
        }

        /// <summary>
        /// Reads a value from the Patient Education registry key of the given hive.
        /// </summary>
        private static object GetPatEdRegistryObject(RegistryKey HiveKey, string strSection, string strValue)
        {
            object objVal;
            RegistryKey objSubKey;

            objVal = null;
            objSubKey = null;

            strLastError = null;

            try
            {
                // get to the right registry location
                // grab the opened subkey for the  active installation of Patient Ed
                objSubKey = HiveKey.OpenSubKey(PATIENTEDUCATION_SUBKEYPATH + strSection);

                if (objSubKey != null)
                {
                    objVal = objSubKey.GetValue(strValue);

                    if (objVal != null)
                    {
                        objSubKey.Close();
                        return objVal;
                    }

                    objSubKey.Close();
                }
            }
            catch (Exception exc)
            {
                strLastError = exc.Message;
                return null;
            }

            return null;
        }

        /// <summary>
        /// Will set a registry setting to the specified value and return true if successful
        /// </summary>
        /// <param name="hiveKey">Registry hive reference</param>
        /// <param name="section">Section ('Patient Education' section, etc)</param>
        /// <param name="valueKey">Value</param>
        /// <param name="valueItem">Value to set the registry setting to</param>
        /// <param name="registryValueKind">REG_ Type</param>
        private static bool SetRegistryObject(RegistryKey hiveKey, string section, string valueKey, object valueItem, RegistryValueKind registryValueKind)
        {
            bool isSuccess = true;

            strLastError = null;

            try
            {
                // CreateSubKey opens the key or creates it.
                RegistryKey objSubKey = hiveKey.CreateSubKey(PELNERO_SUBKEYPATH + @section);
                if (objSubKey != null)
                {
                    // None lets SetValue choose the kind from the type of the object, such as
                    // Int32 for a DWORD and String for an SZ value.
                    if (registryValueKind != RegistryValueKind.None)
                    {
                        objSubKey.SetValue(valueKey, valueItem, registryValueKind);
                    }
                    else
                    {
                        objSubKey.SetValue(valueKey, valueItem);
                    }
                    objSubKey.Close();
                }
            }
            catch (Exception exc)
            {
                strLastError = exc.Message;
                isSuccess = false;
            }

            return isSuccess;
        }


        public static void SetSpellCheckRegistries()
        {
            string userLexPath = System.IO.Path.Combine(GetCommonPath(), "PelneroSQL", "Spellcheck");// G7 -- 12/11/2012  -- spellcheck folder has moved to PelneroSQL
            string helpFile = System.IO.Path.Combine(GetPelneroExePath(), "ssce.chm");

            // A fixed list of lexicon files that is rewritten on every call.
            string mainLexFiles = "ssceam.tlx,ssceam2.clx,sscebr.tlx,sscebr2.clx,ssceca.tlx,ssceca2.clx,sscema.tlx,SSCEMA1.CLX,sscema2.clx,sscemb.tlx,SSCEMB1.CLX,sscemb2.clx,pelnero.tlx,accent.tlx,tech.tlx";
            string userLexFiles = "userdic.tlx,correct.tlx,pelnero.tlx";

            try
            {
                RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Wintertree\SSCE\");
                if (regKey != null)
                {
                    /* set the help file, the user lex path and the main lex path */
                    regKey.SetValue("HelpFile", helpFile, RegistryValueKind.String);

                    regKey.SetValue("UserLexPath", userLexPath, RegistryValueKind.String);
                    // Both lex paths point to the same Spellcheck folder.
                    regKey.SetValue("MainLexPath", userLexPath, RegistryValueKind.String);

                    regKey.SetValue("MainLexFiles", mainLexFiles, RegistryValueKind.String);

                    // Changed to be consistent with what other apps have been doin' and this
                    // prevent 'corrupt' or non-loadable lex files from creeping in in the form of a
                    // click on the Add Word button.
                    if (regKey.GetValue("UserLexFiles") == null)
                    {
                        regKey.SetValue("UserLexFiles", userLexFiles, RegistryValueKind.String);
                    }
                    regKey.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception setting spellcheck registries:\r\n" + e.Message);
            }
        }



        #endregion
    }
}
