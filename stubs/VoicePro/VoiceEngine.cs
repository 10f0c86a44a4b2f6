// Stand-in for the voice engine (VoicePro\VoicePro.API.dll under the exe path), a host program
// these machines lack. It implements IVoiceProvider01 with plain work: InitializeVoice marks it
// initialized for that application, Speak appends the text to Spoken.txt beside this assembly,
// and CloseVoice ends it. It reports this assembly's version.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using BRIVINO.Interfaces.Voice;

namespace VoicePro.API
{
    public class VoiceEngine : IVoiceProvider01
    {
        private string m_appName;
        private readonly Sender m_sender = new Sender();

        public void InitializeVoice(string AppName, ISynchronizeInvoke WindowsForm)
        {
            m_appName = AppName;
        }

        public bool VoiceIsInitialized()
        {
            return m_appName != null;
        }

        public ISendToVoice Voice
        {
            get { return VoiceIsInitialized() ? m_sender : null; }
        }

        public void CloseVoice()
        {
            m_appName = null;
        }

        public bool ActivateWindow(IntPtr HWnd)
        {
            return VoiceIsInitialized() && HWnd != IntPtr.Zero;
        }

        public bool SupportVoiceProInterface01()
        {
            return true;
        }

        public string GetVoiceProVersion()
        {
            return typeof(VoiceEngine).Assembly.GetName().Version.ToString();
        }

        public void GetVoiceProVersion(out int nMajor, out int nMinor, out int nSub, out int nBuild)
        {
            Version v = typeof(VoiceEngine).Assembly.GetName().Version;
            nMajor = v.Major;
            nMinor = v.Minor;
            nSub = v.Build;
            nBuild = v.Revision;
        }

        private class Sender : ISendToVoice
        {
            public bool RefreshVocab() { return true; }

            public int SendCommand(string DialogName, IReceiveFromVoice RetLoc, string Context, Int64 SendCmd, CommandList ArrCommandItems)
            {
                return ArrCommandItems == null ? 0 : ArrCommandItems.Count;
            }

            public int Speak(string text)
            {
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(typeof(VoiceEngine).Assembly.Location), "Spoken.txt"), text + Environment.NewLine);
                return 0;
            }

            /// <summary>
            /// These do nothing and never call endCall, so dictation started here never ends with
            /// the text being passed back.
            /// </summary>
            public void StartDictationMode(Control ctrl, EndDictationDelegate endCall) { }
            public void StartDictationMode(Control ctrl, EndDictationDelegate endCall, int caretLoc, int selectionLen) { }
            public void StartEditMode(Control ctrl, EndDictationDelegate endCall) { }
            public void StartEditMode(Control ctrl, EndDictationDelegate endCall, int caretLoc, int selectionLen) { }
        }
    }
}
