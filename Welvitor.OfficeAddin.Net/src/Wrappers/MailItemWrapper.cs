/*
 * Adapts the inspector wrapper to inspectors that show a mail item. On activation it invalidates
 * four ribbon buttons so the ribbon asks for their state again. Initialize hooks the item's open,
 * write and close events, and Close unhooks them. It can also build the classic command-bar UI for
 * the inspector, and the click hooks of that UI are released when the item closes.
 */
using System;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Wrappers
{
    internal class MailItemWrapper : InspectorWrapper
    {
        private UIClassicMailInspector _uiClassic;

        #region CTOR

        public MailItemWrapper(Inspector inspector, IRibbonUI ribbonUI, bool isMailInspector)
            : base(inspector, isMailInspector)
        {
            // This runs after the base constructor has already called Initialize and hooked the
            // events, so RibbonUI is null until this line.
            RibbonUI = ribbonUI;
        }

        #endregion

        #region PROPERTIES

        public MailItem         Item        { get; private set; }
        public IRibbonUI        RibbonUI    { get; private set; }

        #endregion

        #region PROTECTED METHODS

        protected override void Activate()
        {
            base.Activate();

            if (RibbonUI != null)
            {
                RibbonUI.InvalidateControl("Button_CreatePDF");
                RibbonUI.InvalidateControl("Button_CreatePDFFromEmail");
                RibbonUI.InvalidateControl("Button_CreatePDFFromTextSelected");
                RibbonUI.InvalidateControl("Button_CreatePDFFromAttachments");
            }
        }

        protected override void Initialize()
        {
            Item = Inspector.CurrentItem as MailItem;
            // An item that is not a mail item leaves Item null, and Close checks for that before
            // unhooking.
            if (Item == null) return;

            Item.OpenEvent      += Item_Open;
            Item.WriteEvent     += Item_Write;
            Item.CloseEvent     += Item_Close;
        }

        private void Item_Close(ref bool Cancel)
        {
            if (_uiClassic != null)
            {
                // Detaches the command-bar click handlers when the item closes; _uiClassic is set
                // only if SetupClassicGui was called.
                _uiClassic.ReleaseEvents();
            }
        }

        private void Item_Write(ref bool Cancel)
        {

        }

        private void Item_Open(ref bool Cancel)
        {

        }


        protected override void Close()
        {
            if (Item != null)
            {
                Item.WriteEvent -= Item_Write;
                Item.OpenEvent  -= Item_Open;
                Item.CloseEvent -= Item_Close;
            }

            Item = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion

        #region IUI

        public override void SetupClassicGui(IUIClassicEventHandler eventHandler, bool bIsVisibleToolBar)
        {
            using (new StackTracer("SetupClassicGui", eventHandler))
            {
                // Each call builds a new classic UI object and replaces any earlier one held here.
                _uiClassic = new UIClassicMailInspector(eventHandler);

                _uiClassic.SetupGuiMailInspector(Inspector, bIsVisibleToolBar);
            }
        }

        #endregion
    }
}
