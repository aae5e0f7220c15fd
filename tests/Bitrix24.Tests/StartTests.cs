using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using OutlookContactsParser;
using Xunit;

namespace Bitrix24.Tests
{
    [Collection("add-in")]
    public class StartTests
    {
        readonly AddInFixture fixture;

        public StartTests(AddInFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A search tagged with a contact's id, as the pane starts it for Иван Петров (id 1) over
        /// the mailbox's top-level mail folders but Deleted Items and Junk E-mail, fills that
        /// contact's mails and attachments, newest first. The reply sent to him is not found: its
        /// To holds his display name, not his address. The pane itself cannot be loaded under
        /// Mono (it holds the WPF view), so the search is started with the filter it builds.
        /// </summary>
        [Fact]
        public void ContactsSearchFillsItsMailsAndAttachments()
        {
            const string ivan = "ivan.petrov@romashka.example";
            fixture.Outlook.AdvancedSearch(@"'\\Mailbox\Inbox', '\\Mailbox\Sent Items'",
                "\"urn:schemas:httpmail:fromemail\" LIKE '%" + ivan + "%' OR \"urn:schemas:httpmail:displayto\" LIKE '%" + ivan + "%' OR \"urn:schemas:httpmail:displaycc\" LIKE '%" + ivan + "%'",
                true, "cid=1");

            var mails = fixture.AddIn.searchResults[1];
            Assert.Equal(new[] { "Счёт на оплату по договору № 14/26", "Спецификация к договору № 14/26" },
                mails.Select(m => m.Subject).ToArray());
            var attachment = Assert.Single(fixture.AddIn.attachResults[1]);
            Assert.Equal("Спецификация_14-26.pdf", attachment.FileName);
            Assert.Contains(mails, m => m.ItemId == attachment.MailID);
        }

        [Fact]
        public void OpeningAMailThatIsGoneDoesNothing()
        {
            Assert.Null(Record.Exception(() => new MailReference(fixture.AddIn) { ItemId = "deleted-" + Guid.NewGuid().ToString("N") }.Open.Execute(null)));
            Assert.Null(Record.Exception(() => new AttachmentReference(fixture.AddIn) { MailID = "deleted-" + Guid.NewGuid().ToString("N") }.Open.Execute(null)));
        }

        /// <summary>
        /// An extension registered without its type's key, or with a DefaultIcon key that has no
        /// value, has no icon.
        /// </summary>
        [Fact]
        public void IconOfAnIncompleteRegistrationIsNone()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                Registry.ClassesRoot.CreateSubKey(".a" + tag).SetValue("", "Missing." + tag);
                Registry.ClassesRoot.CreateSubKey(".b" + tag).SetValue("", "Blank." + tag);
                Registry.ClassesRoot.CreateSubKey("Blank." + tag + "\\DefaultIcon");

                Assert.Null(FileIcon.IconFromExtension("report.a" + tag));
                Assert.Null(FileIcon.IconFromExtension("report.b" + tag));
            }
            finally
            {
                foreach (string key in new[] { ".a" + tag, ".b" + tag, "Blank." + tag })
                    Registry.ClassesRoot.DeleteSubKeyTree(key, false);
            }
        }

        /// <summary>
        /// The example host starts an edition, which is refused its licence and finds the update,
        /// and shuts it down: the host's process then ends, so no thread of the add-in is left.
        /// </summary>
        [Theory]
        [InlineData("002")]
        [InlineData("001")]
        public void HostStartsAndStopsTheEdition(string edition)
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\"",
                Path.Combine(root, "stubs", "OutlookHost", "bin", "Debug", "net48", "OutlookHost.exe"),
                Path.Combine(root, edition + "_OutlookContactsParser", "bin", "Debug", "net48", "OutlookContactsParser.dll"),
                Path.Combine(root, "stubs", "OutlookHost", "mailbox.json")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            using (Process host = Process.Start(start))
            {
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(60000), output);
                Assert.Equal(0, host.ExitCode);
                Assert.Contains("Licence: Failure", output);
                Assert.Contains("Update: NotUpdated, version 1.10.0.0", output);
                Assert.Contains("Shut down", output);
            }
        }
    }
}
