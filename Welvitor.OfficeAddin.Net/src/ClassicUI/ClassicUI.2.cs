/*
 * Builds and tears down the add-in's legacy Office CommandBar controls, and holds the click
 * handlers they call. Subclasses pass a toolbar or popup to the two virtual factory methods. Each
 * call adds one temporary button, loads its icon and optional mask, gives it a unique tag and
 * hooks a handler. The handlers write PDF options into the shared AddinManager settings and then
 * start creation, so settings are assigned before the create call. RemoveGui undoes the menu by
 * finding its popup through the tag.
 */
namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    #region Using

    using System;
    using System.Windows.Forms;
    using Welvitor.OfficeAddin.Net.Connect;
    using Welvitor.OfficeAddin.Net.Utils;
    using NetOffice;
    using NetOffice.OfficeApi;
    using NetOffice.OfficeApi.Enums;
    using Welvitor.OfficeAddin.Net.UI.Properties;

    #endregion

    public class ClassicUI
    {
        #region Members

        protected const string ContextName = "Welvitor_ContextMenu";

        /// <summary>
        /// Shared with subclasses; every click handler reaches the add-in manager through it
        /// without a null check.
        /// </summary>
        protected readonly ConnectBase connectBase;

        #endregion

        #region Constructors

        public ClassicUI(ConnectBase connectBase)
        {
            this.connectBase = connectBase;
        }

        #endregion

        /// <summary>
        /// Deletes Welvitor Menu
        /// </summary>
        /// <param name="menuBar"></param>
        protected void RemoveGui(CommandBar menuBar)
        {
            // With no bar there is nothing to delete and nothing to dispose.
            if (null == (COMObject)menuBar)
                return;

            // delete the popup control
            CommandBarControl popup = menuBar.FindControl(System.Type.Missing, System.Type.Missing, Strings.Menu_Welvitor, System.Type.Missing, false);
            // The search above matches its third argument against control tags, which the
            // PowerPoint menu sets to Strings.Menu_Welvitor; the final false limits it to the
            // bar's top-level controls. A null result means the popup is not on the bar.
            if (null != (COMObject)popup)
            {
                popup.Delete();
            }

            // This releases the NetOffice wrapper for the bar, so the caller must not use menuBar
            // afterwards.
            menuBar.Dispose();
        }

        protected virtual CommandBarButton CreateWelvitorToolbarButton(CommandBar parent, string button, 
            string resourcePath, string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            // The final true adds the button as temporary, so Office discards it when the
            // application closes instead of keeping it on the bar.
            var menuButton = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

            try
            {
                menuButton.Style = MsoButtonStyle.msoButtonIconAndCaption;
                // The resource is read as a bitmap and converted to an OLE picture, which is the
                // form the Picture property takes.
                menuButton.Picture = (stdole.Picture)((ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath))));
                // The mask is optional; a null or empty path leaves the button with only its icon.
                if (!string.IsNullOrEmpty(resourceMaskPath))
                {
                    menuButton.Mask = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as stdole.Picture;
                }

                menuButton.TooltipText = button;
                // Appending a fresh GUID gives every button a distinct tag; Office raises Click
                // for all controls sharing a tag, so one press could otherwise run several
                // handlers.
                menuButton.Tag = button + Guid.NewGuid().ToString();
                if (clickEventHandler != null)
                {
                    menuButton.ClickEvent += clickEventHandler;
                }
                menuButton.Visible = true;
            }
            catch (Exception)
            {
                // Remove the half-configured button before rethrowing, so a failure leaves no
                // blank control and the caller still sees the error.
                menuButton.Delete();
                throw;
            }

            return menuButton;
        }

        /// <summary>
        /// The "Welvitor" menu is a popup on the "Menu Bar".
        /// This function creates a menu button for this popup and sets its caption, picture and tag.
        /// </summary>
        protected virtual CommandBarButton CreateWelvitorMenuItem(CommandBarPopup parent, string menu,
            string resourcePath, string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            var menuButton = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, System.Type.Missing, System.Type.Missing, System.Type.Missing, true);

            try
            {
                menuButton.Picture = (stdole.Picture)((ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath))));
                menuButton.Style = MsoButtonStyle.msoButtonIconAndCaption;
                menuButton.Caption = menu;
                // Same unique-tag rule as the toolbar buttons; unlike them, the text goes into
                // Caption, not TooltipText.
                menuButton.Tag = menu + Guid.NewGuid().ToString();

                if (!String.IsNullOrEmpty(resourceMaskPath))
                {
                    menuButton.Mask = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as stdole.Picture;
                }
                if (clickEventHandler != null)
                {
                    menuButton.ClickEvent+= clickEventHandler;
                }
            }
            catch (Exception)
            {
                menuButton.Delete();
                throw;
            }

            return menuButton;
        }

        protected void OnClickCreatePDFFromActiveDocument(CommandBarButton button, ref bool CancelDefault)
        {
            // The data source must be set before CreatePDF, which reads the shared settings.
            this.connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.ActiveDocument;
            this.connectBase.AddinManager.CreatePDF();
        }

        protected void OnClickCreateSecurePDFFromActiveDocument(CommandBarButton button, ref bool CancelDefault)
        {
            // The secure flag is raised only around this one call and reset after it, so the next
            // plain create-PDF click is not secured.
            this.connectBase.AddinManager.SettingsCreatePDF.CreationSecure = true;
            this.connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.ActiveDocument;
            this.connectBase.AddinManager.CreatePDF();
            this.connectBase.AddinManager.SettingsCreatePDF.CreationSecure = false;
        }

        protected void OnClickSettingsButton(CommandBarButton button, ref bool CancelDefault)
        {
            this.connectBase.AddinManager.ShowAdvancedSettingsDialog();
        }
    }
}
