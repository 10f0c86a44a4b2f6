using System;

namespace MELSADEX.MELSADEXTo3rdParty.Interfaces.Signature
{
    /// <summary>
    /// Implemented by a signature pad driver; its assembly is named in the device's registry key.
    /// </summary>
    public interface IESignatureDevice
    {
    }

    /// <summary>
    /// The registered signature pads and the one selected for signing.
    /// </summary>
    public interface ISignatureDevice
    {
        String GetCurrentSigningDeviceId();
        void SetCurrentSigningDevice(String deviceId);
        String GetSigningDeviceDllPath(String deviceID);
        Boolean SetSignatureDevice(String deviceName, String description, String dllPath);
        void RemoveSignatureDevice(String deviceName);
        IESignatureDevice CreateDeviceInstance(String assemblyFileName);
    }
}

namespace MELSADEX.MELSADEXToMisc
{
}

namespace MELSADEX.MELSADEXTo3rdParty.Interfaces.AdmActionFormMgr
{
}
