/*
 * Drives the Outlook add-in's jobs on a folder of .eml files opened at start, with every PDF
 * written to an "out" folder under the session directory. Tests select items by their position in
 * the folder (1 is the plain-text mail, 2 is the HTML one) and click ribbon ids, context menus or
 * classic menu paths. Questions and file dialogs are answered from the session's queue and
 * recorded in Dialogs, so dialog counts show which prompts appeared. Each assertion on the output
 * folder compares file names sorted by name.
 */
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>
    /// The Outlook add-in's jobs, through ConnectOutlook as the host loads it, on a folder of .eml mails.
    /// </summary>
    public class OutlookJobTests
    {
        /// <summary>
        /// Adds a specific-folder target to the caller's settings, then points it at the "out"
        /// folder by appending to the INI once that folder exists.
        /// </summary>
        private static OfficeSession Outlook(string version = "16", params string[] settings)
        {
            var office = new OfficeSession("outlook", version, new[] { "TargetFolderType=SpecificFolder" }.Concat(settings).ToArray());
            string output = Directory.CreateDirectory(Path.Combine(office.Dir, "out")).FullName;
            // The settings folder holds only the INI the session constructor wrote, so Single
            // finds it; WriteAllLines ended that file with a newline, so the appended key starts
            // on its own line.
            File.AppendAllText(Directory.GetFiles(office.SettingsFolder).Single(), "TargetSpecificFolder=" + output + "\n");
            office.Write("mail/numbers.eml", "From: Ann Lee <ann@example.com>\nTo: bob@example.com\nSubject: Quarterly numbers\nDate: Tue, 15 Dec 2026 10:00:00 +0000\n\nHi Bob,\nthe numbers are attached.\n");
            // The HTML mail refers to logo.png by cid, and the folder named after this mail holds
            // its files: the tests below expect prices.txt to count as an attachment and the logo
            // to be skipped as inline.
            office.Write("mail/offer.eml", "From: Carl Diaz <carl@example.com>\nTo: bob@example.com\nSubject: Offer\nDate: Wed, 16 Dec 2026 11:00:00 +0000\nContent-Type: text/html\n\n<html><body><p>Our <b>offer</b> is attached.</p><img src=\"cid:logo.png\"></body></html>\n");
            office.Write("mail/offer/prices.txt", "Price list: 10 EUR\n");
            office.Write("mail/offer/logo.png", "PNG");
            // Opens the mail folder as the explorer's current folder before the add-in starts, so
            // the numbered selections below refer to these two mails.
            return office.Start(Path.Combine(office.Dir, "mail"));
        }

        private static string Out(OfficeSession office, string name) => Path.Combine(office.Dir, "out", name);

        /// <summary>
        /// Sorting by name makes the array comparisons independent of the order in which the job
        /// wrote its files.
        /// </summary>
        private static string[] OutFiles(OfficeSession office) => Directory.GetFiles(Path.Combine(office.Dir, "out")).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [Fact]
        public void SelectedMailsBecomeOnePdfEachWithTheMailEmbedded()
        {
            using (var office = Outlook())
            {
                Assert.True(office.Host.Select(1, 2));
                Assert.True(office.Host.Check("Outlook_Settings_Attachments_CheckBox", true));
                // With the attachments option checked, each mail becomes its own PDF, named after
                // the sender's display name and the subject joined by an underscore.
                Assert.True(office.Host.Click("Button_CreatePDFFromEmail"));

                Assert.Equal(new[] { "Ann Lee_Quarterly numbers.pdf", "Carl Diaz_Offer.pdf" }, OutFiles(office));
                using (var pdf = PdfDocument.Open(Out(office, "Carl Diaz_Offer.pdf")))
                {
                    Assert.Contains("Our offer is attached.", pdf.GetPage(1).Text);
                    Assert.StartsWith("E-mail received on", pdf.Information.Title);
                    Assert.Contains("carl@example.com", pdf.Information.Title);
                    Assert.Equal("Offer", pdf.Information.Subject);
                    Assert.True(pdf.Advanced.TryGetEmbeddedFiles(out var files));
                    // The embedded file is the mail source, so its attachment appears there
                    // base64-encoded; the test therefore compares against the base64 of the
                    // attachment's text instead of the plain text.
                    string mail = System.Text.Encoding.UTF8.GetString(files.Single().Bytes.ToArray());
                    Assert.Contains("Subject: Offer", mail);
                    Assert.Contains(System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Price list: 10 EUR\n")), mail);
                }
            }
        }

        [Fact]
        public void SelectedMailsMergeIntoOnePdf()
        {
            using (var office = Outlook())
            {
                Assert.True(office.Host.Select(1, 2));
                // Choosing the second entry (index 1) of the e-mails-to box makes the job produce
                // a single PDF, with one page per mail in selection order.
                Assert.True(office.Host.Pick("Outlook_Settings_EmailsTo_ComboBox", 1));
                Assert.True(office.Host.Click("Button_CreatePDFFromEmail"));

                using (var pdf = PdfDocument.Open(Out(office, OutFiles(office).Single())))
                {
                    Assert.Equal(2, pdf.NumberOfPages);
                    Assert.Contains("the numbers are attached.", pdf.GetPage(1).Text);
                    Assert.Contains("Our offer is attached.", pdf.GetPage(2).Text);
                }
            }
        }

        [Fact]
        public void SelectedMailsGatherIntoAPortfolioButOneMailStaysOnePdf()
        {
            using (var office = Outlook())
            {
                Assert.True(office.Host.Select(1, 2));
                // Choosing index 2 gathers the per-mail PDFs into one PDF whose embedded files
                // keep the names they would have had as separate PDFs.
                Assert.True(office.Host.Pick("Outlook_Settings_EmailsTo_ComboBox", 2));
                Assert.True(office.Host.Click("Button_CreatePDFFromEmail"));
                using (var pdf = PdfDocument.Open(Out(office, OutFiles(office).Single())))
                {
                    Assert.True(pdf.Advanced.TryGetEmbeddedFiles(out var files));
                    Assert.Equal(new[] { "Ann Lee_Quarterly numbers.pdf", "Carl Diaz_Offer.pdf" }, files.Select(f => f.Name).OrderBy(n => n));
                }

                // Deleting the portfolio leaves the folder empty, so the single-mail run can be
                // checked on its own file.
                File.Delete(Out(office, OutFiles(office).Single()));
                Assert.True(office.Host.Select(2));
                // With only one mail selected the combining choice is disabled, and the result is
                // a plain PDF with nothing embedded.
                Assert.False(office.Host.Enabled("Outlook_Settings_EmailsTo_ComboBox"));
                Assert.True(office.Host.Click("Button_CreatePDFFromEmail"));
                using (var pdf = PdfDocument.Open(Out(office, "Carl Diaz_Offer.pdf")))
                    Assert.False(pdf.Advanced.TryGetEmbeddedFiles(out _));
            }
        }

        [Fact]
        public void FolderConvertsAfterTheQuestion()
        {
            using (var office = Outlook())
            {
                Assert.True(office.Host.Select(1));
                // The folder job asks first: "No" converts nothing, and "Yes" converts every mail
                // in the folder.
                office.Answer("No");
                Assert.True(office.Host.Click("ContextMenuFolderCreatePDFFromFolder"));
                Assert.Empty(OutFiles(office));

                office.Answer("Yes");
                Assert.True(office.Host.Click("ContextMenuFolderCreatePDFFromFolder"));
                Assert.Equal(2, OutFiles(office).Length);
                // Dialogs[1] is the second question, and its text contains the count of mails in
                // the folder.
                Assert.Contains("2", office.Dialogs[1]);

                office.Host.Outlook.OpenFolder(Directory.CreateDirectory(Path.Combine(office.Dir, "empty")).FullName);
                // An empty folder gets no question: the answer queue is empty, so any dialog would
                // have been recorded, and the count stays at 2.
                Assert.True(office.Host.Click("ContextMenuFolderCreatePDFFromFolder"));
                Assert.Equal(2, office.Dialogs.Count);
            }
        }

        [Fact]
        public void SelectedTextOfTheOpenMailBecomesAPdf()
        {
            using (var office = Outlook())
            {
                Assert.True(office.Host.OpenItem(2));
                Assert.True(office.Host.SelectText("is attached"));
                Assert.True(office.Host.Click("Button_CreatePDFFromTextSelected"));
                // Only the selected words reach the PDF, so text outside the selection in the same
                // paragraph is absent.
                string offer = OfficeSession.PdfText(Out(office, "Carl Diaz_Offer.pdf"));
                Assert.Contains("is attached", offer);
                Assert.DoesNotContain("Our", offer);

                // Closing the inspector and opening the other mail leaves the selected-text button
                // disabled until new text is selected.
                Assert.True(office.Host.Raise("InspectorClose"));
                Assert.True(office.Host.OpenItem(1));
                Assert.False(office.Host.Enabled("Button_CreatePDFFromTextSelected"));
                Assert.True(office.Host.SelectText("the numbers"));
                Assert.True(office.Host.Enabled("Button_CreatePDFFromTextSelected"));

                Assert.True(office.Host.Click("Button_CreatePDFFromTextSelected"));
                string text = OfficeSession.PdfText(Out(office, "Ann Lee_Quarterly numbers.pdf"));
                Assert.Contains("the numbers", text);
                Assert.DoesNotContain("Hi Bob", text);
            }
        }

        [Fact]
        public void AttachmentsOfSelectedMailsSkipInlineOnes()
        {
            using (var office = Outlook())
            {
                Assert.True(office.Host.Select(1, 2));
                // Both mails are selected, but only the HTML mail has files, and its
                // cid-referenced logo is treated as inline, so a single PDF results.
                Assert.True(office.Host.Click("Button_CreatePDFFromAttachments"));

                Assert.Equal(new[] { "prices.pdf" }, OutFiles(office));
                Assert.Contains("Price list: 10 EUR", OfficeSession.PdfText(Out(office, "prices.pdf")));
            }
        }

        [Fact]
        public void AttachmentContextMenuConvertsTheChosenAttachments()
        {
            using (var office = Outlook())
            {
                Assert.True(office.Host.Select(2));
                // Only the attachments picked in the attachment list are converted, not every
                // attachment of the selected mail.
                Assert.True(office.Host.SelectAttachments("prices.txt"));
                Assert.True(office.Host.Click("ContextMenuAttachmentsCreatePDFFromAttachments"));

                Assert.Equal(new[] { "prices.pdf" }, OutFiles(office));
            }
        }

        [Fact]
        public void AttachFileAsPdfAttachesTheConvertedFilesToTheMailBeingWritten()
        {
            using (var office = Outlook())
            {
                // The X-Unsent header marks this mail as a draft being written. Reopening the
                // folder picks it up as item 1, since it sorts before the other mails.
                office.Write("mail/draft.eml", "X-Unsent: 1\nTo: dana@example.com\nSubject: Contract\n\nSee attachment.\n");
                office.Host.Outlook.OpenFolder(Path.Combine(office.Dir, "mail"));
                // The attach-as-PDF button stays hidden until a draft is open in an inspector.
                Assert.False(office.Host.Visible("Button_AttachFileAsPDF"));
                Assert.True(office.Host.OpenItem(1));
                Assert.True(office.Host.Visible("Button_AttachFileAsPDF"));
                // Write returns a full path, which contains "/", so the session types it into the
                // Open dialog's file name box. The PDF takes the name with only the last extension
                // replaced, giving contract.v2.pdf.
                office.Answer(office.Write("contract.v2.txt", "Terms and conditions"));

                Assert.True(office.Host.Click("Button_AttachFileAsPDF"));
                var draft = (OfficeModel.Outlook.MailItem)office.Host.Outlook.ActiveInspector.CurrentItem;
                Assert.Contains("contract.v2.pdf", draft.Attachments.List.Select(a => a.FileName));

                // a file with nothing to print gives its message and no attachment
                office.Answer(office.Write("blank.txt", ""));
                Assert.True(office.Host.Click("Button_AttachFileAsPDF"));
                // Three dialogs are recorded: the first Open dialog, the second Open dialog, and
                // the nothing-to-print message that followed it.
                Assert.Equal(3, office.Dialogs.Count);
                Assert.Contains(Strings.Msg_Error_Creation_NothingToPrint, office.Dialogs[2]);
                Assert.DoesNotContain("blank.pdf", draft.Attachments.List.Select(a => a.FileName));
            }
        }

        [Fact]
        public void ClassicContextMenusDoTheJobs()
        {
            // Version "12" has no ribbon here, so the jobs are reached through the item and folder
            // context menus by their labels.
            using (var office = Outlook("12"))
            {
                Assert.True(office.Host.Select(2));
                Assert.True(office.Host.ContextMenu("item"));
                Assert.True(office.Host.Menu("Create PDF From E-mail"));
                Assert.True(office.Host.Menu("Create PDF From Attachments"));
                Assert.True(office.Host.CloseContextMenu());
                // The item menu runs both jobs on the HTML mail, producing its PDF and the PDF of
                // its text attachment.
                Assert.Equal(new[] { "Carl Diaz_Offer.pdf", "prices.pdf" }, OutFiles(office));

                office.Answer("Yes");
                Assert.True(office.Host.ContextMenu("folder"));
                Assert.True(office.Host.Menu("Create PDF From Folder"));
                Assert.Contains("Ann Lee_Quarterly numbers.pdf", OutFiles(office));
            }
        }

        [Fact]
        public void ClassicExplorerAndInspectorBarsDoTheJobs()
        {
            // Version "11" uses the classic command bars: the explorer bar acts on the selection,
            // and the inspector bar acts on the open mail.
            using (var office = Outlook("11"))
            {
                Assert.True(office.Host.Select(1));
                Assert.True(office.Host.Menu("Welvitor PDF/From Selected E-mails"));
                Assert.Equal(new[] { "Ann Lee_Quarterly numbers.pdf" }, OutFiles(office));

                Assert.True(office.Host.OpenItem(2));
                Assert.True(office.Host.Menu("Welvitor PDF/Create PDF From Attachments"));
                Assert.Contains("prices.pdf", OutFiles(office));

                office.Answer("OK");
                // Nothing is selected in the open mail, so the job only shows its hint, answered
                // with OK, and the file count stays at 2.
                Assert.True(office.Host.Menu("Welvitor PDF/From Selected Text"));
                Assert.Contains("Select text", office.Dialogs.Single());
                Assert.Equal(2, OutFiles(office).Length);
            }
        }

        [Fact]
        public void OpenDocumentSavesTheItemAsHtmlWithItsAttachments()
        {
            using (var office = Outlook())
            {
                // The copy and the "offer" folder beside it reproduce the layout the HTML mail
                // uses for its attachments.
                string copy = office.Write("in/offer.eml", File.ReadAllText(Path.Combine(office.Dir, "mail/offer.eml")));
                office.Write("in/offer/prices.txt", "Price list: 10 EUR\n");
                string attachments = Directory.CreateDirectory(Path.Combine(office.Dir, "attachments")).FullName;

                // The first element of the returned array is the path of the HTML file written for
                // the mail. The rest are names of attachments copied into the folder given as the
                // second argument.
                var result = (string[])office.Host.Call("OpenDocument", (object)new[] { copy, attachments });
                Assert.Contains("Our <b>offer</b> is attached.", File.ReadAllText(result[0]));
                Assert.Equal("prices.txt", result[1]);
                Assert.True(File.Exists(Path.Combine(attachments, "prices.txt")));
            }
        }
    }
}
