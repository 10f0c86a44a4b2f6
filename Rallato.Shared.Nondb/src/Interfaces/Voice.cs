using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRIVINO.Interfaces.Voice
{
    /// <summary>
    /// Called when dictation into a control ends, with the text that was dictated.
    /// </summary>
    public delegate void EndDictationDelegate(string text);

    /// <summary>
    /// The command items offered to the voice engine for one dialog.
    /// </summary>
    public class CommandList : List<string>
    {
    }

    /// <summary>
    /// Where the voice engine sends back the commands it recognised.
    /// </summary>
    public interface IReceiveFromVoice
    {
    }

    public interface ISendToVoice
    {
        bool RefreshVocab();
        int SendCommand(string DialogName, IReceiveFromVoice RetLoc, string Context, Int64 SendCmd, CommandList ArrCommandItems);
        int Speak(string text);
        void StartDictationMode(Control ctrl, EndDictationDelegate endCall);
        void StartDictationMode(Control ctrl, EndDictationDelegate endCall, int caretLoc, int selectionLen);
        void StartEditMode(Control ctrl, EndDictationDelegate endCall);
        void StartEditMode(Control ctrl, EndDictationDelegate endCall, int caretLoc, int selectionLen);
    }

    public interface IVoiceProvider
    {
        void CloseVoice();
        void InitializeVoice(string AppName, ISynchronizeInvoke WindowsForm);
        ISendToVoice Voice { get; }
        bool VoiceIsInitialized();
        bool ActivateWindow(IntPtr HWnd);
    }

    public interface IVoiceProvider01 : IVoiceProvider
    {
        bool SupportVoiceProInterface01();
        string GetVoiceProVersion();
        void GetVoiceProVersion(out int nMajor, out int nMinor, out int nSub, out int nBuild);
    }
}
