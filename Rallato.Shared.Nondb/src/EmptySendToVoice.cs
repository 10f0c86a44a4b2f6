/*
 * Implements ISendToVoice with calls that do nothing, so code can call voice methods when no voice
 * engine is loaded; PassthroughVoiceProvider.Voice returns a new instance whenever its wrapped
 * provider, or that provider's voice object, is missing.
 */
using System;
using System.Collections.Generic;  // For Lists and Dictionaries etc...
using System.Windows.Forms;        // Since this is used by winforms only (not webforms)
using BRIVINO.Interfaces.Voice;

namespace Rallato.Shared.Nondb
{
	public class EmptySendToVoice : ISendToVoice
	{
		#region ISendToVoice Members

		public bool RefreshVocab()
		{
			return false;
		}
		/// <summary>
		/// Ignores every argument. SendCommand and Speak both return -100, RefreshVocab returns
		/// false, and the dictation and edit-mode overloads below return without touching the
		/// control or calling endCall.
		/// </summary>
		public int SendCommand(string DialogName, IReceiveFromVoice RetLoc, string Context, Int64 SendCmd, CommandList ArrCommandItems)
		{
			return (-100);
		}
		public int Speak(string text)
		{
			return (-100);
		}
        public void StartDictationMode(System.Windows.Forms.Control ctrl, EndDictationDelegate endCall)
        {
            return;  // No-Op
        }

        public void StartDictationMode(System.Windows.Forms.Control ctrl, EndDictationDelegate endCall, int caretLoc, int selectionLen)
        {
            return;  // No-Op
        }

        public void StartEditMode(System.Windows.Forms.Control ctrl, EndDictationDelegate endCall)
        {
            return; // No-Op
        }

        public void StartEditMode(System.Windows.Forms.Control ctrl, EndDictationDelegate endCall, int caretLoc, int selectionLen)
        {
            return; // No-Op
        }

		#endregion
	}
}
