/*
 * Drives the Word and Outlook PDF creators on small text and HTML files written to a fresh
 * temporary folder, then reads the PDFs back with PdfPig to check their text, document
 * information, page count and embedded files, along with the pre-process XML. xUnit builds a new
 * instance of the class for each test, so every test gets its own folder from the field
 * initializer, and Dispose deletes that folder. Test parallelization is switched off for the whole
 * assembly, so these tests run one after another.
 */
using System;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Enums.Creator;
using Welvitor.PdfCreator.Outlook;
using Welvitor.PdfCreator.Word;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welvitor.Tests
{
    /// <summary>
    /// The creators of part 002 as the add-in's managers drive them, against the engine stand-in.
    /// </summary>
    public class CreatorTests : IDisposable
    {
        /// <summary>
        /// The GUID formatted with "N" is 32 hex digits without hyphens, which makes the folder
        /// name unique for each test instance; only the full path of the created folder is kept.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wt_" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// The delete is recursive, so the source files and PDFs a test wrote go with the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// Writes the text into the test folder, replacing any file of that name, and returns the
        /// full path so it can be handed straight to Create.
        /// </summary>
        private string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void TextFileBecomesPdfWithTextAndDocumentInformation()
        {
            string pdf = Path.Combine(dir, "out.pdf");
            // Overwrite lets the creator replace an existing target, and the title and author set
            // here are what the assertions below read back from the PDF's information.
            using (var creator = new LanviTiaWordCreator { TargetPath = pdf, DocumentTitle = "Quarterly report", DocumentAuthor = "Ann Lee", TargetFileAction = FileActionType.Overwrite })
                Assert.Equal(CreationResult.Success, creator.Create(Write("report.txt", "Revenue grew by nine percent.")));

            Assert.Contains("Revenue grew by nine percent.", OfficeSession.PdfText(pdf));
            using (var doc = PdfDocument.Open(pdf))
            {
                Assert.Equal("Quarterly report", doc.Information.Title);
                Assert.Equal("Ann Lee", doc.Information.Author);
            }
        }

        [Fact]
        public void HtmlFilePrintsWithoutTagsAndAppendEndAddsPages()
        {
            string pdf = Path.Combine(dir, "mail.pdf");
            using (var creator = new LanviTiaOutlookCreator { TargetPath = pdf, TargetFileAction = FileActionType.Overwrite })
                Assert.Equal(CreationResult.Success, creator.Create(Write("a.html", "<html><body><p>First <b>mail</b></p></body></html>")));
            // The second creator targets the same PDF with Append_End, so its page follows the
            // first one: page 1 must come from the HTML file and page 2 from the text file.
            using (var creator = new LanviTiaOutlookCreator { TargetPath = pdf, TargetFileAction = FileActionType.Append_End })
                Assert.Equal(CreationResult.Success, creator.Create(Write("b.txt", "Second mail")));

            using (var doc = PdfDocument.Open(pdf))
            {
                Assert.Equal(2, doc.NumberOfPages);
                // Double spaces are collapsed before the check, so the spacing the extractor
                // produces around the bold run does not matter.
                Assert.Contains("First mail", doc.GetPage(1).Text.Replace("  ", " "));
                // Only the text of the HTML may reach the page, never its markup.
                Assert.DoesNotContain("<b>", doc.GetPage(1).Text);
                Assert.Contains("Second mail", doc.GetPage(2).Text);
            }
        }

        [Fact]
        public void PortfolioGathersEachPdf()
        {
            string portfolio = Path.Combine(dir, "package.pdf");
            foreach (var name in new[] { "one", "two" })
            {
                // Each creator writes its own PDF but both share one PortfolioTargetPath, so the
                // portfolio should end up holding one embedded file for each PDF, named after it.
                using (var creator = new LanviTiaOutlookCreator { TargetPath = Path.Combine(dir, name + ".pdf"), PortfolioTargetPath = portfolio, TargetFileAction = FileActionType.Overwrite })
                    Assert.Equal(CreationResult.Success, creator.Create(Write(name + ".txt", "Item " + name)));
            }

            using (var doc = PdfDocument.Open(portfolio))
            {
                Assert.True(doc.Advanced.TryGetEmbeddedFiles(out var files));
                // The names are sorted before comparing, so the order in which the portfolio
                // stores them does not matter.
                Assert.Equal(new[] { "one.pdf", "two.pdf" }, files.Select(f => f.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void MissingSourceGivesFailingResultWithoutPdf()
        {
            string pdf = Path.Combine(dir, "none.pdf");
            // The source path does not exist and no TargetFileAction is set.
            using (var creator = new LanviTiaWordCreator { TargetPath = pdf })
                Assert.NotEqual(CreationResult.Success, creator.Create(Path.Combine(dir, "missing.doc")));
            // A failed creation must leave no target file behind.
            Assert.False(File.Exists(pdf));
        }

        [Fact]
        public void WordPreProcessWritesXmlWithOptionFileValues()
        {
            // The option file holds a single KEY=value line ending with a newline.
            string options = Write("options.ini", "PDFC_OPTIONS_TITLE=From option file\n");
            string xml = Path.Combine(dir, "pre.xml");
            using (var creator = new LanviTiaWordCreator { TargetPath = Path.Combine(dir, "pre.pdf") })
            {
                // The result of this Create is not checked; the test only needs the option file
                // load and the pre-process call that follow to report EngineState.Success.
                creator.Create(Write("doc.txt", "Heading"));
                Assert.Equal(EngineState.Success, creator.PDFCreatorLoadOptionFile(options));
                Assert.Equal(EngineState.Success, creator.PDFCreatorCreatePreProcessWordDocument(xml));
            }

            // The XML must carry the title value that was read from the option file.
            Assert.Contains("From option file", File.ReadAllText(xml));
        }
    }
}
