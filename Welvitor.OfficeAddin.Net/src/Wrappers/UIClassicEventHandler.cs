/*
 * Turns classic command-bar clicks into add-in actions. Each create handler sets the PDF data
 * source on the shared create settings and then calls CreatePDF, while the settings button opens
 * the advanced settings dialog. All work goes through the AddinManager of the ConnectOutlook
 * instance given to the constructor, which is read on every click.
 */
using NetOffice.OfficeApi;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Connect;

namespace Welvitor.OfficeAddin.Net.Wrappers
{
    internal class UIClassicEventHandler : IUIClassicEventHandler
    {
        public ConnectOutlook ConnectOutlook { get; private set; }

        public UIClassicEventHandler(ConnectOutlook connectOutlook)
        {
            ConnectOutlook = connectOutlook;
        }

        #region IUIClassicEventHandler

        public void OnClickCreatePDFFromEmail(CommandBarButton button, ref bool CancelDefault)
        {
            // The source is written before CreatePDF runs and stays set afterwards, so the most
            // recent click decides it.
            ConnectOutlook.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.CurrentEmail;
            ConnectOutlook.AddinManager.CreatePDF();
        }

        public void OnClickCreatePDFFromAttachments(CommandBarButton button, ref bool CancelDefault)
        {
            ConnectOutlook.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.CurrentAttachments;
            ConnectOutlook.AddinManager.CreatePDF();
        }

        public void OnClickCreatePDFFromFolder(CommandBarButton button, ref bool CancelDefault)
        {
            ConnectOutlook.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.CurrentFolder;
            ConnectOutlook.AddinManager.CreatePDF();
        }

        public void OnClickCreatePDFFromText(CommandBarButton button, ref bool CancelDefault)
        {
            ConnectOutlook.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.SelectedText;
            ConnectOutlook.AddinManager.CreatePDF();
        }

        public void OnClickSettingsButton(CommandBarButton button, ref bool CancelDefault)
        {
            ConnectOutlook.AddinManager.ShowAdvancedSettingsDialog();
        }

        #endregion
    }
}
