/*
 * Covers the settings, security and automation behaviour common to all four add-ins, run through
 * Word. Settings go in as INI lines via the session constructor, ribbon state is read back through
 * the host, and the engine's option log is compared with the settings expected to produce it. The
 * first read of EngineLog turns that log on, so tests read it once before creating a PDF and again
 * afterwards. Dialog answers here are often functions that change controls in the dialog before
 * returning the button to press.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using OfficeHost;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Exceptions;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.PdfCommon.Net.Enums.Creator;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>
    /// Settings, security and the automation interface: the jobs all four add-ins share (here through ConnectWord).
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// These are the ribbon checkbox ids the first test toggles and expects to find
        /// invalidated, in this order.
        /// </summary>
        private static readonly string[] Checkboxes = { "Creation_Secure_CheckBox", "Creation_PDFA_CheckBox", "Creation_TaggedPDF_CheckBox", "General_Settings_Open_CheckBox", "General_Settings_Prompt_CheckBox", "General_Settings_Summary_CheckBox" };

        /// <summary>
        /// Exposes the add-in's in-memory settings, so a test can check what a cancelled dialog
        /// left behind.
        /// </summary>
        private static Welvitor.OfficeAddin.Net.AddinManager.AddinManagerBase Manager(OfficeSession office) => ((ConnectBase)office.Host.Connect).AddinManager;

        /// <summary>
        /// Searches every level of the dialog for a control of type T with exactly this text; First
        /// throws if there is none.
        /// </summary>
        private static T Find<T>(Form form, string text) where T : Control => OfficeSession.Walk(form).OfType<T>().First(c => c.Text == text);

        [Fact]
        public void RibbonSettingsAreSavedAtShutdownAndReadAtTheNextStart()
        {
            using (var office = new OfficeSession("word"))
            {
                office.Start();
                var before = Checkboxes.Select(office.Host.Pressed).ToArray();
                foreach (var id in Checkboxes)
                    Assert.True(office.Host.Check(id, !office.Host.Pressed(id)));
                Assert.True(office.Host.Pick("General_Settings_TargetPath_ComboBox", 2));
                // Distinct must give exactly the toggled ids in click order, so picking the target
                // folder invalidated no other id.
                Assert.Equal(Checkboxes, office.Host.Ribbon.Invalidated.Distinct());
                Assert.Equal(Strings.Creation_PDFA_CheckBox, office.Host.Label("Creation_PDFA_CheckBox"));
                Assert.Equal(Strings.General_Settings_TargetPath_RecentFolder, office.Host.SelectedItem("General_Settings_TargetPath_ComboBox"));
                // Stopping writes the ribbon state to the INI, which is where the second host
                // reads it.
                office.Host.Stop();
                Assert.Contains("TargetFolderType=RecentFolder", File.ReadAllText(Path.Combine(office.SettingsFolder, "WelvitorWordAddin.ini")));

                // This registry value renames the tab, and the second host's label for WelvitorTab
                // must report the new name.
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\WELVITOR\PRO\Word"))
                    key.SetValue("RibbonTabName", "Acme PDF");
                // This host is created outside the session, but XDG_CONFIG_HOME still points into
                // the session folder, so it reads the INI just saved.
                var again = new Host("word") { Out = new StringWriter() };
                try
                {
                    again.Start();
                    // Every checkbox now reads the opposite of its state before the toggles, which
                    // shows the settings were both saved and reloaded.
                    Assert.Equal(before.Select(p => !p), Checkboxes.Select(again.Pressed));
                    Assert.Equal(Strings.General_Settings_TargetPath_RecentFolder, again.SelectedItem("General_Settings_TargetPath_ComboBox"));
                    Assert.Equal("Acme PDF", again.Label("WelvitorTab"));
                }
                finally
                {
                    again.Stop();
                    // The per-program registry key is removed even when an assertion fails, so
                    // later runs do not inherit the tab name.
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\WELVITOR\PRO\Word");
                }
            }
        }

        [Fact]
        public void CreationOptimizationAndViewSettingsReachTheEngine()
        {
            using (var office = new OfficeSession("word", "16", "CreationTaggedPDF=True", "CreationPDFA=True", "DocumentOptimization=Web", "ColorCompression=Zip",
                                                  "DownsampleDpiColor=DpiTo150", "EmbedAllFonts=False", "DocumentDisplay=Outline", "DocumentLayout=TwoColumnLeft", "OpenPageNumber=2", "CenterWindowOnScreen=True"))
            {
                office.Start(office.Write("report.docx", "Annual report"));
                // This first read creates the log file and registers its path before the click.
                // The value itself is not used.
                string log = office.EngineLog;
                Assert.True(office.Host.Click("Button_CreatePDF"));

                log = office.EngineLog;
                // Each expected line has the PDFC_OPTIONS_ prefix and should come from one of the
                // settings passed to the constructor.
                foreach (var option in new[] { "CREATE_TAGS = -1", "SAVEAS = 1", "OPTIMIZE = 1", "COLORENCODER = 3", "COLORDOWNSAMPLE = 150", "FONTEMBEDALL = 0", "OPENPAGE = 1", "PAGELAYOT = 3", "OPEN_PAGE_NUMBER = 2", "CENTERWINDOW = -1" })
                    Assert.Contains("PDFC_OPTIONS_" + option, log);
                // The default settings put the PDF beside its source, so it is found under the
                // session directory with the source's name.
                using (var pdf = PdfDocument.Open(Path.Combine(office.Dir, "report.pdf")))
                    Assert.Equal(1.4, (double)pdf.Version, 3);
            }
        }

        [Fact]
        public void SecurePdfAsksForItsSettingsFirstOkSavesCancelRestoresAndStops()
        {
            using (var office = new OfficeSession("word", "16", "CreationSecure=True"))
            {
                // The secure settings file is written before Start, so the add-in loads its
                // passwords and encryption level at start-up.
                File.WriteAllText(Path.Combine(office.SettingsFolder, "WelvitorOfficeAddinSecurePDF.ini"), "[Settings]\nRequireUserPassword=True\nUserPassword=open sesame\nRequireOwnerPassword=True\nOwnerPassword=boss\nDocumentEncryption=HighAes\n");
                office.Start(office.Write("secret.docx", "Top secret"));
                string log = office.EngineLog;
                // The function unchecks printing in the security dialog and confirms with OK, so
                // the PDF is made with the saved settings minus printing.
                office.Answer(new Func<Form, string>(form => { Find<CheckBox>(form, "Allow printing").Checked = false; return "OK"; }));

                Assert.True(office.Host.Click("Button_CreatePDF"));
                string pdf = Path.Combine(office.Dir, "secret.pdf");
                // Opening without a password must throw because the PDF is encrypted; with the
                // user password it opens and its text is readable.
                Assert.ThrowsAny<PdfDocumentEncryptedException>(() => PdfDocument.Open(pdf).Dispose());
                using (var document = PdfDocument.Open(pdf, new ParsingOptions { Password = "open sesame" }))
                    Assert.Contains("Top secret", document.GetPage(1).Text);
                log = office.EngineLog;
                Assert.Contains("PDFC_OPTIONS_USERPASSWORD = open sesame", log);
                Assert.Contains("PDFC_OPTIONS_ENCRYPTIONLEVEL = 3", log);
                Assert.Contains("PDFC_OPTIONS_OWNERPASSWORD = boss", log);
                // The expected bits are all permissions with the printing bits cleared, except
                // those that AllProhibited also contains.
                Assert.Contains("PDFC_OPTIONS_PDFPERMISSIONBITS = " + (uint)(Restrictions.AllowAllPermissions & ~(Restrictions.Printing & ~Restrictions.AllProhibited)), log);
                string saved = File.ReadAllText(Path.Combine(office.SettingsFolder, "WelvitorOfficeAddinSecurePDF.ini"));
                // OK saved the narrower permissions to the secure INI.
                Assert.DoesNotContain("PermissionsBits=AllowAllPermissions", saved);

                File.Delete(pdf);
                // Cancelling after unchecking the open password must create no PDF and leave the
                // in-memory setting as it was.
                office.Answer(new Func<Form, string>(form => { Find<CheckBox>(form, "Require a password to open the document").Checked = false; return "Cancel"; }));
                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.False(File.Exists(pdf));
                Assert.True(Manager(office).SettingsSecurePDF.RequireUserPassword);
            }
        }

        [Fact]
        public void PdfAWithSecureAsksToTurnSecureOff()
        {
            using (var office = new OfficeSession("word", "16", "CreationSecure=True", "CreationPDFA=True"))
            {
                office.Start(office.Write("archive.docx", "For the archive"));
                // PDF/A combined with security brings up a question first. Cancel stops the job,
                // and no PDF is made.
                office.Answer("Cancel");
                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.False(File.Exists(Path.Combine(office.Dir, "archive.pdf")));

                office.Answer("OK");
                // OK turns security off, which updates the checkbox, invalidates it on the ribbon
                // and writes the change to the INI, before the PDF is created.
                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Contains("For the archive", OfficeSession.PdfText(Path.Combine(office.Dir, "archive.pdf")));
                Assert.False(office.Host.Pressed("Creation_Secure_CheckBox"));
                Assert.Contains("Creation_Secure_CheckBox", office.Host.Ribbon.Invalidated);
                Assert.Contains("CreationSecure=False", File.ReadAllText(Path.Combine(office.SettingsFolder, "WelvitorWordAddin.ini")));
                // Exactly two dialogs appeared, one per click, so the second run showed no
                // security dialog.
                Assert.Equal(2, office.Dialogs.Count);
            }
        }

        [Fact]
        public void AdvancedSettingsDialogOkSavesCancelRestores()
        {
            using (var office = new OfficeSession("word"))
            {
                office.Start();
                string[] tabs = null;
                office.Answer(new Func<Form, string>(form =>
                {
                    // Records the tab names while the dialog is open, since the Walk only works on
                    // the live form.
                    tabs = OfficeSession.Walk(form).OfType<TabPage>().Select(t => t.Name).ToArray();
                    Find<CheckBox>(form, Strings.Word_Settings_HeadingToBookmarks_CheckBox).Checked = false;
                    return "OK";
                }));
                Assert.True(office.Host.Click("Button_Advanced"));
                Assert.Equal(new[] { "tabPageSettings", "tabPageOptimization", "tabPageView" }, tabs);
                Assert.False(office.Host.Pressed("Word_Settings_HeadingToBookmarks_CheckBox"));
                Assert.Contains("ConvertHeadingStylesToBookmarks=False", File.ReadAllText(Path.Combine(office.SettingsFolder, "WelvitorWordAddin.ini")));
                // An entry of "*" shows the whole ribbon was invalidated after OK, not a single
                // control.
                Assert.Contains("*", office.Host.Ribbon.Invalidated);

                // Cancel after checking the box leaves the ribbon state at what the earlier OK
                // saved.
                office.Answer(new Func<Form, string>(form => { Find<CheckBox>(form, Strings.Word_Settings_HeadingToBookmarks_CheckBox).Checked = true; return "Cancel"; }));
                Assert.True(office.Host.Click("Button_Advanced"));
                Assert.False(office.Host.Pressed("Word_Settings_HeadingToBookmarks_CheckBox"));
            }
        }

        [Fact]
        public void FailedCreationShowsItsMessageAndNoDocumentDoesNothing()
        {
            using (var office = new OfficeSession("word"))
            {
                office.Start();
                // With no document open, the click must neither show a dialog nor fail.
                Assert.True(office.Host.Click("Button_CreatePDF"));
                Assert.Empty(office.Dialogs);

                office.Host.Word.Open(office.Write("empty.docx", ""));
                Assert.True(office.Host.Click("Button_CreatePDF"));
                // An empty document yields the nothing-to-print message as the only dialog, and no
                // PDF.
                Assert.Contains(Strings.Msg_Error_Creation_NothingToPrint, office.Dialogs.Single());
                Assert.False(File.Exists(Path.Combine(office.Dir, "empty.pdf")));

                // the PDF that was not made is not handed to the mail client
                using (new NativeOutput())
                    Assert.True(office.Host.Click("Button_CreatePDFAndEmail"));
                // The mail job showed only the same message, so no mail step followed the failed
                // creation.
                Assert.Equal(2, office.Dialogs.Count);
                Assert.Contains(Strings.Msg_Error_Creation_NothingToPrint, office.Dialogs[1]);
            }
        }

        [Fact]
        public void AutomationInterfaceWorksAsAnOutsideProgramCallsIt()
        {
            using (var office = new OfficeSession("word", "16", "CreationSecure=True"))
            {
                office.Start(office.Write("auto.docx", "Made by automation"));
                string xml = Path.Combine(office.Dir, "pre.xml");
                // The options file's title reaches the XML this call writes, and the call returns
                // 0 as a long.
                Assert.Equal(0L, office.Host.Call("GeneratePreProcessInfo", xml, office.Write("options.ini", "PDFC_OPTIONS_TITLE=Automated\n")));
                Assert.Contains("Automated", File.ReadAllText(xml));
                Assert.Equal(ConnectBase.E_FAIL, office.Host.Call("GeneratePreProcessInfoSharp", xml, true, true));
                // Given only the XML path, OpenDocument returns null instead of an array.
                Assert.Null(office.Host.Call("OpenDocument", (object)new[] { xml }));

                // The name is accepted although its first letter differs in case from the key in
                // the dump, while an unknown name returns false.
                Assert.Equal(true, office.Host.Call("SetOption", "creationTaggedPDF", true));
                Assert.Equal(true, office.Host.Call("SetOption", "UserPassword", "pw-7Qx"));
                Assert.Equal(false, office.Host.Call("SetOption", "NoSuchOption", 1));
                string dump = (string)office.Host.Call("DumpOptions");
                Assert.Contains("CreationTaggedPDF=True", dump);
                Assert.Contains("UserPassword=pw-7Qx", dump);
                // The trace path is read from the tracer's private field so the test can check
                // that the password set above never reaches the trace log.
                var trace = (string)typeof(Tracer).GetField("logFilePath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tracer.Instance);
                Assert.DoesNotContain("pw-7Qx", File.ReadAllText(trace));

                // With settings applied through the interface, CreatePdf writes the PDF beside the
                // document and shows no dialog, even with CreationSecure on.
                Assert.Equal(true, office.Host.Call("CreatePdf"));
                Assert.True(File.Exists(Path.Combine(office.Dir, "auto.pdf")));
                Assert.Empty(office.Dialogs);
            }
        }
    }
}
