/*
 * Implements the PowerPoint side of the add-in manager. It keeps PDF settings in a
 * PowerPoint-specific ini file and either converts the active presentation to PDF or converts it
 * into a temporary folder and attaches the result to an email. Both paths first pass the
 * presentation through GetActiveDocument. That method makes the user save it, records its full
 * name in ActiveDocumentFileName and returns the raw COM object that the convertor code works on.
 * ApplySpecificSettings copies the PowerPoint options onto converter settings only when those
 * settings are of the PowerPoint provider type.
 */
namespace Welvitor.OfficeAddin.Net.AddinManager
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using Welvitor.OfficeAddin.Net.Common;
    using Welvitor.OfficeAddin.Net.Common.Enums;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Common.PDFResources;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.Connect;
    using Welvitor.OfficeAddin.Net.Convertor;
    using Welvitor.OfficeAddin.Net.UI.Properties;
    using Welvitor.OfficeAddin.Net.UI.Win32Forms;

    using Welvitor.OfficeAddin.Processing;

    using NetOffice;
    using NetOffice.Tools;
    
    using Welvitor.OfficeAddin.Net.Utils;
    using Welvitor.PdfCommon.Net.Api.Creator;
    using Welvitor.PdfCommon.Net.Enums.Creator;

    #endregion

    /// <summary>
    /// Adds the PowerPoint presentation handling and the PowerPoint settings group to the shared
    /// manager logic in AddinManagerBase.
    /// </summary>
    public class AddinManagerPowerPoint : AddinManagerBase
    {
        #region Constructors

        private const string WelvitorPowerPointAddinIni = "WelvitorPowerPointAddin.ini";

        public AddinManagerPowerPoint(ConnectBase connectBase)
            : base(connectBase)
        {
            // The ini storage is built first because SettingsPowerPoint takes it as its backing
            // store.
            SettingsCreatePDFStorage = new SettingsIniFile(WelvitorPowerPointAddinIni);
            SettingsCreatePDF = new SettingsPowerPoint(SettingsCreatePDFStorage);

            CaptionDialog = "Welvitor Pro PowerPoint Addin";
        }

        #endregion
        
        /// <summary>
        /// CreatePDF from active document
        /// </summary>
        public override bool CreatePDF()
        {
            using (var stackTracer = new StackTracer("CreatePDF"))
            {
                // If the base precondition fails, this returns false before any conversion, and no
                // event is raised.
                if (!base.CreatePDF()) return false;

                try
                {
                    PDFDataSource pdfDataSource = SettingsCreatePDF.PDFDataSource;
                    
                    // Only the ActiveDocument data source triggers a conversion here. For any
                    // other value nothing is converted, yet the method still raises the event and
                    // returns true.
                    if (pdfDataSource == PDFDataSource.ActiveDocument)
                    {
                        ConvertActiveDocumentToPDF();
                    }
                }
                catch (Exception exception)
                {
                    // The text is the generic error message, then two line breaks, then the
                    // exception message, because the {1} placeholder is used twice.
                    String errorMessage = String.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, exception.Message);
                    MessageBox.Show(errorMessage, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());

                    return false;
                }
            }

            // This is reached only when no exception occurred, so a failed conversion never raises
            // the PDF-created event.
            RaiseKissEventByName(new CreatorIdentification(), "ProPowerPointAddinPDFCreated");

            return true; 
        }

        /// <summary>
        /// CreatePDFAndAttach from active document
        /// </summary>
        public override bool CreatePDFAndAttach()
        {
            using (var stackTracer = new StackTracer("CreatePDFAndAttach"))
            {
                try
                {
                    // The base check sits inside the try, so an exception thrown there is logged
                    // and turned into false.
                    if (!base.CreatePDFAndAttach()) return false;

                    object activeDocument = GetActiveDocument();

                    // A null document means no presentation was open, the user cancelled saving,
                    // or an exception was logged. In each case the method returns true without
                    // attaching anything.
                    if (activeDocument != null)
                    {
                        var tempDirectory = FileUtilities.CreateTempDirectory();

                        var activeDocuments = new List<object>() { activeDocument };

                        try
                        {
                            // The returned paths point into tempDirectory. AttachToEmail has to be
                            // finished with those files before the finally block deletes them.
                            var convertedFilePaths = CreatePDF(activeDocuments, tempDirectory, true);

                            AttachToEmail(convertedFilePaths);
                        }
                        finally
                        {
                            // cleans the temporary directory
                            Directory.Delete(tempDirectory, true);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                    
                    return false;
                }
            }

            return true;
        }

        protected override void LoadSpecificSettings(SettingsPane settingsPane)
        {
            SettingsGroupPowerPoint settingsGroupPowerPoint = new SettingsGroupPowerPoint((SettingsPowerPoint)SettingsCreatePDF);
            settingsPane.AddControl(settingsGroupPowerPoint);
        }

        protected override void ApplySpecificSettings(IConverterSettings pdfCreatorSettings)
        {
            // The provider type is checked before the cast, so settings for other document types
            // are left untouched.
            bool isPowerPointSettings = pdfCreatorSettings.SettingsType() == CPrintProviderType.CREATOR_PROVIDER_TYPE_POWERPOINT;
            if (isPowerPointSettings)
            {
                IMsPowerPointConverterSettings powerPointConverterSettings = SWIG_ConverterSettingsCaster.CastPowerPoint(pdfCreatorSettings);
                SettingsPowerPoint powerPointSettings = SettingsCreatePDF as SettingsPowerPoint;

                // Nothing is applied if either the converter cast or the local settings cast gives
                // null.
                if (powerPointConverterSettings != null && powerPointSettings != null)
                {
                    powerPointConverterSettings.SetLinks(powerPointSettings.ConvertLinks);
                    powerPointConverterSettings.SetBookmarks(powerPointSettings.AddBookmarks);
                    // The converter takes an integer here, so the boolean is mapped to 1 for true
                    // and 0 for false.
                    powerPointConverterSettings.SetFrameSlides(powerPointSettings.FrameSlides ? 1 : 0);
                    powerPointConverterSettings.SetLayout(powerPointSettings.SlidesLayout);
                }
            }
        }

        /// <summary>
        /// Returns if active document exists
        /// </summary>
        public override bool ActiveDocumentExists()
        {
            try
            {
                // Any exception raised while reading ActivePresentation, for example when no
                // presentation is open, is treated as meaning there is no document.
                NetOffice.PowerPointApi.Presentation activeDocument = ((ConnectPowerPoint)ConnectBase).PowerPointApplication.ActivePresentation;
                return null != (COMObject)activeDocument;
            }
            catch(Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Saves the active document, asking for a file name when it has not been saved yet
        /// </summary>
        private bool SaveActiveDocumentFile(NetOffice.PowerPointApi.Presentation activeDocument)
        {
            try
            {
                // The user is prompted when the presentation has never been saved, which leaves
                // Path empty, or when it has unsaved changes. Otherwise the else branch saves it
                // silently.
                if (string.IsNullOrEmpty(activeDocument.Path) || activeDocument.Saved == NetOffice.OfficeApi.Enums.MsoTriState.msoFalse)
                {
                    DialogResult dialogResult = MessageBox.Show(Strings.Msg_Info_NeedsToSaveActiveDocument, Strings.AddinFriendlyName,
                                   MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

                    // A cancelled prompt returns false, and callers then treat the presentation as
                    // unavailable.
                    if (dialogResult == DialogResult.Cancel)
                    {
                        return false;
                    }

                    // The dialog opens in My Documents only for the
                    // user-defined-folder-with-My-Documents-default target type. Every other type
                    // takes its folder from FileUtilities.GetInitialDirectory.
                    SaveFileDialog saveFileDialog = new SaveFileDialog()
                    {
                        InitialDirectory = SettingsCreatePDF.TargetFolderType != PDFTargetFolderType.UserDefinedDestinationFolderWithMyDocumentsAsDefault
                                                ? FileUtilities.GetInitialDirectory(SettingsCreatePDF, "")
                                                : Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        FileName = activeDocument.Name,
                        Filter = "PowerPoint file|*.ppt;*.pptx|All Files (*.*)|*.*",
                        FilterIndex = 1
                    };

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // After SaveAs, FullName on the presentation reflects the chosen path, and
                        // callers read it next.
                        activeDocument.SaveAs(saveFileDialog.FileName);
                        return true;
                    }

                    // Closing the save dialog without OK aborts the same way a cancelled prompt
                    // does.
                    return false;
                }
                else
                {
                    activeDocument.Save();
                }
            }
            catch (System.Exception e)
            {
                Tracer.Instance.TraceWL3("Exception [GetActiveDocumentFile]: {0}", e.ToString());
                return false;
            }

            // This is reached only after the plain Save in the else branch succeeded.
            return true;
        }

        /// <summary>
        /// Returns the active document file.
        /// </summary>
        private string GetActiveDocumentFile()
        {
            // Returns the presentation's full path after the save step. It returns null when there
            // is no presentation, when saving is declined, or when an exception occurs.
            using (var stackTracer = new StackTracer("GetActiveDocumentFile"))
            {
                string activeDocumentFile = null;

                try
                {
                    NetOffice.PowerPointApi.Presentation activeDocument = ((ConnectPowerPoint)ConnectBase).PowerPointApplication.ActivePresentation;
                    if (null != (COMObject)activeDocument)
                    {
                        if (SaveActiveDocumentFile(activeDocument) == false)
                        {
                            return null;
                        }

                        activeDocumentFile = activeDocument.FullName;
                        // The NetOffice wrapper is disposed here because only the path string is
                        // handed back. GetActiveDocument keeps it alive because it returns the
                        // underlying object.
                        activeDocument.Dispose();
                    }
                }
                catch (Exception exception)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                }

                return activeDocumentFile;
            }            
        }

        /// <summary>
        /// Returns the active document
        /// </summary>
        private object GetActiveDocument()
        {
            using (var stackTracer = new StackTracer("GetActiveDocument"))
            {
                object activeDocument = null;

                try
                {
                    NetOffice.PowerPointApi.Presentation activePresentation = ((ConnectPowerPoint)ConnectBase).PowerPointApplication.ActivePresentation;
                    // The wrapper is cast to COMObject so the null test checks the NetOffice proxy
                    // itself.
                    if (null != (COMObject)activePresentation)
                    {
                        if (SaveActiveDocumentFile(activePresentation) == false)
                        {
                            return null;
                        }

                        // The full name is read after saving, so it reflects any new path chosen
                        // in the save dialog.
                        ActiveDocumentFileName = activePresentation.FullName;
                        // The raw COM object is returned rather than the NetOffice wrapper, and
                        // the document lists passed to the convertor hold that object.
                        activeDocument = ((COMObject) activePresentation).UnderlyingObject;
                    }
                }
                catch (Exception exception)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
                }

                return activeDocument;
            }            
        }

        private void ConvertActiveDocumentToPDF()
        {
            // This goes through the same save prompt as the attach path, so a declined save skips
            // conversion.
            var activeDocument = GetActiveDocument();
            
            // paranoic check
            if (activeDocument != null)
            {
                // The single presentation is wrapped in a one-element list because
                // ListOfDocumentConvertor takes a list along with the settings and this manager.
                var activeDocuments = new List<object>(){ activeDocument } ;

                (new ListOfDocumentConvertor(activeDocuments, SettingsCreatePDF, this)).Convert();
            }
        }

        protected override object GetDocumentContainer()
        {
            // Unlike GetActiveDocument, this does not prompt for saving and has no null check, so
            // an exception from reading ActivePresentation reaches the caller.
            object documentContainer = (ConnectBase as ConnectPowerPoint).PowerPointApplication.ActivePresentation;
            return ((COMObject) documentContainer).UnderlyingObject;
        }
    }
}
