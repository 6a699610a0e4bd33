using System.IO;
using System.Linq;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Connect;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>
    /// The Excel and PowerPoint add-ins' jobs, through ConnectExcel and ConnectPowerPoint as the host loads them.
    /// </summary>
    public class ExcelPowerPointJobTests
    {
        private const string Budget = "#title: Budget\n#sheet: Income\nSales 100\n#sheet: Costs\nRent 40\n";
        private const string Talk = "#title: Talk\nWelcome\n---\nAgenda\n";

        private static SettingsCreatePDF Settings(OfficeSession office) => ((ConnectBase)office.Host.Connect).AddinManager.SettingsCreatePDF;

        [Theory]
        [InlineData(0), InlineData(1), InlineData(2)]
        public void ExcelIncludeChoiceReachesTheCreator(int include)
        {
            using (var office = new OfficeSession("excel"))
            {
                office.Start(office.Write("budget.xlsx", Budget));
                string log = office.EngineLog;
                Assert.True(office.Host.Pick("Excel_Settings_Include_ComboBox", include));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Contains("PDFC_OPTIONS_EXCEL_PRINT_SHEETS = " + include, office.EngineLog);
                string text = OfficeSession.PdfText(Path.Combine(office.Dir, "budget.pdf"));
                Assert.Contains("Sales 100", text);
            }
        }

        [Fact]
        public void UnsavedWorkbookIsSavedFirst()
        {
            using (var office = new OfficeSession("excel"))
            {
                office.Start();
                new OfficeModel.Excel.Workbook(office.Host.Excel, null, "Totals 7");
                office.Answer("OK", Path.Combine(office.Dir, "totals.xlsx"));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Contains("Totals 7", OfficeSession.PdfText(Path.Combine(office.Dir, "totals.pdf")));
                Assert.Equal(2, office.Dialogs.Count);
            }
        }

        [Theory]
        [InlineData("excel", "budget.xlsx", Budget, "Rent 40")]
        [InlineData("powerpoint", "talk.pptx", Talk, "Agenda")]
        public void CreatePdfAndEmailHandsThePdfToTheMailClient(string program, string file, string text, string expected)
        {
            using (var office = new OfficeSession(program))
            {
                office.Start(office.Write(file, text));
                using (new NativeOutput())
                    Assert.True(office.Host.Click("Button_CreatePDFAndEmail"));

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
                Assert.False(settings.ConvertLinks || settings.ConvertSheetsToBookmarks);

                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Contains("PDFC_OPTIONS_LINKS = 0", office.EngineLog);
                Assert.Contains("PDFC_OPTIONS_BOOKMARKS = 0", office.EngineLog);
            }
        }

        [Fact]
        public void PowerPointCreatePdfWithLayoutAndCheckboxes()
        {
            using (var office = new OfficeSession("powerpoint"))
            {
                office.Start(office.Write("talk.pptx", Talk));
                string log = office.EngineLog;
                Assert.True(office.Host.Pick("PowerPoint_Settings_Layout_ComboBox", 3));
                Assert.True(office.Host.Check("PowerPoint_Settings_FrameSlides_CheckBox", true));
                Assert.True(office.Host.Check("PowerPoint_Settings_AddBookmarks_CheckBox", false));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                log = office.EngineLog;
                Assert.Contains("PDFC_OPTIONS_PPT_LAYOUT = 3", log);
                Assert.Contains("PDFC_OPTIONS_PPT_FRAMESLIDES = -1", log);
                Assert.Contains("PDFC_OPTIONS_BOOKMARKS = 0", log);
                string text = OfficeSession.PdfText(Path.Combine(office.Dir, "talk.pdf"));
                Assert.True(text.IndexOf("Welcome") < text.IndexOf("Agenda"), text);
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

                Assert.Equal(0L, office.Host.Call("GeneratePreProcessInfo", xml, options));
                Assert.Contains("PDFC_OPTIONS_EXCEL_PRINT_SHEETS", File.ReadAllText(xml));
                Assert.Contains("Excel", File.ReadAllText(xml));
            }
        }

        [Theory]
        [InlineData("excel", "budget.xlsx", Budget, "Worksheet Menu Bar")]
        [InlineData("powerpoint", "talk.pptx", Talk, "Menu Bar")]
        public void ClassicToolbarAndMenuButtonsDoTheirJobs(string program, string file, string text, string menuBar)
        {
            using (var office = new OfficeSession(program, "11"))
            {
                office.Start(office.Write(file, text));
                Assert.True(office.Host.Menu("Welvitor PDF/Create PDF"));
                Assert.True(File.Exists(Path.Combine(office.Dir, Path.ChangeExtension(file, ".pdf"))));

                office.Answer("Cancel", "Cancel");
                Assert.True(office.Host.Menu(menuBar + "/Welvitor/Create Secure PDF"));
                Assert.True(office.Host.Menu(menuBar + "/Welvitor/Settings..."));
                Assert.Equal(2, office.Dialogs.Count);

                using (new NativeOutput())
                    Assert.True(office.Host.Menu("Welvitor PDF/Create PDF and E-mail"));
                Assert.True(File.Exists(Path.Combine(office.SentMail.Single(), Path.ChangeExtension(file, ".pdf"))));
            }
        }
    }
}
