/*
 * Builds the classic command-bar Welvitor UI for an Outlook Inspector, but only when the inspector
 * shows a MailItem. SetupGuiMailInspector first captures the Word and HTML editors when it can,
 * then checks the inspector's "Menu Bar" for an existing Welvitor popup. Only when none is found
 * does it add a temporary toolbar and call the inherited CreateWelvitorUI. The
 * CreateWelvitorCommandBar and CreateWelvitorMenu overrides fill the toolbar and the popup with
 * four commands, always including the selected-text one. SetupEvents and ReleaseDelegates attach
 * and detach the same four handler methods, leaving out the folder command.
 */
namespace Welvitor.OfficeAddin.Net.Wrappers
{
    using System;
    using Welvitor.OfficeAddin.Net.Common.LogUtils;
    using NetOffice.MSHTMLApi;
    using NetOffice.OfficeApi;
    using NetOffice.OfficeApi.Enums;
    using NetOffice.OutlookApi;
    using NetOffice.WordApi;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    class UIClassicMailInspector : UIClassic
    {
        /// <summary>
        /// Set when setup finds a Word Document behind the inspector's editor; null when the editor
        /// is of another type, since the as-cast yields null.
        /// </summary>
        public Document WordEditor { get; private set; }
        /// <summary>
        /// Set like WordEditor, holding null when the inspector's HTML editor is not an
        /// HTMLDocument.
        /// </summary>
        public HTMLDocument HTMLEditor { get; private set; }

        public UIClassicMailInspector(IUIClassicEventHandler eventHandler)
            : base(eventHandler)
        {
        }

        public void SetupGuiMailInspector(Inspector inspector, bool bIsVisibleToolBar)
        {
            using (StackTracer tracer = new StackTracer("SetupGuiMailInspector", inspector))
            {
                // Non-mail items such as appointments or contacts get no Welvitor UI, and the
                // editor properties are left unchanged.
                if (inspector == null || !(inspector.CurrentItem is MailItem))
                {
                    return;
                }

                // Reading either editor may throw; the empty catch lets toolbar setup go on, and
                // whatever was assigned before the exception stays assigned.
                try
                {
                    this.WordEditor = inspector.WordEditor as Document;
                    this.HTMLEditor = inspector.HTMLEditor as HTMLDocument;
                }
                catch
                {
                }

                var menuBar = inspector.CommandBars["Menu Bar"];
              
                // Repeated setup on the same inspector would otherwise stack duplicate toolbars
                // and menus. The lookup works because CreateWelvitorMenu sets the popup's Caption
                // to the same Strings.Menu_Welvitor key.
                if (!this.IsWelvitorPopupExsist(menuBar))
                {
                    // Same bar settings as the Explorer UI: top position, not a menu bar,
                    // temporary.
                    var welvitorToolBar = inspector.CommandBars.Add(Strings.WelvitorToolBar, MsoBarPosition.msoBarTop, false, true);
                    this.CreateWelvitorUI(welvitorToolBar, menuBar, "Inspector");
                    welvitorToolBar.Visible = bIsVisibleToolBar;
                }
            }
        }

        /// <summary>
        /// Returns true only when the menu bar holds a control found under Strings.Menu_Welvitor
        /// that is also a CommandBarPopup.
        /// </summary>
        private bool IsWelvitorPopupExsist(CommandBar menuBar)
        {
            using (StackTracer tracer = new StackTracer("IsWelvitorPopupExsist", menuBar))
            {
                CommandBarPopup popup;
                try
                {
                    // The Controls indexer throws when nothing matches; the catch turns that into
                    // false, as does a matching control that is not a popup.
                    popup = menuBar.Controls[Strings.Menu_Welvitor] as CommandBarPopup;
                    if (popup != null)
                    {
                        return true;
                    }
                }
                catch
                {
                }

                return false;
            }
        }
        
        /// <summary>
        /// Mirrors SetupEvents for the four mail commands; a freshly built delegate still detaches
        /// because equality compares target and method.
        /// </summary>
        protected override void ReleaseDelegates()
        {
            this.CreatePDFFromEmail  -= new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromEmail);
            this.CreatePDFFromAttachments -= new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromAttachments);
            this.SettingsButton      -= new UIClassicClickEventHandler(this.EventHandler.OnClickSettingsButton);
            this.CreatePDFFromText   -= new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromText);
        }

        /// <summary>
        /// There is no folder command in the inspector, so only four events are wired here.
        /// </summary>
        protected override void SetupEvents()
        {
            this.CreatePDFFromEmail += new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromEmail);
            this.CreatePDFFromAttachments += new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromAttachments);
            this.SettingsButton += new UIClassicClickEventHandler(this.EventHandler.OnClickSettingsButton);
            this.CreatePDFFromText += new UIClassicClickEventHandler(this.EventHandler.OnClickCreatePDFFromText);
        }

        /// <summary>
        /// Unlike the Explorer version there is no version check, so the selected-text button is
        /// always created; toolbar order is attachments, email, text, settings.
        /// </summary>
        protected override void CreateWelvitorCommandBar(CommandBar welvitorToolBar, string uniqueTag)
        {
            using (StackTracer tracer = new StackTracer("CreateWelvitorCommandBar", welvitorToolBar, uniqueTag))
            {
                try
                {
                    // The caption is composed from Strings.Button_CreatePDF, a space and the
                    // command-specific string, so both resources shape the label.
                    this.CreateWelvitorToolbarButton(welvitorToolBar,
                        Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromAttachments,
                        ".UIResources.ContextMenu.context_create_pdf_from_attachments.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_attachments_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromAttachments);

                    this.CreateWelvitorToolbarButton(welvitorToolBar,
                        Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromEmail,
                        ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromEmail);

                    this.CreateWelvitorToolbarButton(welvitorToolBar,
                        Strings.Button_CreatePDFFromTextSelected,
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromText);

                    this.CreateWelvitorToolbarButton(welvitorToolBar,
                        Strings.Menu_Settings,
                        ".UIResources.ContextMenu.settings.png",
                        ".UIResources.ContextMenu.settings_mask.bmp",
                        uniqueTag,
                        OnClickSettingsButton);
                }
                catch (Exception e)
                {
                    // Removes the entire toolbar on any failure so no partial bar remains; the
                    // exception is traced and swallowed.
                    welvitorToolBar.Delete();
                    string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                    Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
                }
            }
        }

        /// <summary>
        /// Menu order is email, attachments, text, settings, which differs from the toolbar order.
        /// </summary>
        protected override void CreateWelvitorMenu(CommandBar menuBar, string uniqueTag)
        {
            using (StackTracer tracer = new StackTracer("CreateWelvitorMenu", menuBar, uniqueTag))
            {
                CommandBarPopup popup = null;

                try
                {
                    // Appended at the end of the menu bar as a temporary popup; if the cast yields
                    // null, the Caption assignment throws and the catch sees popup still null.
                    popup = menuBar.Controls.Add(MsoControlType.msoControlPopup, System.Type.Missing, System.Type.Missing, System.Type.Missing, true) as CommandBarPopup;
                    popup.Caption = Strings.Menu_Welvitor;
                    popup.Tag = Strings.Menu_Welvitor;

                    this.CreateWelvitorMenuItem(popup,
                        Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromEmail,
                        ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromEmail);

                    this.CreateWelvitorMenuItem(popup,
                        Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromAttachments,
                        ".UIResources.ContextMenu.context_create_pdf_from_attachments.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_attachments_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromAttachments);

                    this.CreateWelvitorMenuItem(popup,
                        Strings.Button_CreatePDFFromTextSelected,
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text.png",
                        ".UIResources.ContextMenu.context_create_pdf_from_selected_text_mask.bmp",
                        uniqueTag,
                        OnClickCreatePDFFromText);

                    this.CreateWelvitorMenuItem(popup,
                        Strings.Menu_Settings,
                        ".UIResources.ContextMenu.settings.png",
                        ".UIResources.ContextMenu.settings_mask.bmp",
                        uniqueTag,
                        OnClickSettingsButton);
                }
                catch (Exception e)
                {
                    // Deletes the popup only if Add succeeded, removing any items already placed
                    // in it.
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
}
