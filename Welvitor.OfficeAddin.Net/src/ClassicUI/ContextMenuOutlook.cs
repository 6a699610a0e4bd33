/*
 * Adds PDF commands to Outlook's right-click menus and removes them when the menu closes. The
 * constructor subscribes to three Outlook application events. The item and folder display handlers
 * decide which data sources apply and pass them as a bit flag to CreateContextMenu, which builds
 * one button per source. menuButtonList holds the buttons of the menu that is currently open so
 * the close handler can detach their click handlers. A click stores the chosen PDFDataSource in
 * the shared AddinManager settings and then calls its CreatePDF.
 */
using System;
using System.Collections.Generic;

using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.UI.Properties;

using NetOffice.OfficeApi;
using NetOffice.OutlookApi;

using stdole;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    /// <summary>
    /// Must be built with a ConnectBase that is really a ConnectOutlook, because every event hookup
    /// casts to it.
    /// </summary>
    public class ContextMenuOutlook
    {
        ConnectBase connectBase;
        /// <summary>
        /// Holds only the buttons of the menu currently on screen; it is refilled on each display
        /// and emptied on close.
        /// </summary>
        List<CommandBarButton> menuButtonList = new List<CommandBarButton>();

        public ContextMenuOutlook(ConnectBase connectBase)
        {
            this.connectBase = connectBase;
            ((ConnectOutlook)this.connectBase).OutlookApplication.ItemContextMenuDisplayEvent += new Application_ItemContextMenuDisplayEventHandler(OnItemContextMenuDisplayEvent);
            ((ConnectOutlook)this.connectBase).OutlookApplication.FolderContextMenuDisplayEvent += new Application_FolderContextMenuDisplayEventHandler(OnFolderContextMenuDisplayEvent);
            ((ConnectOutlook)this.connectBase).OutlookApplication.ContextMenuCloseEvent += new Application_ContextMenuCloseEventHandler (ContextMenuCloseEvent);
        }

        /// <summary>
        /// Selection is a one-based COM collection, so index 1 is the first selected item; the menu
        /// is extended only when that item is a mail item.
        /// </summary>
        private void OnItemContextMenuDisplayEvent(CommandBar commandBar, Selection Selection)
        {
            MailItem mailItem = Selection[1] as MailItem;
            if (mailItem != null)
            {
                // Both flags are set so that the menu gets the e-mail button and the attachments
                // button beneath it.
                CreateContextMenu(commandBar, "MailItem", (long)(PDFDataSource.Email | PDFDataSource.Attachments));
            }
        }
        private void OnFolderContextMenuDisplayEvent(CommandBar commandBar, Folder Folder)
        {
            // The test reads the active explorer's current folder, not the Folder argument, and
            // adds the folder command only when that folder holds mail by default.
            if (((ConnectOutlook)connectBase).ActiveExplorer.CurrentFolder.DefaultItemType == NetOffice.OutlookApi.Enums.OlItemType.olMailItem)
            {
                CreateContextMenu(commandBar, "Folder", (long)PDFDataSource.Folder);
            }
        }
        private void ContextMenuCloseEvent(NetOffice.OutlookApi.Enums.OlContextMenu contextMenu)
        {
            // Walks the list backwards so that RemoveAt never shifts an entry that has not been
            // visited yet.
            for (int i = menuButtonList.Count - 1; i >= 0; i--)
            {
                CommandBarButton btn = menuButtonList[i];
                // All four handlers are detached because the list does not record which one each
                // button got.
                btn.ClickEvent -= new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromEmail);
                btn.ClickEvent -= new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromAttachments);
                btn.ClickEvent -= new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromFolder);
                btn.ClickEvent -= new CommandBarButton_ClickEventHandler(OnClickSettings);
                menuButtonList[i] = null;
                menuButtonList.RemoveAt(i);
            }
        }
        private void CreateContextMenu(CommandBar commandBar, string uniqueTag, long dataSourcesFlag)
        {
            // Starts a new list for the menu now being shown.
            menuButtonList = new List<CommandBarButton>();
            try
            {
                CommandBarButton lastButton = null;

                if ((dataSourcesFlag & (long)PDFDataSource.Email) != 0)
                {
                    lastButton = CreateWelvitorToolbarButton(commandBar,
                                       Strings.Menu_CreatePDF + " " + Strings.Button_CreatePDFFromEmail,
                                       ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                                       uniqueTag,
                                       OnClickCreatePDFFromEmail);
                    menuButtonList.Add(lastButton);
                    // BeginGroup draws a separator above the first PDF button, keeping the added
                    // commands apart from Outlook's own.
                    lastButton.BeginGroup = true;
                    
                    // This check sits inside the e-mail branch, so an Attachments flag without
                    // Email adds no button.
                    if ((dataSourcesFlag & (long)PDFDataSource.Attachments) != 0)
                    {
                        lastButton = CreateWelvitorToolbarButton(commandBar,
                                           Strings.Menu_CreatePDF + " " + Strings.Button_CreatePDFFromAttachments,
                                           ".UIResources.ContextMenu.context_create_pdf_from_attachments.png",
                                           uniqueTag,
                                           OnClickCreatePDFFromAttachments);
                        menuButtonList.Add(lastButton);
                    }
                }

                if ((dataSourcesFlag & (long)PDFDataSource.Folder) != 0)
                {
                    lastButton = CreateWelvitorToolbarButton(commandBar,
                                       Strings.Menu_CreatePDF + " " + Strings.Button_CreatePDFFromFolder,
                                       ".UIResources.ContextMenu.context_create_pdf_from_folder.png",
                                       uniqueTag,
                                       OnClickCreatePDFFromFolder);
                    // The folder button starts the group only when no e-mail button came before
                    // it.
                    if (menuButtonList.Count == 0)
                    {
                        lastButton.BeginGroup = true;
                    }
                    menuButtonList.Add(lastButton);
                }
              
                commandBar.Visible = true;
            }
            catch { }
        }
        private CommandBarButton CreateWelvitorToolbarButton(CommandBar parent, string button, string resourcePath, string uniqueTag, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            // The last argument is CommandBarControls.Add's Temporary parameter; the other
            // optional arguments are passed as Missing.
            CommandBarButton tb = (CommandBarButton)parent.Controls.Add(NetOffice.OfficeApi.Enums.MsoControlType.msoControlButton, System.Type.Missing, System.Type.Missing, System.Type.Missing, false);
            try
            {
                tb.Caption = button;
                tb.Style = NetOffice.OfficeApi.Enums.MsoButtonStyle.msoButtonIconAndCaption;
                tb.Picture = (Picture)ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath));
                tb.TooltipText = button;
                // For example, "MailItem" followed by the caption and "_btn".
                tb.Tag = uniqueTag + button + "_btn";
                if (clickEventHandler != null)
                    tb.ClickEvent += clickEventHandler;
                tb.Visible = true;
            }
            catch (Exception)
            {
                // A half-built button is removed before the exception is rethrown, so
                // CreateContextMenu stops adding further buttons.
                tb.Delete();
                throw;
            }
            return tb;
        }  
        /// <summary>
        /// The chosen source stays in the shared settings after the call, so later conversions
        /// start from it.
        /// </summary>
        public void OnClickCreatePDFFromEmail(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.Email;
            connectBase.AddinManager.CreatePDF();
        }

        public void OnClickCreatePDFFromAttachments(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.Attachments;
            connectBase.AddinManager.CreatePDF();
        }

        public void OnClickCreatePDFFromFolder(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.Folder;
            connectBase.AddinManager.CreatePDF();
        }

        public void OnClickSettings(CommandBarButton button, ref bool CancelDefault)
        {
        }

    }

}
