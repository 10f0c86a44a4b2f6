/*
 * Sends one message through MAPIEmailSender twice, once without and once with the dialog flag, and
 * reads back the two text files it leaves in the Outbox folder under SettingsFileTests.StubRoot.
 * Each file lists recipients and attachments in the order they were added, then the subject, a
 * blank line and the body. An empty message is also sent and must return 0.
 */
using System.IO;
using System.Linq;
using Rallato.Shared.Nondb;
using Xunit;

namespace Rallato.Tests
{
    public class EmailTests
    {
        [Fact]
        public void MessagesReachTheOutboxDirectAndAsPopup()
        {
            string outbox = Path.Combine(SettingsFileTests.StubRoot, "Outbox");
            EmailData mail = new EmailData();
            mail.AddRecipientToName("a@example.com");
            mail.AddRecipientToName("b@example.com");
            mail.AddAttachmentFileName("/tmp/xray.png");
            mail.AddAttachmentFileName("/tmp/claim.pdf");
            mail.strSubject = "Claim";
            mail.message = "Attached.";

            // Files already in the outbox are counted and skipped, so only the two this test adds
            // are compared, ordered shortest path first.
            int before = Directory.Exists(outbox) ? Directory.GetFiles(outbox).Length : 0;
            Assert.Equal(0, MAPIEmailSender.SendEmail(mail, false));
            Assert.Equal(0, MAPIEmailSender.SendEmail(mail, true));
            string[] sent = Directory.GetFiles(outbox).OrderBy(f => f.Length).ThenBy(f => f).Skip(before).Select(File.ReadAllText).ToArray();
            Assert.Equal(2, sent.Length);
            string expected = "To: a@example.com\nTo: b@example.com\nAttachment: /tmp/xray.png\nAttachment: /tmp/claim.pdf\nSubject: Claim\n\nAttached.\n";
            Assert.Equal("Dialog: no\n" + expected, sent[0]);
            Assert.Equal("Dialog: yes\n" + expected, sent[1]);

            Assert.Equal(0, MAPIEmailSender.SendEmail(new EmailData(), false));
        }
    }
}
