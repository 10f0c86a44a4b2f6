/*
 * Keeps signature-pad settings in HKLM: one key holds the selected device id, and a second key
 * holds one subkey per registered device with its description and driver DLL path. The device id
 * is that subkey's name, so the id stored by SetCurrentSigningDevice is the one
 * GetSigningDeviceDllPath looks up. The DLL path it returns is the full file path
 * CreateDeviceInstance expects. No method here catches registry exceptions, so an access error
 * from an HKLM write reaches the caller.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using Rallato.Common;
using System.Windows.Forms;
using MELSADEX.MELSADEXToMisc;
using MELSADEX.MELSADEXTo3rdParty.Interfaces.Signature;
using MELSADEX.MELSADEXTo3rdParty.Interfaces.AdmActionFormMgr;
using System.IO;

namespace Rallato.Shared.Nondb
{
    public class SignatureDevice : ISignatureDevice
    {
        const string SELECTEDEVICE = @"SOFTWARE\Pelnero Dental Systems, Inc.\Dentrix\Signature\Device";
        const string DEVICELOCATION = @"SOFTWARE\MELSADEX\Signature\Devices";
        /// <summary>
        /// Returned by GetCurrentSigningDeviceId both when the selection key is missing and when it
        /// has no SelectedDeviceId value.
        /// </summary>
        const string DEFAULTDEVICEID = "DEFAULT";

        /// <summary>
        /// One registered device, built from a device subkey's name plus its DESC and DLL values;
        /// either value is null when that value is absent.
        /// </summary>
        public class DeviceInfo
        {
            private string m_Desc;
            private string m_DeviceId;
            private string m_DriverPath;

            public DeviceInfo(string Description, string DeviceId, string DriverPath)
            {
                m_Desc = Description;
                m_DeviceId = DeviceId;
                m_DriverPath= DriverPath;
            }

            public string Description { get { return m_Desc; } set { m_Desc = value; } }
            public string DeviceId { get { return m_DeviceId; } set { m_DeviceId = value; } }
            public string DriverPath { get { return m_DriverPath; } set { m_DriverPath = value; } }
        }

        #region Internally Implemented Methods

        /// <summary>
        /// Matches a type to the criteria by comparing their full-name strings, so the same
        /// interface name loaded from two different assemblies still matches. Its signature fits
        /// the TypeFilter delegate.
        /// </summary>
        internal static bool MyInterfaceFilter(Type typeObj, Object criteriaObj)
        {
            if (typeObj.ToString() == criteriaObj.ToString())
            {
                return  true;
            }
            return false;
        }

        #endregion

        #region Public Methods which are a part of Admin Action Form Mgr DLL

        public String GetCurrentSigningDeviceId()
        {
            // Opened read-only, so a user without HKLM write access can read it.
            using (RegistryKey SignatureKey = Registry.LocalMachine.OpenSubKey(SELECTEDEVICE, false))
            {
                if (SignatureKey != null)
                {
                    // Found : Get
                    return (string)SignatureKey.GetValue("SelectedDeviceId", DEFAULTDEVICEID);
                }
            }
            return DEFAULTDEVICEID;
        }

        public void SetCurrentSigningDevice(String deviceId)
        {
            // Tries a writable open first and creates the key only when it is absent, so existing
            // values under the key are kept.
            RegistryKey SignatureKey = Registry.LocalMachine.OpenSubKey(SELECTEDEVICE, true);
            if (SignatureKey == null)
            {
                SignatureKey = Registry.LocalMachine.CreateSubKey(SELECTEDEVICE);
            }
            if (SignatureKey != null)
            {
                SignatureKey.SetValue("SelectedDeviceId", deviceId);
                SignatureKey.Close();
            }
        }

        public String GetSigningDeviceDllPath(String deviceID)
        {
            RegistryKey Keys;

            // Opened read-only, so listing and lookup work without HKLM write rights.
            Keys = Registry.LocalMachine.OpenSubKey(DEVICELOCATION, false);
            if (Keys != null)
            {
                // The parent key is closed once the child is opened; the child handle stays usable
                // after that.
                using (RegistryKey Devices = Keys)
                    Keys = Devices.OpenSubKey(deviceID);
                // Null when the id has no registered subkey, which also falls through to the
                // empty-string result.
                if (Keys != null)
                {
                    // A device subkey without a DLL value returns null, not the empty string.
                    using (Keys)
                        return (string)Keys.GetValue("DLL");
                }

            }
            return string.Empty;

        }

        public Boolean SetSignatureDevice(String deviceName, String description, String dllPath)
        {
            string Key = DEVICELOCATION + "\\" + deviceName;

            // Open-or-create, as in SetCurrentSigningDevice; a device name already registered has
            // its DESC and DLL values overwritten.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Key, true);
            if (regKey == null)
            {
                regKey = Registry.LocalMachine.CreateSubKey(Key);
            }

            if (regKey != null)
            {
                regKey.SetValue("DESC", description);
                regKey.SetValue("DLL", dllPath);
                regKey.Close();
                return true;
            }
            return false;
        }

        public void RemoveSignatureDevice(String deviceName)
        {
            string Key = DEVICELOCATION + "\\" + deviceName;

            // Opened only to check that the key exists; the handle is closed before the delete,
            // and a missing device is ignored. DeleteSubKey removes only a key with no subkeys.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Key, true);
            if (regKey != null)
            {
                regKey.Close();
                Registry.LocalMachine.DeleteSubKey(Key);
            }
        }

        public DeviceInfo[] GetRegisteredDevices()
        {
            RegistryKey Keys;
            String[] deviceNameIds;
            ArrayList devices = new ArrayList();

            //In the registry we have MELSADEX -> Signature -> Devices, which contains a subkey for each device.
            //For Ex
            //    ePadLinkVP9000
            //    TopazSigPlus
            // Each device subkey holds a "DLL" string value with the driver path.

            Keys = Registry.LocalMachine.OpenSubKey(DEVICELOCATION, false);
            if (Keys != null)
            {
                deviceNameIds = Keys.GetSubKeyNames();   //deviceId is the same stored in SELECTEDEVICE

                // Devices come back in the order GetSubKeyNames returns the names.
                for (Int32 cnt = 0; cnt < deviceNameIds.Length; cnt++)
                {
                    RegistryKey Info = Keys.OpenSubKey(deviceNameIds[cnt]);
                    if (Info != null)
                    {
                        // add new device entry
                        devices.Add(new DeviceInfo((String)Info.GetValue("DESC"), deviceNameIds[cnt], (String)Info.GetValue("DLL")));
                    }
                    // close the registered device info key
                    Info.Close();
                }

                // close the general device info key
                Keys.Close();

                // Null, not an empty array, both when nothing is registered and when the Devices
                // key is missing, so callers must check for null.
                if (devices.Count > 0)
                {
                    return (DeviceInfo[])devices.ToArray(typeof(DeviceInfo));
                }
                else
                {
                    // return nothing since we have no registered devices
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the IESignatureDevice implemented in the given assembly
        /// </summary>
        /// <param name="assemblyFileName">DLL File name with complete path must be passed.</param>
        public IESignatureDevice CreateDeviceInstance(String assemblyFileName)
        {
            // No constructor arguments are passed, and the interface's full name is the criteria
            // string that the instance lookup receives.
            IESignatureDevice esigDevice = (IESignatureDevice)InstanceCreator.CreateObjectInstance(typeof(IESignatureDevice).ToString(), assemblyFileName, new Object[] { });

            if (esigDevice == null)
            {
                Console.WriteLine("Error creating instance of IESignatureDevice.");
            }

            return esigDevice;
        }
        #endregion
    }
}
