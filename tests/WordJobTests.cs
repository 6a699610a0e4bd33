/*
 * Tests run the Word add-in end to end through an OfficeSession, which takes an application name,
 * an optional version and settings entries, writes source documents, queues dialog answers and
 * records dialogs, sent mail and the engine log. Each test starts the session on a document and
 * clicks a control or menu path by name. It then checks the resulting PDF's text, page sizes or
 * information with PdfPig, or checks captured native output. Answers are queued before the click
 * that raises their dialog, and NativeOutput is disposed before its Text is read.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using UglyToad.PdfPig;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>
    /// The Word add-in's jobs, through ConnectWord as the host loads it.
    /// </summary>
    public class WordJobTests
    {
        /// <summary>
        /// The summary test expects the three "#" lines as the PDF title, subject and author, while
        /// other tests look for the two body lines in the PDF text.
        /// </summary>
        private const string Offer = "#title: Offer 2027\n#subject: Prices\n#author: Ann Lee\nDear customer, here is our offer.\nSecond paragraph.\n";

        [Theory]
        [InlineData("OriginalFileFolder", "")]
        [InlineData("SpecificFolder", "specific")]
        [InlineData("RecentFolder", "recent")]
        public void CreatePdfWritesTheDocumentToTheFolderTheSettingsChoose(string folderType, string folder)
        {
            using (var office = new OfficeSession("word", "16", "TargetFolderType=" + folderType, "TargetSpecificFolder=" + Path.Combine(Path.GetTempPath(), "unused"), "TargetRecentFolder=" + Path.GetTempPath()))
            {
                // Path.Combine with the empty folder of the OriginalFileFolder case returns
                // office.Dir itself, which is where offer.docx is written, so the PDF is expected
                // next to its source.
                string target = Directory.CreateDirectory(Path.Combine(office.Dir, folder)).FullName;
                // Single() requires the session to hold exactly one settings file. The appended
                // entry repeats TargetSpecificFolder or TargetRecentFolder with the real target,
                // and the assertions expect it to win over the "unused" or temp value passed at
                // construction.
                File.AppendAllText(Directory.GetFiles(office.SettingsFolder).Single(), "Target" + (folder == "recent" ? "Recent" : "Specific") + "Folder=" + target + "\n");
                office.Start(office.Write("offer.docx", Offer));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Contains("Dear customer, here is our offer.", OfficeSession.PdfText(Path.Combine(target, "offer.pdf")));
                // Choosing the folder from settings must not raise any dialog.
                Assert.Empty(office.Dialogs);
            }
        }

        [Fact]
        public void CreatePdfAsksForTheFileNameWhenPromptIsOn()
        {
            using (var office = new OfficeSession("word", "16", "PromptForFilename=True"))
            {
                office.Start(office.Write("offer.docx", Offer));
                string chosen = Path.Combine(office.Dir, "chosen.pdf");
                // The queued path is what the file-name prompt returns, so the PDF is looked for
                // there and exactly one dialog is expected.
                office.Answer(chosen);

                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Contains("Dear customer", OfficeSession.PdfText(chosen));
                Assert.Single(office.Dialogs);
            }
        }

        [Fact]
        public void UnsavedDocumentIsSavedFirst()
        {
            using (var office = new OfficeSession("word"))
            {
                office.Start();
                // A document with a null path and only text counts as unsaved, so Create PDF has
                // to save it before converting.
                new OfficeModel.Word.Document(office.Host.Word, null, "Draft text");
                string saved = Path.Combine(office.Dir, "draft.docx");
                // The two answers are used in order: "OK" for the first dialog, then the save
                // path, which makes the dialog count 2.
                office.Answer("OK", saved);

                Assert.True(office.Host.Click("Button_CreatePDF"));
                // The session's save writes the document text as plain text, so a trimmed read has
                // to equal it exactly.
                Assert.Equal("Draft text", File.ReadAllText(saved).Trim());
                Assert.Contains("Draft text", OfficeSession.PdfText(Path.Combine(office.Dir, "draft.pdf")));
                Assert.Equal(2, office.Dialogs.Count);
            }
        }

        [Theory]
        [InlineData("Button_CreatePDFFromTextSelected")]
        [InlineData("ContextMenuTextCreatePDFFromSelectedText")]
        public void SelectedTextBecomesAPdfOfItsOwn(string control)
        {
            using (var office = new OfficeSession("word"))
            {
                office.Start(office.Write("offer.docx", Offer));
                Assert.True(office.Host.SelectText("Second paragraph."));

                Assert.True(office.Host.Click(control));
                // The PDF still takes the document's name, but it holds only the selection, so the
                // first paragraph must be absent.
                string text = OfficeSession.PdfText(Path.Combine(office.Dir, "offer.pdf"));
                Assert.Contains("Second paragraph.", text);
                Assert.DoesNotContain("Dear customer", text);
            }
        }

        [Fact]
        public void CreatePdfAndEmailHandsThePdfToTheMailClient()
        {
            using (var office = new OfficeSession("word"))
            using (var output = new NativeOutput())
            {
                office.Start(office.Write("mailme.docx", "Please find the contract."));
                Assert.True(office.Host.Click("Button_CreatePDFAndEmail"));
                // Disposing before the asserts ends the capture so that Text holds everything the
                // mail handoff printed.
                output.Dispose();

                Assert.Contains("mailme.pdf", output.Text);
                // Each sent mail is recorded as a folder, and the attached PDF is looked for
                // inside it.
                Assert.Contains("Please find the contract.", OfficeSession.PdfText(Path.Combine(office.SentMail.Single(), "mailme.pdf")));
            }
        }

        [Fact]
        public void WordCheckboxesChangeTheSettingsAndTheCreatorOptions()
        {
            using (var office = new OfficeSession("word"))
            {
                office.Start(office.Write("offer.docx", Offer));
                string log = office.EngineLog;
                Assert.True(office.Host.Check("Office_Settings_Links_CheckBox", false));
                Assert.True(office.Host.Check("Word_Settings_HeadingToBookmarks_CheckBox", false));
                // The cast reaches the live settings object, which shows that the checkboxes
                // changed settings and not only the ribbon state.
                var settings = (SettingsWord)((Welvitor.OfficeAddin.Net.Connect.ConnectBase)office.Host.Connect).AddinManager.SettingsCreatePDF;
                Assert.False(settings.ConvertLinks || settings.ConvertHeadingStylesToBookmarks);

                Assert.True(office.Host.Click("Button_CreatePDF"));
                // The log is read again after the click so that it covers the options the
                // conversion passed to the engine.
                log = office.EngineLog;
                Assert.Matches("PDFC_OPTIONS_LINKS = 0", log);
                Assert.Matches("PDFC_OPTIONS_BOOKMARKS = 0", log);
                Assert.DoesNotMatch("PDFC_OPTIONS_LINKS = -1", log);
            }
        }

        [Fact]
        public void DocumentSummaryReachesThePdfInformation()
        {
            using (var office = new OfficeSession("word", "16", "ConvertDocumentSummary=True"))
            {
                office.Start(office.Write("offer.docx", Offer));
                Assert.True(office.Host.Click("Button_CreatePDF"));

                using (var pdf = PdfDocument.Open(Path.Combine(office.Dir, "offer.pdf")))
                {
                    Assert.Equal("Offer 2027", pdf.Information.Title);
                    Assert.Equal("Prices", pdf.Information.Subject);
                    Assert.Equal("Ann Lee", pdf.Information.Author);
                }
            }
        }

        [Fact]
        public void CustomPaperSizesAreRegisteredAroundThePrintAndGiveEachSectionItsPages()
        {
            using (var office = new OfficeSession("word"))
            {
                // Each "#page:" line starts a section with its own paper size.
                office.Start(office.Write("label.docx", "#page: 100x150mm\nShipping label\n#page: 200x300mm\nPacking list\n"));
                string printed;
                using (var output = new NativeOutput())
                {
                    Assert.True(office.Host.Click("Button_CreatePDF"));
                    output.Dispose();
                    printed = output.Text;
                }

                // IndexOf gives -1 for a missing line. The chained check therefore needs the form
                // added before the success line and removed after it, and it passes the full
                // output as the failure message.
                int added = printed.IndexOf("Spooler: form 'CustomForm(1)_3x5' added");
                int printing = printed.IndexOf("Conversion state: Success");
                int removed = printed.IndexOf("Spooler: form 'CustomForm(1)_3x5' removed");
                Assert.True(added >= 0 && added < printing && printing < removed, printed);
                // Sizes are in PDF points, rounded by the "0" format, so 100x150 mm gives
                // 100/25.4*72 ≈ 283 by 425, and 200x300 mm gives 567 by 850.
                using (var pdf = PdfDocument.Open(Path.Combine(office.Dir, "label.pdf")))
                    Assert.Equal(new[] { "283x425 Shipping label", "567x850 Packing list" },
                        pdf.GetPages().Select(p => $"{p.Width:0}x{p.Height:0} {p.Text}"));
            }
        }

        [Fact]
        public void ClassicToolbarButtonsDoTheirJobs()
        {
            // Version "11" makes the host offer classic menu and toolbar paths, which are
            // addressed with "/".
            using (var office = new OfficeSession("word", "11"))
            {
                office.Start(office.Write("offer.docx", Offer));
                Assert.True(office.Host.Menu("Welvitor PDF/Create PDF"));
                Assert.True(File.Exists(Path.Combine(office.Dir, "offer.pdf")));

                office.Answer("Cancel");
                Assert.True(office.Host.Menu("Menu Bar/Welvitor/Create Secure PDF"));
                // Only the secure-PDF dialog was raised so far, and its recorded entry should
                // carry the queued "Cancel".
                Assert.Contains("Cancel", office.Dialogs.Single());

                office.Answer("Cancel");
                Assert.True(office.Host.Menu("Welvitor PDF/Settings..."));
                // Dialogs accumulates over the whole test, so the cancelled settings dialog brings
                // the count to 2, since the plain Create PDF raised none.
                Assert.Equal(2, office.Dialogs.Count);
            }
        }
    }
}
