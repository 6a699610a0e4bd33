/*
 * Builds the classic command-bar Welvitor UI for an Outlook Explorer window. SetupGuiExplorer
 * records the Office version, adds a temporary top toolbar and looks up the "Menu Bar" command
 * bar. It passes both to the inherited CreateWelvitorUI, then shows or hides the toolbar. The
 * CreateWelvitorCommandBar and CreateWelvitorMenu overrides fill the toolbar and a popup menu with
 * the same commands, adding the selected-text command only for versions above Office11.
 * SetupEvents and ReleaseDelegates attach and detach the event handler's five click methods, and
 * the stored version must be set before either create override runs.
 */
namespace Welvitor.OfficeAddin.Net.Wrappers
{
    using System;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using NetOffice.OfficeApi;
    using NetOffice.OfficeApi.Enums;
    using NetOffice.OutlookApi;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    class UIClassicExplorer : UIClassic
    {
        /// <summary>
        /// Assigned only when SetupGuiExplorer receives a non-null explorer; it is the window whose
        /// CommandBars collection gets the toolbar.
        /// </summary>
        private Explorer ActiveExplorer;
        /// <summary>
        /// Read by both create overrides to decide on the selected-text command; until
        /// SetupGuiExplorer runs it holds the enum's default value.
        /// </summary>
        private OfficeVersion ApplicationVersion;

        public UIClassicExplorer(IUIClassicEventHandler eventHandler)
            : base(eventHandler)
        {
        }
        
        /// <summary>
        /// The parameter ApplicationVersion shadows the field of the same name, which is why the
        /// field is written through this.
        /// </summary>
        public void SetupGuiExplorer(Explorer activeExplorer, OfficeVersion ApplicationVersion, bool bIsVisibleToolBar)
        {
            using (StackTracer tracer = new StackTracer("SetupGuiExplorer"))
            {
                // Stored before the null check, so even a call with a null explorer updates the
                // version that later create calls compare against.
                this.ApplicationVersion = ApplicationVersion;
                if (activeExplorer == null)
                {
                    return;
                }

                this.ActiveExplorer = activeExplorer;
                // Arguments are name, position msoBarTop, MenuBar false and Temporary true, so
                // this is an ordinary toolbar that Office discards when the application closes
                // instead of persisting it.
                var welvitorToolBar = this.ActiveExplorer.CommandBars.Add(Strings.WelvitorToolBar, MsoBarPosition.msoBarTop, false, true);
                // The popup menu built by CreateWelvitorMenu is attached to this bar, looked up by
                // its name.
                var menuBar = this.ActiveExplorer.CommandBars["Menu Bar"];
                this.CreateWelvitorUI(welvitorToolBar, menuBar, "Explorer");
                // Visibility is applied only after the UI is built, so the flag decides whether
                // the already filled toolbar is shown and never whether it is created.
                welvitorToolBar.Visible = bIsVisibleToolBar;
            }
        }

        /// <summary>
        /// Must remove exactly the handlers SetupEvents adds; a freshly constructed delegate still
        /// unsubscribes because delegates compare equal when their target and method match. Keep
        /// this list in step with SetupEvents, or a handler stays attached.
        /// </summary>
        protected override void ReleaseDelegates()
        {
            this.CreatePDFFromEmail  -= new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromEmail);
            this.CreatePDFFromAttachments -= new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromAttachments);
            this.CreatePDFFromFolder -= new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromFolder);
            this.SettingsButton      -= new UIClassicClickEventHandler(this.EventHandler.OnClickSettingsButton);
            this.CreatePDFFromText   -= new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromText);
        }

        /// <summary>
        /// Routes each click event to the matching method of the handler given to the constructor.
        /// A second call without ReleaseDelegates in between would subscribe each method twice,
        /// running it twice per click.
        /// </summary>
        protected override void SetupEvents()
        {
            this.CreatePDFFromEmail  += new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromEmail);
            this.CreatePDFFromAttachments += new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromAttachments);
            this.CreatePDFFromFolder += new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromFolder);
            this.SettingsButton      += new UIClassicClickEventHandler(this.EventHandler.OnClickSettingsButton);
            this.CreatePDFFromText   += new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromText);
        }

        /// <summary>
        /// Toolbar order is attachments, folder, email, settings, then selected text when the
        /// version allows it; each button carries the same uniqueTag.
        /// </summary>
        protected override void CreateWelvitorCommandBar(CommandBar welvitorToolBar, string uniqueTag)
        {
            try
            {
                this.CreateWelvitorToolbarButton(welvitorToolBar,
                    Strings.Button_CreatePDFFromAttachmentsSelected,
                    ".UIResources.ContextMenu.context_create_pdf_from_attachments.png",
                    ".UIResources.ContextMenu.context_create_pdf_from_attachments_mask.bmp",
                    uniqueTag,
                    OnClickCreatePDFFromAttachments);

                this.CreateWelvitorToolbarButton(welvitorToolBar,
                    Strings.Button_CreatePDFFromFolderSelected,
                    ".UIResources.ContextMenu.context_create_pdf_from_folder.png",
                    ".UIResources.ContextMenu.context_create_pdf_from_folder_mask.bmp",
                    uniqueTag,
                    OnClickCreatePDFFromFolder);

                this.CreateWelvitorToolbarButton(welvitorToolBar,
                    Strings.Button_CreatePDFFromEmailSelected,
                    ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                    ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                    uniqueTag,
                    OnClickCreatePDFFromEmail);

                this.CreateWelvitorToolbarButton(welvitorToolBar,
                    Strings.Menu_Settings,
                    ".UIResources.ContextMenu.settings.png",
                    ".UIResources.ContextMenu.settings_mask.bmp",
                    uniqueTag,
                    OnClickSettingsButton);

                // For Office11 and below the text button is skipped, so those toolbars end with
                // the settings button.
                if (ApplicationVersion > OfficeVersion.Office11)
                {
                    this.CreateWelvitorToolbarButton(welvitorToolBar,
                        Strings.Button_CreatePDFFromTextSelected,
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromText);
                }
            }
            catch (Exception e)
            {
                // Any failure removes the whole toolbar, so no half-filled bar is left behind; the
                // error is only traced, not rethrown, and setup continues with the menu.
                welvitorToolBar.Delete();
                string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
            }
        }

        /// <summary>
        /// Adds a "Welvitor" popup to the menu bar with the items email, folder, attachments,
        /// settings and, above Office11, selected text, in an order that differs from the toolbar.
        /// </summary>
        protected override void CreateWelvitorMenu(CommandBar menuBar, string uniqueTag)
        {
            // Declared outside the try so the catch block can remove a popup that was created
            // before the failure.
            CommandBarPopup popup = null;

            try
            {
                // Id, Parameter and Before are left missing, so the popup is appended at the end;
                // Temporary true keeps it from being saved. If the cast yields null, the next line
                // throws, and the catch finds popup null and deletes nothing.
                popup = menuBar.Controls.Add(MsoControlType.msoControlPopup, System.Type.Missing, System.Type.Missing, System.Type.Missing, true) as CommandBarPopup;
                popup.Caption = Strings.Menu_Welvitor;
                popup.Tag = Strings.Menu_Welvitor;

                this.CreateWelvitorMenuItem(popup,
                    Strings.Button_CreatePDFFromEmailSelected,
                    ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                    ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                    uniqueTag,
                    OnClickCreatePDFFromEmail);

                this.CreateWelvitorMenuItem(popup,
                    Strings.Button_CreatePDFFromFolderSelected,
                    ".UIResources.ContextMenu.context_create_pdf_from_folder.png",
                    ".UIResources.ContextMenu.context_create_pdf_from_folder_mask.bmp",
                    uniqueTag,
                    OnClickCreatePDFFromFolder);

                this.CreateWelvitorMenuItem(popup,
                    Strings.Button_CreatePDFFromAttachmentsSelected,
                    ".UIResources.ContextMenu.context_create_pdf_from_attachments.png",
                    ".UIResources.ContextMenu.context_create_pdf_from_attachments_mask.bmp",
                    uniqueTag,
                    OnClickCreatePDFFromAttachments);

                this.CreateWelvitorMenuItem(popup,
                    Strings.Menu_Settings,
                    ".UIResources.ContextMenu.settings.png",
                    ".UIResources.ContextMenu.settings_mask.bmp",
                    uniqueTag,
                    OnClickSettingsButton);

                if (ApplicationVersion > OfficeVersion.Office11)
                {
                    this.CreateWelvitorMenuItem(popup,
                        Strings.Button_CreatePDFFromTextSelected,
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromText);
                }
            }
            catch (Exception e)
            {
                // Only a popup that was actually added is deleted; a failure inside Add leaves
                // nothing to clean up.
                if (popup != null)
                {
                    popup.Delete();
                }

                string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
            }
        }
    }
}
