/*
 * Holds the shared building blocks of the classic interface. Two helpers add an icon-and-caption
 * button to a toolbar or a popup menu, a remover takes the add-in's menu down, and the click
 * handlers route to the connect object's AddinManager. On any failure, both creation helpers
 * delete the half-built control and rethrow, leaving cleanup of the surrounding toolbar or menu to
 * the caller.
 */
using System;
using System.Runtime.InteropServices;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using System.Reflection;
using stdole;
using _CommandBarButton = NetOffice.OfficeApi._CommandBarButton;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    public class ClassicUI
    {
        #region Fields

        protected const string ContextName = "Welvitor_ContextMenu";
        /// <summary>
        /// Gives every click handler access to the AddinManager and its shared settings.
        /// </summary>
        protected readonly ConnectBase connectBase;

        #endregion

        #region Constructor

        public ClassicUI(ConnectBase connectBase)
        {
            this.connectBase = connectBase;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Searches only the top-level controls of the given bar for one whose Tag equals
        /// Strings.Menu_Welvitor and deletes it if found. It then disposes the bar wrapper. A null
        /// bar is ignored.
        /// </summary>
        protected void RemoveGui(CommandBar menuBar)
        {
            if(menuBar == null)
            {
                return;
            }

            var control = menuBar.FindControl(Type.Missing, Type.Missing, Strings.Menu_Welvitor, Type.Missing, false);
            if(null != control)
            {
                control.Delete();
            }

            menuBar.Dispose();
        }

        protected virtual CommandBarButton CreateWelvitorToolbarButton(CommandBar parent, string button,
            string resourcePath, string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            // The final true makes the control temporary, so Office removes it when the
            // application closes instead of keeping it.
            var toolbarButton = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            try
            {
                toolbarButton.Style = MsoButtonStyle.msoButtonIconAndCaption;
                toolbarButton.Picture =
                    (Picture)ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath));
                if(!string.IsNullOrEmpty(resourceMaskPath))
                {
                    toolbarButton.Mask =
                        ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as Picture;
                }

                toolbarButton.TooltipText = button;
                // Appending a new GUID makes each tag unique, even when the same caption appears
                // on both the toolbar and the menu.
                toolbarButton.Tag = button + Guid.NewGuid();

                if(clickEventHandler != null)
                {
                    toolbarButton.ClickEvent += clickEventHandler;
                }

                toolbarButton.Visible = true;
            }
            catch(Exception)
            {
                // The half-configured button is removed before the exception is rethrown, so a
                // failed call leaves nothing behind on the bar.
                toolbarButton.Delete();

                throw;
            }

            return toolbarButton;
        }

        /// <summary>
        /// Builds the item the same way as the toolbar button, but the text goes into Caption
        /// instead of TooltipText, and Visible is not set explicitly.
        /// </summary>
        protected virtual CommandBarButton CreateWelvitorMenuItem(CommandBarPopup parent, string menu, string resourcePath,
            string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            var menuItem = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            try
            {
                menuItem.Picture = (Picture)ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath));
                menuItem.Style = MsoButtonStyle.msoButtonIconAndCaption;

                menuItem.Caption = menu;
                //To better identify the object afterwards.
                menuItem.Tag = menu + Guid.NewGuid();
                if(!string.IsNullOrEmpty(resourceMaskPath))
                {
                    menuItem.Mask =
                        ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as Picture;
                }

                if(clickEventHandler != null)
                {
                    menuItem.ClickEvent += clickEventHandler;
                }
            }
            catch(Exception)
            {
                //This will remove button
                menuItem.Delete();

                throw;
            }

            return menuItem;
        }

        protected void OnClickCreatePDFFromActiveDocument(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.ActiveDocument;
            connectBase.AddinManager.CreatePDF();
        }

        protected void OnClickCreateSecurePDFFromActiveDocument(CommandBarButton button, ref bool CancelDefault)
        {
            // CreationSecure is switched on only for this one run and reset afterwards, so later
            // plain Create PDF clicks produce unsecured PDFs again.
            connectBase.AddinManager.SettingsCreatePDF.CreationSecure = true;
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.ActiveDocument;
            connectBase.AddinManager.CreatePDF();
            connectBase.AddinManager.SettingsCreatePDF.CreationSecure = false;
        }

        protected void OnClickSettingsButton(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.ShowAdvancedSettingsDialog();
        }

        #endregion
    }
}
