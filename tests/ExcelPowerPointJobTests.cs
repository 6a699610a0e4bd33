/*
 * Starts Excel or PowerPoint in the host through OfficeSession, clicks, checks and picks ribbon
 * and menu controls the way a user would, then checks the resulting PDFs, engine log lines,
 * dialogs, sent mail and settings. Documents are text files in which "#sheet:" lines begin Excel
 * sheets and "---" lines separate PowerPoint slides, as in Budget and Talk. Each test disposes its
 * session at the end of its using block.
 */
using System.IO;
using System.Linq;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using UglyToad.PdfPig;
using Welvitor.OfficeAddin.Net.Connect;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>
    /// The Excel and PowerPoint add-ins' jobs, through ConnectExcel and ConnectPowerPoint as the host loads them.
    /// </summary>
    public class ExcelPowerPointJobTests
    {
        /// <summary>
        /// A workbook titled Budget with two sheets, Income and Costs.
        /// </summary>
        private const string Budget = "#title: Budget\n#sheet: Income\nSales 100\n#sheet: Costs\nRent 40\n";
        /// <summary>
        /// Two slides, Welcome and Agenda; the layout test adds a third.
        /// </summary>
        private const string Talk = "#title: Talk\nWelcome\n---\nAgenda\n";

        /// <summary>
        /// Reaches the settings of the loaded add-in through the host's connect object, cast to
        /// ConnectBase, so a test can read what the ribbon controls changed.
        /// </summary>
        private static SettingsCreatePDF Settings(OfficeSession office) => ((ConnectBase)office.Host.Connect).AddinManager.SettingsCreatePDF;

        /// <summary>
        /// Only South and East are selected, and South is the active sheet because it comes first.
        /// With include 0 only South is printed, with 1 all three sheets are printed, and with 2
        /// the two selected sheets are printed.
        /// </summary>
        [Theory]
        [InlineData(0, "South"), InlineData(1, "North South East"), InlineData(2, "South East")]
        public void ExcelIncludeChoicePicksTheSheetsPrinted(int include, string printed)
        {
            using (var office = new OfficeSession("excel"))
            {
                office.Start(office.Write("regions.xlsx", "#sheet: North\nN 1\n#sheet: South\nS 2\n#sheet: East\nE 3\n"));
                Assert.True(office.Host.SelectSheets("South", "East"));
                Assert.True(office.Host.Pick("Excel_Settings_Include_ComboBox", include));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                string text = OfficeSession.PdfText(Path.Combine(office.Dir, "regions.pdf"));
                // Filtering the fixed order North, South, East by Contains makes the expected
                // string independent of where the names appear in the text; for example, include 2
                // gives "South East".
                Assert.Equal(printed, string.Join(" ", new[] { "North", "South", "East" }.Where(text.Contains)));
            }
        }

        [Fact]
        public void UnsavedWorkbookIsSavedFirst()
        {
            using (var office = new OfficeSession("excel"))
            {
                office.Start();
                // Adds a workbook holding "Totals 7" to the running Excel without saving it, so
                // the click must save it before the PDF can be made.
                new OfficeModel.Excel.Workbook(office.Host.Excel, null, "Totals 7");
                // These are the replies to the dialogs the click raises: OK, then the path to save
                // under. The PDF is then expected beside that path as totals.pdf.
                office.Answer("OK", Path.Combine(office.Dir, "totals.xlsx"));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Contains("Totals 7", OfficeSession.PdfText(Path.Combine(office.Dir, "totals.pdf")));
                // The count matches the two answers given above.
                Assert.Equal(2, office.Dialogs.Count);
            }
        }

        [Theory]
        [InlineData("excel", "budget.xlsx", Budget, "Sales 100")]
        [InlineData("powerpoint", "talk.pptx", Talk, "Agenda")]
        public void CreatePdfAndEmailHandsThePdfToTheMailClient(string program, string file, string text, string expected)
        {
            using (var office = new OfficeSession(program))
            {
                office.Start(office.Write(file, text));
                using (new NativeOutput())
                    Assert.True(office.Host.Click("Button_CreatePDFAndEmail"));

                // Single requires exactly one sent mail. Its entry is a folder that must hold a
                // PDF named after the document with a .pdf extension.
                Assert.Contains(expected, OfficeSession.PdfText(Path.Combine(office.SentMail.Single(), Path.ChangeExtension(file, ".pdf"))));
            }
        }

        [Fact]
        public void ExcelCheckboxesChangeTheSettingsAndTheCreatorOptions()
        {
            using (var office = new OfficeSession("excel"))
            {
                office.Start(office.Write("budget.xlsx", Budget));
                string log = office.EngineLog;
                Assert.True(office.Host.Check("Office_Settings_Links_CheckBox", false));
                Assert.True(office.Host.Check("Excel_Settings_SheetsToBookmarks_CheckBox", false));
                var settings = (SettingsExcel)Settings(office);
                // The OR is false only when both flags are false, so unchecking the two boxes must
                // clear both settings.
                Assert.False(settings.ConvertLinks || settings.ConvertSheetsToBookmarks);

                Assert.True(office.Host.Click("Button_CreatePDF"));
                // The engine log records the options passed to the creator, and an unchecked box
                // shows as 0.
                Assert.Contains("PDFC_OPTIONS_LINKS = 0", office.EngineLog);
                Assert.Contains("PDFC_OPTIONS_BOOKMARKS = 0", office.EngineLog);
            }
        }

        [Theory]
        [InlineData(0, 3), InlineData(1, 2), InlineData(2, 1), InlineData(3, 3)]
        public void PowerPointCreatePdfWithLayoutAndCheckboxes(int layout, int pages)
        {
            using (var office = new OfficeSession("powerpoint"))
            {
                office.Start(office.Write("talk.pptx", Talk + "---\nQuestions\n"));
                string log = office.EngineLog;
                Assert.True(office.Host.Pick("PowerPoint_Settings_Layout_ComboBox", layout));
                Assert.True(office.Host.Check("PowerPoint_Settings_FrameSlides_CheckBox", true));
                Assert.True(office.Host.Check("PowerPoint_Settings_AddBookmarks_CheckBox", false));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                log = office.EngineLog;
                // A checked box is logged as -1.
                Assert.Contains("PDFC_OPTIONS_PPT_FRAMESLIDES = -1", log);
                Assert.Contains("PDFC_OPTIONS_BOOKMARKS = 0", log);
                string text = OfficeSession.PdfText(Path.Combine(office.Dir, "talk.pdf"));
                // Whatever the layout, Welcome must come before Agenda in the text. The text
                // itself is the failure message.
                Assert.True(text.IndexOf("Welcome") < text.IndexOf("Agenda"), text);
                using (var pdf = PdfDocument.Open(Path.Combine(office.Dir, "talk.pdf")))
                    Assert.Equal(pages, pdf.NumberOfPages);
            }
        }

        [Fact]
        public void ExcelPreProcessInfoWritesTheXml()
        {
            using (var office = new OfficeSession("excel"))
            {
                office.Start(office.Write("budget.xlsx", Budget));
                string xml = Path.Combine(office.Dir, "pre.xml");
                string options = office.Write("options.ini", "PDFC_OPTIONS_EXCEL_PRINT_SHEETS=1\n");

                // Calls GeneratePreProcessInfo on the add-in's automation object with the XML path
                // and the option file; the test expects 0 as a long.
                Assert.Equal(0L, office.Host.Call("GeneratePreProcessInfo", xml, options));
                Assert.Contains("PDFC_OPTIONS_EXCEL_PRINT_SHEETS", File.ReadAllText(xml));
                // Besides the option key, the XML must name Excel.
                Assert.Contains("Excel", File.ReadAllText(xml));
            }
        }

        [Theory]
        [InlineData("excel", "budget.xlsx", Budget, "Worksheet Menu Bar")]
        [InlineData("powerpoint", "talk.pptx", Talk, "Menu Bar")]
        public void ClassicToolbarAndMenuButtonsDoTheirJobs(string program, string file, string text, string menuBar)
        {
            // Version 11 plays Office 2003, which has no ribbon, so the add-in's jobs are reached
            // through command-bar buttons instead.
            using (var office = new OfficeSession(program, "11"))
            {
                office.Start(office.Write(file, text));
                // "Welvitor PDF/Create PDF" names a toolbar button, while the longer paths below
                // go through the menu bar's Welvitor menu.
                Assert.True(office.Host.Menu("Welvitor PDF/Create PDF"));
                Assert.True(File.Exists(Path.Combine(office.Dir, Path.ChangeExtension(file, ".pdf"))));

                // Cancel answers the dialogs opened by the next two menu clicks, and two dialogs
                // are counted afterwards.
                office.Answer("Cancel", "Cancel");
                Assert.True(office.Host.Menu(menuBar + "/Welvitor/Create Secure PDF"));
                Assert.True(office.Host.Menu(menuBar + "/Welvitor/Settings..."));
                Assert.Equal(2, office.Dialogs.Count);

                using (new NativeOutput())
                    Assert.True(office.Host.Menu("Welvitor PDF/Create PDF and E-mail"));
                Assert.True(File.Exists(Path.Combine(office.SentMail.Single(), Path.ChangeExtension(file, ".pdf"))));
                // After the classic menu jobs, the settings take their data from the active
                // document.
                Assert.Equal(PDFDataSource.ActiveDocument, Settings(office).PDFDataSource);
            }
        }
    }
}
