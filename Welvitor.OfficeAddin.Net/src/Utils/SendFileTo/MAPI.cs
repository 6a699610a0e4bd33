/*
 * Sends files with the user's mail client through Simple MAPI: MAPISendMail (MAPI32.DLL) with a new message that
 * holds the attached files and no recipient, shown in the client's compose window (MAPI_DIALOG, logging on when
 * needed). Strings go to the client as 8-bit text (UTF-8). Any result but success is thrown as an exception that
 * names the MAPI error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Utils.SendFileTo
{
    /// <summary>
    /// A mail message with attachments, sent through Simple MAPI.
    /// </summary>
    public class MAPI
    {
        #region Native
        private const uint MAPI_LOGON_UI = 0x00000001;
        private const uint MAPI_DIALOG = 0x00000008;

        [StructLayout(LayoutKind.Sequential)]
        private struct MapiMessage
        {
            public uint ulReserved;
            public IntPtr lpszSubject;
            public IntPtr lpszNoteText;
            public IntPtr lpszMessageType;
            public IntPtr lpszDateReceived;
            public IntPtr lpszConversationID;
            public uint flFlags;
            public IntPtr lpOriginator;
            public uint nRecipCount;
            public IntPtr lpRecips;
            public uint nFileCount;
            public IntPtr lpFiles;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MapiFileDesc
        {
            public uint ulReserved;
            public uint flFlags;
            public uint nPosition;
            public IntPtr lpszPathName;
            public IntPtr lpszFileName;
            public IntPtr lpFileType;
        }

        [DllImport("MAPI32.DLL")]
        private static extern uint MAPISendMail(IntPtr session, IntPtr uiParam, ref MapiMessage message, uint flags, uint reserved);

        /// <summary>
        /// Names of the Simple MAPI results, by value.
        /// </summary>
        private static readonly string[] errorNames =
        {
            "SUCCESS_SUCCESS", "MAPI_USER_ABORT", "MAPI_E_FAILURE", "MAPI_E_LOGON_FAILURE", "MAPI_E_DISK_FULL",
            "MAPI_E_INSUFFICIENT_MEMORY", "MAPI_E_ACCESS_DENIED", null, "MAPI_E_TOO_MANY_SESSIONS",
            "MAPI_E_TOO_MANY_FILES", "MAPI_E_TOO_MANY_RECIPIENTS", "MAPI_E_ATTACHMENT_NOT_FOUND",
            "MAPI_E_ATTACHMENT_OPEN_FAILURE", "MAPI_E_ATTACHMENT_WRITE_FAILURE", "MAPI_E_UNKNOWN_RECIPIENT",
            "MAPI_E_BAD_RECIPTYPE", "MAPI_E_NO_MESSAGES", "MAPI_E_INVALID_MESSAGE", "MAPI_E_TEXT_TOO_LARGE",
            "MAPI_E_INVALID_SESSION", "MAPI_E_TYPE_NOT_SUPPORTED", "MAPI_E_AMBIGUOUS_RECIPIENT", "MAPI_E_MESSAGE_IN_USE",
            "MAPI_E_NETWORK_FAILURE", "MAPI_E_INVALID_EDITFIELDS", "MAPI_E_INVALID_RECIPS", "MAPI_E_NOT_SUPPORTED"
        };
        #endregion

        #region Private members
        private readonly List<string> attachments = new List<string>();
        #endregion

        #region Public methods
        /// <summary>
        /// Adds a file to the message.
        /// </summary>
        /// <param name="path">full path of the file</param>
        public void AddAttachment(string path)
        {
            attachments.Add(path);
        }

        /// <summary>
        /// Opens the mail client's compose window with the message.
        /// </summary>
        /// <param name="subject">subject</param>
        /// <param name="body">message text</param>
        /// <returns>the MAPI result (0)</returns>
        /// <exception cref="Exception">MAPISendMail did not succeed; the message names the MAPI error</exception>
        public int SendMailPopup(string subject, string body)
        {
            using (new StackTracer("MAPI.SendMailPopup", subject, attachments.Count))
            {
                var allocated = new List<IntPtr>();
                try
                {
                    int fileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
                    IntPtr files = attachments.Count == 0 ? IntPtr.Zero : Allocate(allocated, fileDescSize * attachments.Count);
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        var file = new MapiFileDesc
                        {
                            nPosition = uint.MaxValue,
                            lpszPathName = AllocateString(allocated, attachments[i]),
                            lpszFileName = AllocateString(allocated, Path.GetFileName(attachments[i]))
                        };
                        Marshal.StructureToPtr(file, new IntPtr(files.ToInt64() + i * fileDescSize), false);
                    }

                    var message = new MapiMessage
                    {
                        lpszSubject = AllocateString(allocated, subject),
                        lpszNoteText = AllocateString(allocated, body),
                        nFileCount = (uint)attachments.Count,
                        lpFiles = files
                    };

                    uint result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, ref message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                    if (result != 0)
                        throw new Exception(string.Format("MAPISendMail failed: {0} ({1})", result < errorNames.Length && errorNames[result] != null ? errorNames[result] : "MAPI error", result));
                    return (int)result;
                }
                finally
                {
                    allocated.ForEach(Marshal.FreeHGlobal);
                }
            }
        }
        #endregion

        #region Private methods
        private static IntPtr Allocate(List<IntPtr> allocated, int size)
        {
            IntPtr block = Marshal.AllocHGlobal(size);
            allocated.Add(block);
            return block;
        }

        /// <summary>
        /// Null-terminated UTF-8 copy of the text in unmanaged memory.
        /// </summary>
        private static IntPtr AllocateString(List<IntPtr> allocated, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes((text ?? string.Empty) + "\0");
            IntPtr block = Allocate(allocated, bytes.Length);
            Marshal.Copy(bytes, 0, block, bytes.Length);
            return block;
        }
        #endregion
    }
}
