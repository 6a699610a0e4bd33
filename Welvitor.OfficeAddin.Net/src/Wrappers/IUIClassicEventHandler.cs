/*
 * Declares the click callback shape for classic CommandBar buttons and an interface with one
 * handler per menu command. Every handler has the same signature as UIClassicClickEventHandler, so
 * any of them can be attached through that delegate. Setting CancelDefault to true tells Office to
 * skip its built-in action for the button.
 */
using NetOffice.OfficeApi;
using System;

namespace Welvitor.OfficeAddin.Net.Wrappers
{
    /// <summary>
    /// Delegate that is used to pass event to all who subscribe it.
    /// </summary>
    /// <param name="button">button that is clicked</param>
    /// <param name="CancelDefault"> in true if need to cancel default in Office</param>
    internal delegate void UIClassicClickEventHandler( CommandBarButton button, ref bool CancelDefault );

	internal interface IUIClassicEventHandler
	{
		void OnClickCreatePDFFromEmail( CommandBarButton button, ref bool CancelDefault );
		void OnClickCreatePDFFromAttachments( CommandBarButton button, ref bool CancelDefault );
        void OnClickCreatePDFFromFolder(CommandBarButton button, ref bool CancelDefault);
        void OnClickCreatePDFFromText( CommandBarButton button, ref bool CancelDefault );
		void OnClickSettingsButton( CommandBarButton button, ref bool CancelDefault );
	}
}
