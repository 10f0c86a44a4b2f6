/*
 * Recipients and attachments collect in two lists across calls, and nothing here clears them, so a
 * later send still includes earlier entries. A send copies both lists into unmanaged arrays,
 * points the message at them, calls MAPISendMail and frees the arrays in a finally block. The two
 * public send methods differ only in flags: the popup form also shows the mail client's compose
 * window. The int returned is MAPISendMail's own result code, where 0 means success.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rallato.Shared.Nondb
{
    /// <summary>
    /// Sends a message through Simple MAPI (MAPISendMail in MAPI32.DLL), either through the mail
    /// client's own window or directly.
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// With MAPI_LOGON_UI, MAPI may show a logon prompt when no session exists. MAPI_DIALOG
        /// shows the compose window so the user can edit before sending.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        /// <summary>
        /// Recipient class for a primary To recipient.
        /// </summary>
        private const int MAPI_TO = 1;

        private readonly List<string> m_recipientsTo = new List<string>();
        private readonly List<string> m_attachments = new List<string>();

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Performs no validation and keeps duplicates; it always returns true.
        /// </summary>
        public bool AddRecipientTo(string email)
        {
            m_recipientsTo.Add(email);
            return true;
        }

        public void AddAttachment(string strAttachmentFileName)
        {
            m_attachments.Add(strAttachmentFileName);
        }

        public int SendMailPopup(string strSubject, string strBody)
        {
            return SendMail(strSubject, strBody, MAPI_LOGON_UI | MAPI_DIALOG);
        }

        public int SendMailDirect(string strSubject, string strBody)
        {
            return SendMail(strSubject, strBody, MAPI_LOGON_UI);
        }

        private int SendMail(string strSubject, string strBody, int how)
        {
            MapiMessage msg = new MapiMessage();
            msg.subject = strSubject;
            msg.noteText = strBody;
            // Only the name is filled and the address is left null, so resolving the name is left
            // to MAPI. The count comes back through the out argument, straight into the message.
            msg.recips = CopyToNative(m_recipientsTo.ConvertAll(r => new MapiRecipDesc { recipClass = MAPI_TO, name = r }), out msg.recipCount);
            // A position of -1 places the attachment at no particular point in the body. The name
            // is the path's file part, for example "scan.pdf" from C:\Temp\scan.pdf.
            msg.files = CopyToNative(m_attachments.ConvertAll(a => new MapiFileDesc { position = -1, path = a, name = System.IO.Path.GetFileName(a) }), out msg.fileCount);
            try
            {
                // A zero session and zero window mean no existing session and no parent window.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, how, 0);
            }
            finally
            {
                // Runs even when the call throws, for example when MAPI32.DLL cannot be loaded, so
                // the unmanaged copies are always freed.
                FreeNative<MapiRecipDesc>(msg.recips, msg.recipCount);
                FreeNative<MapiFileDesc>(msg.files, msg.fileCount);
            }
        }

        /// <summary>
        /// Lays the items end to end in one HGlobal block: with 3 items of size 24, the block is 72
        /// bytes and item i starts at ptr + i*24. An empty list allocates nothing, and the method
        /// returns IntPtr.Zero with a count of 0. fDeleteOld is false because the block is new and
        /// holds nothing to free.
        /// </summary>
        private static IntPtr CopyToNative<T>(List<T> items, out int count)
        {
            count = items.Count;
            if (count == 0)
                return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocHGlobal(size * count);
            for (int i = 0; i < count; i++)
                Marshal.StructureToPtr(items[i], new IntPtr(ptr.ToInt64() + i * size), false);
            return ptr;
        }

        /// <summary>
        /// Must receive the same T and count used by CopyToNative. DestroyStructure frees the ANSI
        /// strings that marshalling allocated inside each element, then the block itself is freed.
        /// A zero pointer, the empty-list case, frees nothing.
        /// </summary>
        private static void FreeNative<T>(IntPtr ptr, int count)
        {
            if (ptr == IntPtr.Zero)
                return;
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
                Marshal.DestroyStructure(new IntPtr(ptr.ToInt64() + i * size), typeof(T));
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// Declared as a class, so P/Invoke passes a pointer to it, as MAPISendMail expects. The
        /// field order must stay as is, because sequential layout maps it onto the native
        /// structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
