/*
 * Defines a COM-visible dual interface with a fixed GUID, so COM clients can call these members
 * through the vtable or late-bound through IDispatch; long here is a 64-bit C# integer.
 */
using System;
using System.Runtime.InteropServices;

namespace Welvitor.OfficeAddin.Net.Connect
{
    [InterfaceType( ComInterfaceType.InterfaceIsDual )]
    [Guid( "2DECC178-72D3-4F5F-A0F9-58B0674C13A3" )]
    [ComVisible( true )]
    public interface IOfficeAddinUtilities
    {
        long GeneratePreProcessInfo( String xmlFileName, String optionFileName );
        long GeneratePreProcessInfoSharp( String xmlFileName, bool convertLinks, bool convertHeadings );
        object OpenDocument( String[] sFileName );
        bool CreatePdf();
        bool SetOption( string option, object value );
        object DumpOptions();
    }

}
