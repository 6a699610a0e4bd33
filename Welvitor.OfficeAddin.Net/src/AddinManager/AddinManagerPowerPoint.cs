/*
 * Drives PDF creation for PowerPoint. Each public entry point first lets the base class run its
 * checks, then fetches the active presentation. The presentation is saved, or saved under a new
 * name through a dialog, before anything is converted. Plain conversion hands the presentation to
 * a ListOfDocumentConvertor. The e-mail path builds the PDF in a temporary folder, attaches the
 * result and deletes the folder. The settings object built in the constructor is shared by every
 * step: the settings pane receives it, PutOptionSpecific writes it, and ApplySpecificSettings
 * copies it onto the PDF creator. Failures are traced and returned as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Welvitor.OfficeAddin.Net.Common;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.UI.Win32Forms;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Convertor;
using Welvitor.OfficeAddin.Net.Utils;
using NetOffice.OfficeApi.Enums;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Enums.Creator;
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
using Welvitor.PdfCommon.Net.Interfaces.Creator;
using Welvitor.PdfCreator.PowerPoint;
using NetOffice.PowerPointApi;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    /// <summary>
    /// Every settings cast below assumes SettingsCreatePDF is the SettingsPowerPoint built in the
    /// constructor.
    /// </summary>
    public class AddinManagerPowerPoint : AddinManagerBase
    {
        // INI file names
        private const string WelvitorPowerPointAddinIni = "WelvitorPowerPointAddin.ini";

        #region Constructor

        public AddinManagerPowerPoint(ConnectBase connectBase)
            : base(connectBase)
        {
            // The INI-backed storage must exist first, because the SettingsPowerPoint created next
            // is built over it.
            SettingsCreatePDFStorage = new SettingsIniFile(WelvitorPowerPointAddinIni);
            SettingsCreatePDF = new SettingsPowerPoint(SettingsCreatePDFStorage);
            CaptionDialog = "Welvitor Pro PowerPoint Addin";
        }

        #endregion

        #region AddinManagerBase Implementation

        /// <summary>
        /// Returns false when the base checks fail or conversion throws. When PDFDataSource is
        /// anything other than ActiveDocument, nothing is converted and true is still returned.
        /// </summary>
        public override bool CreatePDF()
        {
            using(var stackTracer = new StackTracer())
            {
                if(base.CreatePDF() == false)
                {
                    return false;
                }

                string errorMsg;
                try
                {
                    var pdfDataSource = SettingsCreatePDF.PDFDataSource;
                    if(pdfDataSource == PDFDataSource.ActiveDocument)
                    {
                        // The save prompt happens inside this call. A declined save ends the
                        // conversion without a message, and the method still returns true.
                        ConvertActiveDocumentToPDF();
                    }
                }
                catch(Exception ex)
                {
                    // The message is the generic error text, then a blank line ({1} is used
                    // twice), then the exception message. The full exception text goes only to the
                    // trace.
                    errorMsg = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured,
                                             Environment.NewLine, ex.Message);
                    MessageBox.Show(errorMsg, Strings.AddinFriendlyName, MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike CreatePDF, this path shows no message box. Any exception, including one from the
        /// base check, is only traced and reported as false.
        /// </summary>
        public override bool CreatePDFAndAttach()
        {
            using(var stackTracer = new StackTracer())
            {
                try
                {
                    if(base.CreatePDFAndAttach() == false)
                    {
                        return false;
                    }

                    var activeDoc = GetActiveDocument();
                    if(activeDoc != null)
                    {
                        var tempFolderPath = FileUtilities.CreateTempDirectory();

                        var docList = new List<object> { activeDoc };
                        // The PDF is written into the temporary directory rather than the
                        // configured target folder. The returned files are what AttachToEmail
                        // receives.
                        try
                        {
                            var tempFilesToAttach = CreatePDF(docList, tempFolderPath, true);
                            AttachToEmail(tempFilesToAttach);
                        }
                        finally
                        {
                            // The recursive delete removes the folder together with the generated
                            // PDF, also when creating or attaching failed, so the temporary files
                            // do not pile up.
                            Directory.Delete(tempFolderPath, true);
                        }
                    }
                }
                catch(Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }
            }

            return true;
        }

        protected override void LoadSpecificSettings(SettingsPane settingsPane)
        {
            // Even though PowerPoint doesn't have any global settings we need to override this method
            // so that PowerPoint controls gets added to the Settings pane
            var powerPointControls
                = new SettingsGroupPowerPoint((SettingsPowerPoint)SettingsCreatePDF);
            // The group receives the same SettingsPowerPoint instance that the rest of this class
            // reads from.
            settingsPane.AddControl(powerPointControls);
        }

        /// <summary>
        /// Turns each bool option into the NativeVariantBoolean flag the creator takes. For
        /// example, ConvertLinks = false gives DetectLinks = NativeVariantBoolean.False.
        /// </summary>
        protected override void ApplySpecificSettings(OfficeCreatorBase pdfCreator)
        {
            var powerPointSettings = (SettingsPowerPoint)SettingsCreatePDF;

            pdfCreator.DetectLinks = powerPointSettings.ConvertLinks
                                          ? NativeVariantBoolean.True
                                          : NativeVariantBoolean.False;
            pdfCreator.CreateBookmarks = powerPointSettings.AddBookmarks
                                              ? NativeVariantBoolean.True
                                              : NativeVariantBoolean.False;

            // Set PowerPoint specific options
            var powerPointCreator = (LanviTiaPowerPointCreator)pdfCreator;
            // The cast just above throws InvalidCastException for any creator that is not a
            // LanviTiaPowerPointCreator. In that case the link and bookmark flags set before it
            // stay applied.
            powerPointCreator.FrameSlides = powerPointSettings.FrameSlides
                                                ? NativeVariantBoolean.True
                                                : NativeVariantBoolean.False;
            powerPointCreator.SlidesLayout = powerPointSettings.SlidesLayout;
        }

        /// <summary>
        /// Any exception while reading ActivePresentation is treated as meaning there is no active
        /// presentation.
        /// </summary>
        public override bool ActiveDocumentExists()
        {
            try
            {
                var activeDocument = ((ConnectPowerPoint)ConnectBase).PowerPointApplication.ActivePresentation;
                return activeDocument != null;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Always reports failure with ConnectBase.E_FAIL; both file names are ignored.
        /// </summary>
        public override long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            return ConnectBase.E_FAIL;
        }

        /// <summary>
        /// Always returns null, whatever file name is passed.
        /// </summary>
        public override object OpenDocument(String sFileName)
        {
            return null;
        }

        /// <summary>
        /// Casts Option to the Options enum and accepts only bookmarks, slide framing and slide
        /// layout. For example, (int)Options.PropertyFrameSlides with Value = true sets FrameSlides
        /// and returns true. Any other option returns false without changing anything.
        /// </summary>
        public override bool PutOptionSpecific(int Option, object Value)
        {
            using(var stackTracer = new StackTracer("AddinManagerPowerPoint::PutOptionSpecific", Option, Value))
            {
                try
                {
                    switch((Options)Option)
                    {
                        // A Value that is not a boxed bool makes the cast throw, and the catch
                        // below turns that into false.
                        case Options.PropertyAddBookmarks:
                            (SettingsCreatePDF as SettingsPowerPoint).AddBookmarks = (bool)Value;
                            break;
                        case Options.PropertyFrameSlides:
                            (SettingsCreatePDF as SettingsPowerPoint).FrameSlides = (bool)Value;
                            break;
                        // Enum.ToObject maps any integral Value to the SlidesLayout member with
                        // that number. A non-integral or null Value throws, which yields false.
                        case Options.PropertySlidesLayout:
                            (SettingsCreatePDF as SettingsPowerPoint).SlidesLayout = (SlidesLayout)Enum.ToObject(typeof(SlidesLayout), Value);
                            break;
                        default:
                            return false;
                    }
                }
                catch(Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                    return false;
                }

                return true;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true once the presentation is on disk. A never-saved presentation (empty Path)
        /// or one with unsaved edits needs the user's consent and a Save As target, and declining
        /// either returns false with nothing written. An already saved, unchanged presentation
        /// still goes through Save().
        /// </summary>
        private bool SaveActiveDocumentFile(Presentation activeDocument)
        {
            try
            {
                if(string.IsNullOrEmpty(activeDocument.Path) ||
                    activeDocument.Saved == MsoTriState.msoFalse)
                {
                    var result
                        = MessageBox.Show(Strings.Msg_Info_NeedsToSaveActiveDocument,
                                          Strings.AddinFriendlyName,
                                          MessageBoxButtons.OKCancel,
                                          MessageBoxIcon.Information);
                    if(result == DialogResult.Cancel)
                    {
                        return false;
                    }

                    // The dialog starts in the folder FileUtilities derives from the settings,
                    // unless the target is SpecificFolder; then it starts in the user's Documents
                    // folder. The presentation's current name is proposed.
                    using (var saveFileDialog = new SaveFileDialog
                                             {
                                                 InitialDirectory = SettingsCreatePDF.TargetFolderType != PDFTargetFolderType.SpecificFolder
                                                 ? FileUtilities.GetInitialDirectory(SettingsCreatePDF, "")
                                                 : System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                                                 FileName = activeDocument.Name,
                                                 Filter = "PowerPoint file|*.ppt;*.pptx|All Files (*.*)|*.*",
                                                 FilterIndex = 1,
                                             })
                    {
                        if(saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            //Save as
                            activeDocument.SaveAs(saveFileDialog.FileName);                    
                            return true;
                        }
                    }

                    return false;
                }

                //Save
                activeDocument.Save();
            }
            catch(Exception ex)
            {
                // A failure in the prompt, dialog or save is reported as false, so callers treat
                // it like a cancelled save.
                Tracer.Instance.TraceWL3("Exception [SaveActiveDocumentFile]: {0}", ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Follows the same save-first rule as GetActiveDocument but returns only the full path. It
        /// returns null when there is no presentation, the save is declined or an exception occurs.
        /// </summary>
        private string GetActiveDocumentFile()
        {
            using(var stackTracer = new StackTracer())
            {
                string activeDocumentFullName = null;
                try
                {
                    Presentation activeDocument
                        = ((ConnectPowerPoint)ConnectBase).PowerPointApplication.ActivePresentation;
                    if(null != activeDocument)
                    {
                        if(SaveActiveDocumentFile(activeDocument) == false)
                        {
                            return null;
                        }

                        activeDocumentFullName = activeDocument.FullName;
                        activeDocument.Dispose();
                    }
                }
                catch(Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }

                return activeDocumentFullName;
            }
        }

        /// <summary>
        /// Returns the raw COM presentation after SaveActiveDocumentFile has run. Null means no
        /// presentation, a declined save or an exception.
        /// </summary>
        private object GetActiveDocument()
        {
            using(var stackTracer = new StackTracer())
            {
                object activeDocument = null;
                try
                {
                    var objActiveDocument = ((ConnectPowerPoint)ConnectBase).PowerPointApplication.ActivePresentation;
                    if(null != objActiveDocument)
                    {
                        if(SaveActiveDocumentFile(objActiveDocument) == false)
                        {
                            return null;
                        }

                        // FullName is read after the save, so ActiveDocumentFileName holds the
                        // path just saved to, including a new Save As name.
                        ActiveDocumentFileName = objActiveDocument.FullName;
                        // Callers get the raw presentation rather than the NetOffice wrapper; the
                        // wrapper is not disposed, as that would release the raw object.
                        activeDocument = objActiveDocument.UnderlyingObject;
                    }
                }
                catch(Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }

                return activeDocument;
            }
        }

        private void ConvertActiveDocumentToPDF()
        {
            var activeDoc = GetActiveDocument();
            if(activeDoc != null)
            {
                var docs = new List<object> { activeDoc };
                // The single presentation is wrapped in a list for the convertor, which also
                // receives this manager.
                var convertor = new ListOfDocumentConvertor(docs, SettingsCreatePDF, this);
                convertor.Convert();
            }
        }
        #endregion
    }
}
