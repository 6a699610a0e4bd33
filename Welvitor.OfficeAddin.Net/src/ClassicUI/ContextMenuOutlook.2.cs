/*
 * Adds PDF-creation buttons to Outlook's classic context menus for mail items and mail folders.
 * The constructor subscribes to the host application's item-menu, folder-menu and menu-close
 * events. The display handlers choose data-source flags from what was right-clicked and pass them
 * to CreateContextMenu, which builds the buttons and records them in menuButtonList. The close
 * handler then detaches click handlers from every recorded button and empties the list. Each click
 * handler writes a data source into the add-in manager's settings and then calls CreatePDF.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

using NetOffice.OfficeApi;
using NetOffice.OutlookApi;
using OLEnums = NetOffice.OutlookApi.Enums;
namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    public class ContextMenuOutlook
    {
        /// <summary>
        /// Must actually hold a ConnectOutlook, because the constructor and the folder handler cast
        /// it; any other ConnectBase subtype fails with InvalidCastException.
        /// </summary>
        private ConnectBase connectBase = null;
        /// <summary>
        /// Holds the buttons of the currently shown context menu so that ContextMenuCloseEvent can
        /// detach their click handlers.
        /// </summary>
        private List<CommandBarButton> menuButtonList = new List<CommandBarButton>();

        public ContextMenuOutlook(ConnectBase connectBase)
        {
            this.connectBase = connectBase;
            ((ConnectOutlook)this.connectBase).OutlookApplication.ItemContextMenuDisplayEvent += new NetOffice.OutlookApi.Application_ItemContextMenuDisplayEventHandler(OnItemContextMenuDisplayEvent);
            ((ConnectOutlook)this.connectBase).OutlookApplication.FolderContextMenuDisplayEvent += new NetOffice.OutlookApi.Application_FolderContextMenuDisplayEventHandler(OnFolderContextMenuDisplayEvent);
            ((ConnectOutlook)this.connectBase).OutlookApplication.ContextMenuCloseEvent += new NetOffice.OutlookApi.Application_ContextMenuCloseEventHandler(ContextMenuCloseEvent);
        }

        /// <summary>
        /// Only the first selected item is examined, since Outlook collections are 1-based. If it
        /// is not a MailItem, for example a contact, no buttons are added even when later items in
        /// the selection are mail.
        /// </summary>
        private void OnItemContextMenuDisplayEvent(NetOffice.OfficeApi.CommandBar commandBar, NetOffice.OutlookApi.Selection Selection)
        {
            MailItem selectedMailItem = Selection[1] as MailItem;
            if (selectedMailItem != null)
            {
                // if an email message is the selected item
                long dataSourceFlags =
                    (long)(ConnectOutlook.PDFDataSource.Email |
                           ConnectOutlook.PDFDataSource.Attachments);
                // Email and Attachments are both set, so the item menu gets two buttons.
                CreateContextMenu(commandBar, "MailItem", dataSourceFlags);
            }
        }

        /// <summary>
        /// The test reads the active explorer's current folder rather than the Folder argument. The
        /// decision therefore follows the folder open in the explorer, not necessarily the folder
        /// that was right-clicked.
        /// </summary>
        private void OnFolderContextMenuDisplayEvent(NetOffice.OfficeApi.CommandBar commandBar, NetOffice.OutlookApi.Folder Folder)
        {
            //if a mail folder is the selected item
            if (((ConnectOutlook)this.connectBase).ActiveExplorer.CurrentFolder.DefaultItemType == OLEnums.OlItemType.olMailItem)
            {
                long dataSourceFlags = (long)ConnectOutlook.PDFDataSource.Folder;
                CreateContextMenu(commandBar, "Folder", dataSourceFlags);
            }
        }

        /// <summary>
        /// The contextMenu argument is ignored, so every menu close clears the list. The loop walks
        /// backwards so that RemoveAt never shifts an index that is still to be visited. Each of
        /// the four known handlers is removed, whichever one the button actually carries.
        /// </summary>
        private void ContextMenuCloseEvent(OLEnums.OlContextMenu contextMenu)
        {
            for (int i = menuButtonList.Count - 1; i >= 0; i--)
            {
                CommandBarButton btn = menuButtonList[i];
                btn.ClickEvent -= OnClickCreatePDFFromEmail;
                btn.ClickEvent -= OnClickCreatePDFFromAttachments;
                btn.ClickEvent -= OnClickCreatePDFFromFolder;
                btn.ClickEvent -= OnClickSettings;
                menuButtonList[i] = null;
                menuButtonList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Buttons are built in a fixed order: email, then attachments, then folder. The
        /// attachments button is considered only when the Email flag is also set. For example,
        /// Email|Attachments yields two buttons with the first starting a group, while Folder alone
        /// yields one button that starts the group because the list is still empty.
        /// </summary>
        private void CreateContextMenu(NetOffice.OfficeApi.CommandBar commandBar, String uniqueTag, long dataSourcesFlag)
        {
            // Each build starts from an empty list, and the close handler works on whatever this
            // list holds.
            menuButtonList = new List<CommandBarButton>();
            // Any failure here is swallowed, including the exception rethrown by
            // CreateWelvitorToolbarButton. Buttons already added stay in the menu and in the list,
            // and the Visible assignment is skipped.
            try
            {

                CommandBarButton btn = null;
                if ((dataSourcesFlag & (long)ConnectOutlook.PDFDataSource.Email) != 0)
                {
                    btn = CreateWelvitorToolbarButton(commandBar,
                                               Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_CreatePDF + " " +
                                               Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFFromEmail,
                                               ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                                               uniqueTag,
                                               OnClickCreatePDFFromEmail);
                    menuButtonList.Add(btn);
                    // BeginGroup puts a separator above this button, setting the add-in's entries
                    // apart from Outlook's own.
                    btn.BeginGroup = true;
                    if ((dataSourcesFlag & (long)ConnectOutlook.PDFDataSource.Attachments) != 0)
                    {
                        btn = CreateWelvitorToolbarButton(commandBar,
                                                       Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_CreatePDF + " " +
                                                       Welvitor.OfficeAddin.Net.UI.Properties.Strings.
                                                           Button_CreatePDFFromAttachments,
                                                       @".UIResources.ContextMenu.context_create_pdf_from_attachments.png",
                                                       uniqueTag,
                                                       OnClickCreatePDFFromAttachments);
                        menuButtonList.Add(btn);
                    }
                }
                if ((dataSourcesFlag & (long)ConnectOutlook.PDFDataSource.Folder) != 0)
                {
                    btn = CreateWelvitorToolbarButton(commandBar,
                                               Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_CreatePDF + " " +
                                               Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFFromFolder,
                                               @".UIResources.ContextMenu.context_create_pdf_from_folder.png",
                                               uniqueTag,
                                               OnClickCreatePDFFromFolder);
                    // The count is zero only when no email button was built, so just one separator
                    // precedes the add-in's buttons.
                    if (menuButtonList.Count == 0)
                    {
                        btn.BeginGroup = true;
                    }
                    menuButtonList.Add(btn);
                }

                commandBar.Visible = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends a button to the end of parent's controls, with the Temporary argument set to
        /// false, and loads its icon from resourcePath through ImageUtilities. If setting any
        /// property fails, the button is deleted and the exception is rethrown, so no
        /// half-configured button stays in the menu.
        /// </summary>
        private CommandBarButton CreateWelvitorToolbarButton(NetOffice.OfficeApi.CommandBar parent, string button, string resourcePath, string uniqueTag,
                                                          CommandBarButton_ClickEventHandler clickEventHandler)
        {
            CommandBarButton btn = (CommandBarButton)parent.Controls.Add(NetOffice.OfficeApi.Enums.MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, false);
            try
            {
                btn.Caption = button;
                btn.Style = NetOffice.OfficeApi.Enums.MsoButtonStyle.msoButtonIconAndCaption;
                btn.Picture = (stdole.Picture)Welvitor.OfficeAddin.Net.Utils.ImageUtilities.ImageToPictureDisp(
                    Welvitor.OfficeAddin.Net.Utils.ImageUtilities.ReadBitmap(resourcePath));

                btn.TooltipText = button;
                // The tag is the menu kind followed by the caption and "_btn", for example
                // "MailItem" plus the email caption plus "_btn". The same caption therefore gets
                // different tags in the item and folder menus.
                btn.Tag = uniqueTag + button + "_btn";
                // A null handler is allowed and produces a button with no click action.
                if (clickEventHandler != null)
                    btn.ClickEvent += clickEventHandler;
                btn.Visible = true;
            }
            catch (Exception)
            {
                btn.Delete();
                throw;
            }
            return btn;
        }

        /// <summary>
        /// The data source is written to the shared settings before CreatePDF, which is how that
        /// call learns which source was chosen.
        /// </summary>
        public void OnClickCreatePDFFromEmail(NetOffice.OfficeApi.CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.Email;
            connectBase.AddinManager.CreatePDF();
        }

        public void OnClickCreatePDFFromAttachments(NetOffice.OfficeApi.CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.Attachments;
            connectBase.AddinManager.CreatePDF();
        }

        public void OnClickCreatePDFFromFolder(NetOffice.OfficeApi.CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.Folder;
            connectBase.AddinManager.CreatePDF();
        }

        public void OnClickSettings(NetOffice.OfficeApi.CommandBarButton button, ref bool CancelDefault)
        {
        }
    }
}
