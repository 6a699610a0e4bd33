/*
 * Adds the add-in's classic PowerPoint UI: a top-docked toolbar and a popup on the built-in menu
 * bar, each with the same four commands. SetupClassicGui is the public entry point. It reaches the
 * application through the shared connection, then builds the toolbar first and the menu second.
 * Each builder catches its own exceptions, logs them and deletes the partly built bar or popup, so
 * a failure in one does not stop the other. Buttons come from the base-class factories and reuse
 * its handlers, plus a create-and-attach handler defined here.
 */
namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    #region Using

    using System;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using Welvitor.OfficeAddin.Net.Connect;
    using Welvitor.OfficeAddin.Net.Utils;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    using NetOffice;
    using NetOffice.OfficeApi;
    using NetOffice.OfficeApi.Enums;
    using NetOffice.PowerPointApi;

    #endregion

    public class ClassicUIPowerPoint : ClassicUI
    {
        #region Constructors

        public ClassicUIPowerPoint(ConnectBase connectBase) : base(connectBase)
        {
            
        }

        #endregion

        public void SetupClassicGui()
        {
            SetupGui();
        }

        /// <summary>
        /// Sets the Welvitor UI
        /// </summary>
        private void SetupGui()
        {
            using (var stackTracer = new StackTracer("SetupGui"))
            {
                // The cast assumes connectBase is a ConnectPowerPoint; any other connection type
                // throws InvalidCastException here, before anything is created.
                var powerPointApplication = ((ConnectPowerPoint) connectBase).PowerPointApplication;

                // The two builders are independent: neither rethrows, so the menu is still
                // attempted if the toolbar fails.
                CreateWelvitorCommandBar(powerPointApplication);
                CreateWelvitorMenu(powerPointApplication);
            }
        }

        /// <summary>
        /// Creates the Welvitor Toolbar
        /// </summary>
        private void CreateWelvitorCommandBar(Application PowerPointApplication)
        {
            using (var stackTracer = new StackTracer("CreateWelvitorCommandBar", PowerPointApplication))
            {
                CommandBar welvitorBar = null;

                try
                {
                    // The fourth argument true makes the bar temporary, so PowerPoint drops it on
                    // exit rather than persisting it.
                    welvitorBar = PowerPointApplication.CommandBars.Add(Strings.WelvitorToolBar, MsoBarPosition.msoBarTop, System.Type.Missing, true);
                    // Bars created by CommandBars.Add start hidden; without this the toolbar would
                    // not appear.
                    welvitorBar.Visible = true;

                    // Buttons appear in call order; the base factory deletes a button that fails
                    // and rethrows, which lands in the catch below.
                    CreateWelvitorToolbarButton(welvitorBar, Strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png", 
                        ".UIResources.ContextMenu.create_pdf_mask.bmp", OnClickCreatePDFFromActiveDocument);

                    CreateWelvitorToolbarButton(welvitorBar, Strings.Button_CreateSecurePDF, ".UIResources.ContextMenu.create_secure_pdf.png", 
                        ".UIResources.ContextMenu.create_secure_pdf_mask.bmp", OnClickCreateSecurePDFFromActiveDocument);

                    CreateWelvitorToolbarButton(welvitorBar, Strings.Button_CreatePDFAndEmail, ".UIResources.ContextMenu.context_create_pdf_from_email.png", 
                        ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp", OnClickCreatePDFFromAttachments);

                    CreateWelvitorToolbarButton(welvitorBar, Strings.Menu_Settings, ".UIResources.ContextMenu.settings.png", 
                        ".UIResources.ContextMenu.settings_mask.bmp", OnClickSettingsButton);
                }
                catch (Exception e)
                {
                    // The error is logged and not rethrown, so setup goes on to the menu.
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    // welvitorBar is still null if Add itself failed; otherwise the whole bar is
                    // removed, with any buttons already on it.
                    if (null != (COMObject)welvitorBar)
                    {
                        welvitorBar.Delete();
                    }
                }
            }            
        }

        /// <summary>
        /// This method creates the Welvitor Menu
        /// </summary>
        private void CreateWelvitorMenu(NetOffice.PowerPointApi.Application PowerPointApplication)
        {
            using (var stackTracer = new StackTracer("CreateWelvitorMenu", PowerPointApplication))
            {
                CommandBarPopup cbp = null;

                try
                {
                    // first create the popup menu itself = a menu button on the classic menu
                    var mbar = PowerPointApplication.CommandBars["Menu Bar"];
                    // msoControlPopup adds a submenu entry to the classic menu bar, also
                    // temporary; the cast exposes the popup's own Controls collection that
                    // receives the items below.
                    cbp = (CommandBarPopup) mbar.Controls.Add(MsoControlType.msoControlPopup, System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

                    cbp.Caption = Strings.Menu_Welvitor;
                    // The tag equals the caption string so the base class's RemoveGui can find
                    // this popup with FindControl.
                    cbp.Tag = Strings.Menu_Welvitor;

                    // now create the popup menu entries
                    CreateWelvitorMenuItem(cbp, Strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png", 
                        ".UIResources.ContextMenu.create_pdf_mask.bmp", OnClickCreatePDFFromActiveDocument);

                    // The items mirror the toolbar buttons one for one, with the same icons and
                    // handlers.
                    CreateWelvitorMenuItem(cbp, Strings.Button_CreateSecurePDF, ".UIResources.ContextMenu.create_secure_pdf.png", 
                        ".UIResources.ContextMenu.create_secure_pdf_mask.bmp", OnClickCreateSecurePDFFromActiveDocument);

                    CreateWelvitorMenuItem(cbp, Strings.Button_CreatePDFAndEmail, ".UIResources.ContextMenu.context_create_pdf_from_email.png", 
                        ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp", OnClickCreatePDFFromAttachments);

                    CreateWelvitorMenuItem(cbp, Strings.Menu_Settings, ".UIResources.ContextMenu.settings.png", 
                        ".UIResources.ContextMenu.settings_mask.bmp", OnClickSettingsButton );
                }
                catch (Exception e)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                    // On failure the popup is deleted along with any items already added, and the
                    // exception is not rethrown.
                    if (null != (COMObject)cbp)
                    {
                        cbp.Delete();
                    }
                }
            }
        }

        #region Menu Item handlers

        /// <summary>
        /// This OnClick implementation converts the active document to PDF and attaches it to an e-mail.
        /// </summary>
        /// <param name="button"> The invoked button. </param>
        private void OnClickCreatePDFFromAttachments(CommandBarButton button, ref bool CancelDefault )
        {
            // Uses the active document as source, like the plain create handler, but hands off to
            // CreatePDFAndAttach instead of CreatePDF.
            this.connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.ActiveDocument;
            this.connectBase.AddinManager.CreatePDFAndAttach();
        }

        #endregion

    }
}
