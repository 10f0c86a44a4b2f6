/*
 * Collects the recipients, attachment file paths, subject and body of one email;
 * MAPIEmailSender.SendEmail reads these fields to build and send the message.
 */
using System;
using System.Collections.Generic;

namespace Rallato.Shared.Nondb
{
    public class EmailData
    {
        public List<string> strAttachmentFileNames;
        public List<string> strRecipientToNames;
        public string strSubject;
        public string message;

        /// <summary>
        /// Lists start empty and strings start as String.Empty, so a sender can iterate and read
        /// every field without null checks.
        /// </summary>
        public EmailData()
        {
            this.strAttachmentFileNames = new List<string>();
            this.strRecipientToNames = new List<string>();
            this.strSubject = String.Empty;
            this.message = String.Empty;
        }

        public void AddAttachmentFileName(string fileName)
        {
            this.strAttachmentFileNames.Add(fileName);
        }

        public void AddRecipientToName(string eMailAddress)
        {
            this.strRecipientToNames.Add(eMailAddress);
        }
    }

}
