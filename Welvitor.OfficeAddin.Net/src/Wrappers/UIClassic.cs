/*
 * Abstract base for the classic command-bar interface. It builds toolbar buttons and menu items
 * and records every button it hooks, paired with its click handler, so ReleaseEvents can unhook
 * them all later. CreateWelvitorUI fixes the order of work: a fresh dictionary, then the
 * subclass's SetupEvents, then the toolbar and the menu that the subclass builds. The protected
 * OnClick methods pass a click on to the matching protected event when something has subscribed,
 * and the event handler object given to the constructor is kept for subclasses to use.
 */
using System;
using System.Collections.Generic;
using NetOffice.OfficeApi;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Utils;
using stdole;

namespace Welvitor.OfficeAddin.Net.Wrappers
{
    internal abstract class UIClassic
    {
        protected event UIClassicClickEventHandler CreatePDFFromEmail;
        protected event UIClassicClickEventHandler CreatePDFFromAttachments;
        protected event UIClassicClickEventHandler CreatePDFFromFolder;
        protected event UIClassicClickEventHandler CreatePDFFromText;
        protected event UIClassicClickEventHandler SettingsButton;

        protected abstract void         ReleaseDelegates();
        protected abstract void         SetupEvents();
        protected abstract void         CreateWelvitorCommandBar(CommandBar welvitorToolBar, string uniqueTag);
        protected abstract void         CreateWelvitorMenu(CommandBar menuBar, string uniqueTag);

        public IUIClassicEventHandler EventHandler { get; private set; }

        public UIClassic(IUIClassicEventHandler eventHandler)
        {
            EventHandler = eventHandler;
        }

        #region PROTTECTED METHODS

        protected void CreateWelvitorUI(CommandBar welvitorToolBar, CommandBar menuBar, string uniqueTag)
        {
            using (new StackTracer("CreateWelvitorUI"))
            {
                // Resets the tracking dictionary before SetupEvents and the builders add entries
                // to it.
                _dictionary = new Dictionary<CommandBarButton, CommandBarButton_ClickEventHandler>();
                SetupEvents();

                CreateWelvitorCommandBar(welvitorToolBar, uniqueTag);
                CreateWelvitorMenu(menuBar, uniqueTag);
            }
        }

        public void ReleaseEvents()
        {
            // Unhooks each tracked handler from its button and then empties the dictionary, so a
            // second call finds nothing left to remove.
            foreach (var item in _dictionary)
            {
                item.Key.ClickEvent -= item.Value;
            }

            _dictionary.Clear();

            ReleaseDelegates();
        }

        protected CommandBarButton CreateWelvitorToolbarButton(
            CommandBar parent, string button,
            string bitmapFileName, string bitmapMaskFileName,
            string uniqueTag,
            CommandBarButton_ClickEventHandler clickEventHandler)
        {
            CommandBarButton addedButton = null;
            try
            {
                // Adds a temporary button (last argument true) at position 1, so each new toolbar
                // button lands in front of the ones added before it.
                addedButton = parent.Controls.Add(
                  NetOffice.OfficeApi.Enums.MsoControlType.msoControlButton, Type.Missing,
                  Type.Missing, 1, true)
                  as CommandBarButton;

                addedButton.Style   = NetOffice.OfficeApi.Enums.MsoButtonStyle.msoButtonIconAndCaption;
                addedButton.Picture = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(bitmapFileName)) as Picture;

                // The mask is optional, and a null or empty file name leaves the button without
                // one.
                if (!string.IsNullOrEmpty(bitmapMaskFileName))
                {
                  addedButton.Mask  = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(bitmapMaskFileName)) as Picture;
                }

                addedButton.TooltipText = button;
                // The appended Guid makes every tag distinct even with the same prefix and
                // caption; prefix "X" and caption "Email" give "XEmail" followed by the Guid text.
                addedButton.Tag         = uniqueTag + button + Guid.NewGuid().ToString();

