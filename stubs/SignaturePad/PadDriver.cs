// Stand-in for a signature pad driver, a device driver these machines lack: the type that
// SignatureDevice.CreateDeviceInstance finds and creates in a registered driver assembly.
using MELSADEX.MELSADEXTo3rdParty.Interfaces.Signature;

namespace SignaturePad
{
    public class PadDriver : IESignatureDevice
    {
    }
}
