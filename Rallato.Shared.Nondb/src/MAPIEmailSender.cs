/*
 * Copies an EmailData's recipients and attachments into a new MAPI object, then sends it either
 * through a popup or directly, as the caller chooses, and passes the MAPI result back unchanged.
 */
namespace Rallato.Shared.Nondb
{
    public class MAPIEmailSender
    {
        public static int SendEmail(EmailData emailData, bool popUp)
        {
            int result = 0;

            MAPI mapiObj = new MAPI();
            foreach (string s in emailData.strRecipientToNames)
            {
                mapiObj.AddRecipientTo(s);
            }
            foreach (string s in emailData.strAttachmentFileNames)
            {
                mapiObj.AddAttachment(s);
            }
            // True calls SendMailPopup and false calls SendMailDirect; both get the same subject
            // and body.
            if (popUp)
            {
                result = mapiObj.SendMailPopup(emailData.strSubject, emailData.message);
            }
            else
            {
                result = mapiObj.SendMailDirect(emailData.strSubject, emailData.message);
            }

            return result;
        }
    }
}