                if (clickEventHandler != null)
                {
                    addedButton.ClickEvent += clickEventHandler;
                    // Only buttons that have a handler are tracked, and only those are unhooked by
                    // ReleaseEvents.
                    _dictionary.Add(addedButton, clickEventHandler);
                }

                // The button is made visible only after all setup succeeds; a failure before this
                // point deletes it in the catch.
                addedButton.Visible = true;
            }
            catch (Exception exc)
            {
                // On failure the partly built button is deleted if it was created, and the
                // exception is passed on to the caller.
                addedButton?.Delete();
                throw exc;
            }

            return addedButton;
        }

        protected CommandBarButton CreateWelvitorMenuItem(
            CommandBarPopup parent, string menu,
            string bitmapFileName, string bitmapMaskFileName,
            string uniqueTag,
            CommandBarButton_ClickEventHandler clickEventHandler)
        {
            CommandBarButton menuItem = null;
            try
            {
                // Unlike toolbar buttons, menu items give no position, so they are appended in
                // call order; they are also temporary.
                menuItem = parent.Controls.Add(
                  NetOffice.OfficeApi.Enums.MsoControlType.msoControlButton, Type.Missing,
                  Type.Missing, Type.Missing, true) as CommandBarButton;

                menuItem.Picture = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(bitmapFileName)) as Picture;

                if (!string.IsNullOrEmpty(bitmapMaskFileName))
                {
                  menuItem.Mask = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(bitmapMaskFileName)) as Picture;
                }

                menuItem.Style      = NetOffice.OfficeApi.Enums.MsoButtonStyle.msoButtonIconAndCaption;
                menuItem.Caption    = menu;
                // Uses the same tag scheme as toolbar buttons: prefix, caption, then a new Guid.
                menuItem.Tag        = uniqueTag + menu + Guid.NewGuid().ToString();

                if (clickEventHandler != null)
                {
                    menuItem.ClickEvent += clickEventHandler;
                    _dictionary.Add(menuItem, clickEventHandler);
                }
            }
            catch (Exception exc)
            {
                menuItem?.Delete();
                throw exc;
            }

            return menuItem;
        }

        #region DICTIONARY

        /// <summary>
        /// Maps each hooked button to its handler; ReleaseEvents unhooks clicks using only this
        /// record.
        /// </summary>
        private Dictionary<CommandBarButton, CommandBarButton_ClickEventHandler> _dictionary = new Dictionary<CommandBarButton, CommandBarButton_ClickEventHandler>();

        #endregion

        #endregion

        #region EVENTS HANDLERS

        /// <summary>
        /// A click is passed on only when there is a subscriber, and the ref CancelDefault carries
        /// any change a subscriber makes back to the command bar.
        /// </summary>
        protected void OnClickCreatePDFFromEmail(CommandBarButton button, ref bool CancelDefault)
        {
            if (CreatePDFFromEmail != null)
            {
                CreatePDFFromEmail.Invoke(button, ref CancelDefault);
            }
        }

        protected void OnClickCreatePDFFromAttachments(CommandBarButton button, ref bool CancelDefault)
        {
            if (CreatePDFFromAttachments != null)
            {
                CreatePDFFromAttachments.Invoke(button, ref CancelDefault);
            }
        }

        protected void OnClickCreatePDFFromFolder(CommandBarButton button, ref bool CancelDefault)
        {
            if (CreatePDFFromFolder != null)
            {
                CreatePDFFromFolder.Invoke(button, ref CancelDefault);
            }
        }

        protected void OnClickCreatePDFFromText(CommandBarButton button, ref bool CancelDefault)
        {
            if (CreatePDFFromText != null)
            {
                CreatePDFFromText.Invoke(button, ref CancelDefault);
            }
        }

        protected void OnClickSettingsButton(CommandBarButton button, ref bool CancelDefault)
        {
            if (SettingsButton != null)
            {
                SettingsButton.Invoke(button, ref CancelDefault);
            }
        }

        #endregion

    }
}
