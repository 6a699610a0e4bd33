/*
 * Adds the classic PowerPoint interface: a toolbar docked at the top and a popup on the built-in
 * menu bar. Each holds the same four commands: create a PDF, create a secured PDF, create a PDF
 * attached to e-mail, and open the settings. SetupClassicGui is the only entry point, and it
 * builds the toolbar before the menu. Each builder catches its own failures, so a broken toolbar
 * does not stop the menu from being added. A failure partway through deletes the partly built bar
 * or popup instead of leaving it incomplete.
 */
using System;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.UI.Properties;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    public class ClassicUIPowerPoint : ClassicUI
    {
        #region Constructor

        public ClassicUIPowerPoint(ConnectBase connectBase) : base(connectBase)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The connect object passed to the constructor must be a ConnectPowerPoint, because the
        /// builders cast it to reach the PowerPoint application.
        /// </summary>
        public void SetupClassicGui()
        {
            SetupGui();
        }

        #endregion

        #region Private Methods

        private void SetupGui()
        {
            using(var stackTracer = new StackTracer())
            {
                var powerPointApp = ((ConnectPowerPoint)connectBase).PowerPointApplication;

                CreateWelvitorCommandBar(powerPointApp);
                CreateWelvitorMenu(powerPointApp);
            }
        }

        private void CreateWelvitorCommandBar(NetOffice.PowerPointApi.Application PowerPointApplication)
        {
            using(var stackTracer = new StackTracer("CreateWelvitorCommandBar", PowerPointApplication))
            {
                CommandBar welvitorToolbar = null;
                try
                {
                    // The bar is docked at the top and created as temporary (last argument true),
                    // so PowerPoint does not keep it between sessions.
                    welvitorToolbar = PowerPointApplication.CommandBars.Add(Strings.WelvitorToolBar, MsoBarPosition.msoBarTop, Type.Missing, true);
                    welvitorToolbar.Visible = true;

                    // When a button fails, the helper deletes it and rethrows, which reaches the
                    // catch below and removes the whole toolbar. The toolbar therefore appears
                    // with all four buttons or not at all.
                    CreateWelvitorToolbarButton(welvitorToolbar,
                        Strings.Button_CreatePDF,
                        @".UIResources.ContextMenu.create_pdf.png",
                        @".UIResources.ContextMenu.create_pdf_mask.bmp",
                        OnClickCreatePDFFromActiveDocument);

                    CreateWelvitorToolbarButton(welvitorToolbar,
                        Strings.Button_CreateSecurePDF,
                        @".UIResources.ContextMenu.create_secure_pdf.png",
                        @".UIResources.ContextMenu.create_secure_pdf_mask.bmp",
                        OnClickCreateSecurePDFFromActiveDocument);

                    CreateWelvitorToolbarButton(welvitorToolbar,
                        Strings.Button_CreatePDFAndEmail,
                        @".UIResources.ContextMenu.context_create_pdf_from_email.png",
                        @".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                        OnClickCreatePDFAndEmail);

                    CreateWelvitorToolbarButton(welvitorToolbar,
                        Strings.Menu_Settings,
                        @".UIResources.ContextMenu.settings.png",
                        @".UIResources.ContextMenu.settings_mask.bmp",
                        OnClickSettingsButton);
                }
                catch(Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                    if(welvitorToolbar != null)
                    {
                        welvitorToolbar.Delete();
                    }
                }
            }
        }

        private void CreateWelvitorMenu(NetOffice.PowerPointApi.Application PowerPointApplication)
        {
            using(var stackTracer = new StackTracer("CreateWelvitorMenu", PowerPointApplication))
            {
                CommandBarPopup welvitorMenu = null;
                try
                {
                    // The built-in menu bar is looked up by name. If that lookup throws,
                    // welvitorMenu is still null, so there is nothing to delete.
                    CommandBar menuBar = PowerPointApplication.CommandBars["Menu Bar"];
                    welvitorMenu =
                        (CommandBarPopup)menuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing,
                                                                  Type.Missing, true);
                    welvitorMenu.Caption = Strings.Menu_Welvitor;
                    // The tag is the caption itself with no GUID, which is exactly what RemoveGui
                    // searches for when the menu is taken down.
                    welvitorMenu.Tag = Strings.Menu_Welvitor;

                    // As with the toolbar, one failed item deletes the whole popup through the
                    // catch below.
                    CreateWelvitorMenuItem(welvitorMenu,
                        Strings.Button_CreatePDF,
                        @".UIResources.ContextMenu.create_pdf.png",
                        @".UIResources.ContextMenu.create_pdf_mask.bmp",
                        OnClickCreatePDFFromActiveDocument);

                    CreateWelvitorMenuItem(welvitorMenu,
                        Strings.Button_CreateSecurePDF,
                        @".UIResources.ContextMenu.create_secure_pdf.png",
                        @".UIResources.ContextMenu.create_secure_pdf_mask.bmp",
                        OnClickCreateSecurePDFFromActiveDocument);

                    CreateWelvitorMenuItem(welvitorMenu,
                        Strings.Button_CreatePDFAndEmail,
                        @".UIResources.ContextMenu.context_create_pdf_from_email.png",
                        @".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                        OnClickCreatePDFAndEmail);

                    CreateWelvitorMenuItem(welvitorMenu,
                        Strings.Menu_Settings,
                        @".UIResources.ContextMenu.settings.png",
                        @".UIResources.ContextMenu.settings_mask.bmp",
                        OnClickSettingsButton);
                }
                catch(Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                    if(welvitorMenu != null)
                    {
                        welvitorMenu.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the data source to ActiveDocument and runs CreatePDFAndAttach. That saves the
        /// presentation if needed, builds the PDF in a temporary folder and passes it to
        /// AttachToEmail.
        /// </summary>
        private void OnClickCreatePDFAndEmail(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.ActiveDocument;
            connectBase.AddinManager.CreatePDFAndAttach();
        }

        #endregion
    }
}
