/*
 * Delegates for inspector wrapper events; the Guid identifies a wrapper, so the closed event
 * carries only that id and whether the inspector showed mail.
 */
using NetOffice.OutlookApi;
using System;

namespace Welvitor.OfficeAddin.Net.Wrappers
{
    internal delegate void InspectorWrapperActivatedEventHandler( Inspector inspector, Guid id );

    internal delegate void InspectorWrapperClosedEventHandler( Guid id, bool isMailInspector );

    internal delegate void InspectorWrapperDeActivatedEventHandler( Inspector inspector );
}
