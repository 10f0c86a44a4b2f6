/*
 * Tests the dynamically loaded voice provider, voice settings, reserved voice commands and
 * signature device registration. VoiceDynLoad finds the voice engine through ExePath: when its
 * VoicePro folder holds VoicePro.API.dll, calls pass through to that engine, otherwise the
 * provider stays uninitialized and hands out an empty voice object. Signature devices are
 * registered by id with a description and driver path, and CreateDeviceInstance loads a driver
 * from such a path. Calls that may show message boxes run under a timer that closes them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRIVINO.Interfaces.Voice;
using Rallato.Shared.Nondb;
using Xunit;

namespace Rallato.Tests
{
    public class VoiceAndSignatureTests
    {
        private static string NewFolder()
        {
            // A unique temp folder with a trailing "/" and an empty VoicePro subfolder, ready to
            // be written as ExePath.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir + "VoicePro");
            return dir;
        }

        private static string BinFile(string name)
        {
            // Resolves a file next to the test assemblies, where the engine, the pad driver and
            // Spoken.txt are found.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        /// <summary>
        /// Runs body while a WinForms timer closes the message boxes that it shows.
        /// </summary>
        internal static void ClosingMessageBoxes(Action body)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                // Each tick closes all open forms, copying the list first because closing a form
                // changes Application.OpenForms; a WinForms timer ticks through the message loop,
                // which a modal message box runs, so it fires while body waits.
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Close(); };
                timer.Start();
                // The timer is disposed once body returns, so it stops closing forms.
                body();
            }
        }

        [Fact]
        public void VoiceProviderPassesThroughToTheEngine()
        {
            string exe = NewFolder();
            File.Copy(BinFile("VoicePro.API.dll"), exe + "VoicePro/VoicePro.API.dll");
            RegFuncs.WriteAppSettings("General", "ExePath", exe, true);
            // A fresh provider is injected so this test starts uninitialized, as the next assert
            // checks.
            VoiceDynLoad.InjectVoiceProvider(new PassthroughVoiceProvider());
            IVoiceProvider01 vp = VoiceDynLoad.vp;

            Assert.False(vp.VoiceIsInitialized());
            vp.InitializeVoice("Chart", null);
            Assert.True(vp.VoiceIsInitialized());
            Assert.True(vp.SupportVoiceProInterface01());
            // Speak returns 0 and the engine records the text in Spoken.txt beside the test
            // binaries.
            Assert.Equal(0, vp.Voice.Speak("tooth three"));
            Assert.Contains("tooth three", File.ReadAllText(BinFile("Spoken.txt")));
            Version v = typeof(VoicePro.API.VoiceEngine).Assembly.GetName().Version;
            Assert.Equal(v.ToString(), vp.GetVoiceProVersion());
            int major, minor, sub, build;
            // The out values take Major, Minor, Build and Revision of the engine's assembly
            // version, in that order, as major, minor, sub and build.
            vp.GetVoiceProVersion(out major, out minor, out sub, out build);
            Assert.Equal(new[] { v.Major, v.Minor, v.Build, v.Revision }, new[] { major, minor, sub, build });
            vp.CloseVoice();
            Assert.False(vp.VoiceIsInitialized());
            // After CloseVoice the Voice property falls back to the empty implementation.
            Assert.IsType<EmptySendToVoice>(vp.Voice);
        }

        [Fact]
        public void WithoutAnEngineTheProviderIsEmpty()
        {
            RegFuncs.WriteAppSettings("General", "ExePath", NewFolder(), true);
            VoiceDynLoad.InjectVoiceProvider(new PassthroughVoiceProvider());
            IVoiceProvider01 vp = VoiceDynLoad.vp;
            // This folder has no engine DLL, so initialization leaves the provider uninitialized.
            vp.InitializeVoice("Chart", null);
            Assert.False(vp.VoiceIsInitialized());
            Assert.False(vp.SupportVoiceProInterface01());
            Assert.False(vp.ActivateWindow(new IntPtr(1)));
            // The empty voice answers -100 for Speak and SendCommand and false for RefreshVocab.
            Assert.Equal(-100, vp.Voice.Speak("x"));
            Assert.Equal(-100, vp.Voice.SendCommand("d", null, "c", 0, new CommandList()));
            Assert.False(vp.Voice.RefreshVocab());
            Assert.Equal("0.0.0.0", vp.GetVoiceProVersion());
            // An assembly with no voice provider in it yields null instead of an exception.
            Assert.Null(VoiceDynLoad.CreateVoiceProviderInstance(BinFile("SignaturePad.dll")));
        }

        [Fact]
        public void VoiceSettings()
        {
            // Version counts as set only from 5000 through 6999: 4999 and 7000 both fail, 5000 and
            // 6999 pass.
            foreach (var c in new[] { Tuple.Create(4999, false), Tuple.Create(5000, true), Tuple.Create(6999, true), Tuple.Create(7000, false) })
            {
                RegFuncs.WriteAppSettings("Voice", "Version", c.Item1);
                Assert.Equal(c.Item2, VoiceDynLoad.IsVoiceRegistrySet());
            }
            RegFuncs.WriteAppSettings("General", "ToothDigitRecognition", 1);
            // Only the value 1 turns tooth digit recognition on; 2 does not.
            Assert.True(VoiceDynLoad.UsingToothDigitRecognition());
            RegFuncs.WriteAppSettings("General", "ToothDigitRecognition", 2);
            Assert.False(VoiceDynLoad.UsingToothDigitRecognition());
        }

        [Fact]
        public void ReservedVoiceCommands()
        {
            int pos = 0;
            bool found = false;
            // The digit in "Next Tooth2" is reported at index 10, right after the ten characters
            // of "Next Tooth"; the call runs in the wrapper so any message box it opens is closed.
            ClosingMessageBoxes(() => found = ReservedVoiceCommandList.FindSpecialChar("Next Tooth2", out pos));
            Assert.True(found);
            Assert.Equal(10, pos);
            // The hyphen and space in "Next-Tooth Up" are not flagged, and a miss sets pos to -1.
            Assert.False(ReservedVoiceCommandList.FindSpecialChar("Next-Tooth Up", out pos));
            Assert.Equal(-1, pos);

            ClosingMessageBoxes(() =>
            {
                // Matching trims surrounding spaces and ignores case, and the reserved lists
                // differ per screen: "Next Tooth" is reserved for Patient_Chart but not for
                // Perio_Chart.
                Assert.True(ReservedVoiceCommandList.IsReserved("Patient_Chart", " go to SLEEP "));
                Assert.True(ReservedVoiceCommandList.IsReserved("Patient_Chart", "next tooth"));
                Assert.False(ReservedVoiceCommandList.IsReserved("Patient_Chart", "Open Ledger"));
                Assert.False(ReservedVoiceCommandList.IsReserved("Perio_Chart", "Next Tooth"));
                Assert.True(ReservedVoiceCommandList.IsReserved("Perio_Chart", "Next Site"));
            });
        }

        [Fact]
        public void SignatureDevicesAreRegisteredAndLoaded()
        {
            SignatureDevice devices = new SignatureDevice();
            // With no device chosen yet, the current device id reads "DEFAULT".
            Assert.Equal("DEFAULT", devices.GetCurrentSigningDeviceId());
            string driver = BinFile("SignaturePad.dll");
            Assert.True(devices.SetSignatureDevice("PadA", "Pad A", driver));
            // Registration succeeds even when the driver path does not exist.
            Assert.True(devices.SetSignatureDevice("PadB", "Pad B", "/drivers/b.dll"));
            // Sorted by lower-cased id, since neither the order nor the case of the listed keys is
            // fixed.
            SignatureDevice.DeviceInfo[] list = devices.GetRegisteredDevices().OrderBy(d => d.DeviceId.ToLowerInvariant()).ToArray();
            Assert.Equal(new[] { "Pad A", "Pad B" }, list.Select(d => d.Description));
            Assert.Equal(new[] { driver, "/drivers/b.dll" }, list.Select(d => d.DriverPath));

            devices.SetCurrentSigningDevice("PadB");
            Assert.Equal("PadB", devices.GetCurrentSigningDeviceId());
            Assert.Equal("/drivers/b.dll", devices.GetSigningDeviceDllPath("PadB"));
            // An unknown id gives an empty path, not null.
            Assert.Equal(string.Empty, devices.GetSigningDeviceDllPath("PadC"));

            devices.RemoveSignatureDevice("PadB");
            Assert.Equal(new[] { "Pad A" }, devices.GetRegisteredDevices().Select(d => d.Description));
            // Only an assembly that contains a pad driver yields an instance; this library gives
            // null.
            Assert.IsType<SignaturePad.PadDriver>(devices.CreateDeviceInstance(devices.GetSigningDeviceDllPath("PadA")));
            Assert.Null(devices.CreateDeviceInstance(BinFile("Rallato.Shared.Nondb.dll")));
            devices.RemoveSignatureDevice("PadA");
            // With every device removed the list is null, not empty.
            Assert.Null(devices.GetRegisteredDevices());
        }
    }
}
