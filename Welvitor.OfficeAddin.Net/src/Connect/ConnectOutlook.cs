/*
 * Hosts a COM add-in inside Outlook that creates PDFs from mail items, folders, selected text or
 * attachments. OnConnection wraps the host Application with NetOffice, parses its major version,
 * hooks the attachment context-menu and new-inspector events and builds the add-in manager, and
 * OnStartupComplete then adds a classic toolbar for versions below Office14. The ribbon callbacks
 * read and write the shared PDF settings (data source, grouping, links, attachment embedding) and
 * hand the work to AddinManager.CreatePDF or CreatePDFAndAttach. Explorer, inspector and editor
 * events keep the focus flag, the activated inspector and the lazily cached inspector and editor
 * documents current, and end in ribbon invalidation so Office asks the callbacks again.
 * DisposeObjects clears those caches whenever the window or selection changes, and CloseApp
 * releases the COM wrappers at unload.
 */
using System.Windows.Forms;
using Extensibility;
using NetOffice;
using NetOffice.OfficeApi.Enums;
using NetOffice.OutlookApi;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.ClassicUI;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Wrappers;
using Outlook = NetOffice.OutlookApi;
using LogUtils = Welvitor.OfficeAddin.Net.Common.LogUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using stdOle = stdole;

namespace Welvitor.OfficeAddin.Net.Connect
{
    /// <summary>
    /// COM-visible add-in class, registered under ProdId and the fixed class GUID. Office creates
    /// it, calls the IDTExtensibility2 members on load and unload, and calls the ribbon callbacks
    /// that are overridden from ConnectBase below. One instance holds all explorer, inspector and
    /// editor state for the session.
    /// </summary>
    [ProgId(ProdId)]
    [Guid("18A1C24F-A89F-403C-AADD-D47713652988")]
    [ComVisible(true)]
    public class ConnectOutlook : ConnectBase, IDTExtensibility2, NetOffice.OfficeApi.IRibbonExtensibility
    {
        #region Constructor

        /// <summary>
        /// COM needs a public parameterless constructor to create the instance. All setup waits for
        /// OnConnection, because the host Application object only arrives there.
        /// </summary>
        public ConnectOutlook()
        {
        }

        #endregion //Constructor

        #region Members
        
        /// <summary>
        /// Programmatic identifier used by the ProgId attribute on the class; the registration
        /// records this string for the class.
        /// </summary>
        public const string ProdId = "LanviTiaProfessional.MSOutlookAddin11";

        /// <summary>
        /// Name of the embedded ribbon XML resource. GetCustomUI prefixes it with the ribbon
        /// resource folder before reading it.
        /// </summary>
        private const string RibbonUIXml = "RibbonOutlook.xml";

        /// <summary>
        /// Namespace of the older customUI schema. DowngradeRibbonXmlTo2007 puts it in place of the
        /// newer namespace.
        /// </summary>
        private const string Office2007AndBelowSchema = "http://schemas.microsoft.com/office/2006/01/customui";

        /// <summary>
        /// Namespace the stored ribbon XML is written against. The XML keeps it unchanged for
        /// Office14 and above.
        /// </summary>
        private const string Office2010AndAboveSchema = "http://schemas.microsoft.com/office/2009/07/customui";

        /// <summary>
        /// Last known result of GetEnabledMultipleEmail. It starts true, so a first selection of
        /// several mails changes nothing. OnSelectionChange only touches the grouping when a new
        /// result differs from this one.
        /// </summary>
        bool enabledMultipleEmails = true;
        /// <summary>
        /// Grouping the user had before multi-mail grouping was forced to one PDF per mail; it is
        /// restored when several mails are selected again. Until the first switch it holds the
        /// enum's default value.
        /// </summary>
        GroupingPDF beforeDisabledMultipleEmails;
        /// <summary>
        /// Legacy context-menu helper. OnConnection creates it only for versions below Office14,
        /// and CloseApp drops the reference.
        /// </summary>
        ContextMenuOutlook contextMenu = null;

        #endregion //Members

        #region Properties

        /// <summary>
        /// The collection stays in a field for the add-in's lifetime, so OnBeginShutdown can remove
        /// the NewInspectorEvent subscription that OnConnection made on it.
        /// </summary>
        private NetOffice.OutlookApi.Inspectors _inspectors;

        /// <summary>
        /// Inspector last reported active by a wrapper, or the only inspector open at connection.
        /// CommandBars_OnUpdateEvent and GetActiveInspector read it, and wrapper_Closed clears it
        /// when its id closes.
        /// </summary>
        private NetOffice.OutlookApi.Inspector _activatedInspector;
        /// <summary>
        /// Wrapper id that belongs to _activatedInspector. It is Guid.Empty while no inspector is
        /// tracked, and wrapper_Closed resets it to that value.
        /// </summary>
        private Guid _activatedInspectorId;

        /// <summary>
        /// Live inspector wrappers keyed by wrapper Id. Entries are assigned by key, so wrapping
        /// the same id again replaces the entry instead of throwing as Add would.
        /// </summary>
        private Dictionary<Guid, InspectorWrapper> _wrappedInspectors;

        /// <summary>
        /// Classic explorer toolbar UI. OnStartupComplete builds it only for versions below
        /// Office14.
        /// </summary>
        private UIClassicExplorer _explorerUI;

        /// <summary>
        /// Guard for WrapMailInspector. It is set before wrapping so later calls return at once,
        /// and it is reset only when wrapping throws, which allows a retry.
        /// </summary>
        bool bIsWrapMailInspector = false;
        /// <summary>
        /// Cache behind MailInspector. DisposeObjects releases and clears it, together with the two
        /// editor caches, whenever the active window or selection changes.
        /// </summary>
        NetOffice.OutlookApi._Inspector mailInspector = null;
        NetOffice.WordApi.Document wordEditorDoc = null;
        NetOffice.MSHTMLApi.HTMLDocument htmlEditorDoc = null;
        MailItem mailForHandlers = null;

        /// <summary>
        /// Read from app data in OnStartupComplete. When true, MailInspector takes nothing from the
        /// explorer selection, and GetVisible hides the selected-text button outside inspectors.
        /// </summary>
        bool bDisabledCreationFromSelectedText;

        /// <summary>
        /// Cache behind ActiveExplorer. OnClose clears it while other explorers remain open.
        /// </summary>
        private NetOffice.OutlookApi.Explorer _activeExplorer;

        public NetOffice.WordApi.Document WordEditorDoc
        {
            // Built lazily and only when the mail inspector edits with Word. The Word
            // application's selection-change event is hooked each time the cache is refilled, so
            // moving the text selection re-evaluates the ribbon through InvalidateRibbon. A COM
            // failure disposes the partial object and yields null, and a null cache is tried again
            // on the next access.
            get
            {
                if (null == wordEditorDoc)
                {
                    try
                    {
                        // Checking EditorType first avoids asking for WordEditor on inspectors
                        // that use another editor; those return null here.
                        if (null != MailInspector && NetOffice.OutlookApi.Enums.OlEditorType.olEditorWord == MailInspector.EditorType)
                        {
                            wordEditorDoc = MailInspector.WordEditor as NetOffice.WordApi.Document;
                            wordEditorDoc.Application.WindowSelectionChangeEvent += new NetOffice.WordApi.Application_WindowSelectionChangeEventHandler(OnSelectionChangeWordDoc);
                        }
                    }
                    catch (Exception )
                    {
                        if (null != wordEditorDoc)
                        {
                            wordEditorDoc.Dispose();
                        }
                        wordEditorDoc = null;
                    }
                }
                return wordEditorDoc;
            }
        }

        public NetOffice.MSHTMLApi.HTMLDocument HTMLEditorDoc
        {
            // Same lazy pattern as WordEditorDoc, but for inspectors with the HTML editor. It
            // hooks the document's onselectionchange so that selecting text refreshes the ribbon.
            // Any other editor type, or a failing COM call, gives null.
            get
            {
                if (null == htmlEditorDoc)
                {
                    try
                    {
                        if (null != MailInspector && NetOffice.OutlookApi.Enums.OlEditorType.olEditorHTML == MailInspector.EditorType)
                        {
                            htmlEditorDoc = MailInspector.HTMLEditor as NetOffice.MSHTMLApi.HTMLDocument;
                            htmlEditorDoc.onselectionchangeEvent += new NetOffice.MSHTMLApi.HTMLDocument_onselectionchangeEventHandler(OnSelectionChangeHTMLDoc);
                        }
                    }
                    catch (Exception )
                    {
                        if (null != htmlEditorDoc)
                        {
                            htmlEditorDoc.Dispose();
                        }
                        htmlEditorDoc = null;
                    }
                }
                return htmlEditorDoc;
            }
        }

        public NetOffice.OutlookApi._Inspector MailInspector
        {
            // Chooses the mail window the PDF actions work on. While the explorer has focus, it
            // takes the inspector of the first selected item if that item is a MailItem (Outlook
            // collections start at index 1). Otherwise it takes the application's active
            // inspector. When creation from selected text is disabled, the explorer path leaves it
            // null. The result stays cached until DisposeObjects.
            get
            {
                if ( null == mailInspector)
                {
                    try
                    {
                        try
                        {
                            if (IsActiveExplorerInFocus)
                            {
                                // The selection is wrapped in a using block, so it is disposed as
                                // soon as the first item has been read; only the inspector taken
                                // from it is kept.
                                using (var selection = new Wrappers.ComUtils.AutoReleaseNetOffice<Selection>(ActiveExplorer.Selection))
                                {
                                    if (!bDisabledCreationFromSelectedText && selection.NetOfficeObject.Count > 0)
                                    {
                                        // A first item that is not a MailItem gives null, so the
                                        // explorer path yields an inspector only for mail.
                                        mailInspector = (selection.NetOfficeObject[1] as MailItem) != null ? (selection.NetOfficeObject[1] as MailItem).GetInspector : null;
                                    }
                                }
                            }
                            else
                                mailInspector = OutlookApplication.ActiveInspector();
                        }
                        catch (Exception )
                        {
                            mailInspector = null;
                        }
                    }
                    catch (Exception )
                    {
                        if (null != mailInspector)
                        {
                            mailInspector.Dispose(true);
                        }
                        mailInspector = null;
                    }
                }
                return mailInspector;
            }
        }

        /// <summary>
        /// Set once in OnConnection from the host object Office passes in. The explorer, inspectors
        /// and editor documents used here are all obtained through it.
        /// </summary>
        public Outlook.Application OutlookApplication { get; private set; }

        public Outlook.Explorer ActiveExplorer
        {
            // Fetched lazily, then hooked to the explorer's activate, deactivate, close and
            // selection-change events; a successful fetch also marks the explorer as in focus. An
            // exception returns null without caching, so the next access tries again. OnClose
            // clears the cache while another explorer remains, so the next access hooks that
            // explorer.
            get
            {
                if ( null == _activeExplorer )
                {
                    try
                    {
                        _activeExplorer = OutlookApplication.ActiveExplorer();
                        if (_activeExplorer != null)
                        {
                            LogUtils.Tracer.Instance.TraceWL3("\tActiveExplorer(NetOffice) created success: {0}", _activeExplorer);
                            // These four handlers drive the focus flag, the toolbar-visibility
                            // save, add-in shutdown and selection-based ribbon refreshes.
                            _activeExplorer.ActivateEvent += new Outlook.Explorer_ActivateEventHandler(OnActivate);
                            _activeExplorer.DeactivateEvent += new Outlook.Explorer_DeactivateEventHandler(OnDeactivate);
                            _activeExplorer.CloseEvent += new Outlook.Explorer_CloseEventHandler(OnClose);
                            _activeExplorer.SelectionChangeEvent += new Outlook.Explorer_SelectionChangeEventHandler(OnSelectionChange);

                            IsActiveExplorerInFocus = true;
                        }
                        else
                        {
                            LogUtils.Tracer.Instance.TraceWL3("\tActiveExplorer(NetOffice) created fail.");
                        }
                    }
                    catch (Exception _Ex)
                    {
                        LogUtils.Tracer.Instance.TraceWL3("\tConnectOutlook.get_ActiveExplorer() exception: {0}", _Ex.Message);
                        return null;
                    }
                }
                return _activeExplorer;
            }
        }

        /// <summary>
        /// Attachments chosen in the attachment context menu. OnAttachmentContextMenuDisplay stores
        /// them, and the attachment-selection branch of OnAction uses them. OnContextMenuClose and
        /// OnAction dispose the selection and clear it.
        /// </summary>
        public _AttachmentSelection AttachmentSelection { get; private set; }

        /// <summary>
        /// This is used to indentify if the explorer is the active window. 
        /// The purpose is to identify what data must be used to create the PDF. If it is Attachments or Selected Folder.
        /// </summary>
        public bool IsActiveExplorerInFocus { get; set; }


        #endregion //Properties

        #region NetOffice TypeConverter methods

        /// <summary>
        /// Public no-op. The IDTExtensibility2 notification itself goes to the explicit interface
        /// implementation further down, which is also empty.
        /// </summary>
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        #endregion

        #region IDTExtensibility2

        /// <summary>
        /// Implements the OnConnection method of the IDTExtensibility2 interface. 
        /// Receives notification that the Add-in is being loaded. 
        /// </summary>
        /// <param name="Application">
        /// Root object of the host application.
        /// </param>
        /// <param name="ConnectMode">
        /// Describes how the Add-in is being loaded.
        /// </param>
        /// <param name="AddInInst">
        /// The Add-in's AddIn object in host application's AddIns collection.
        /// </param>
        /// <param name="custom">
        /// Array of parameters that are host application specific.
        /// </param>
        void IDTExtensibility2.OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            // Order matters here. The external add-in object and the Application wrapper come
            // first. The version and the string map are set before any inspector is wrapped,
            // because WrapInspector and the ribbon labels read them. AddinManager is created
            // before InitOfficeSettings. A failure shows a message box, logs the error and leaves
            // the add-in partly initialised.
            using (var _tracer = new StackTracer("OnConnection", Application, ConnectMode, AddInInst, custom))
            {
                try
                {
                    InitExternalAddinObject(AddInInst, this);

                    // Wraps the raw COM Application passed by Office in a NetOffice object with no
                    // parent.
                    OutlookApplication = new NetOffice.OutlookApi.Application(null, Application);
                    LogUtils.Tracer.Instance.TraceWL3("Outlook NetOffice object: {0}", OutlookApplication);

                    int iAppValue;
                    // Only the text before the first dot is parsed. If that text is not an
                    // integer, TryParse leaves 0, and the cast still succeeds, so every later
                    // version comparison sees the enum value 0.
                    int.TryParse(OutlookApplication.Version.Split(new[] { '.' })[0], out iAppValue);
                    ApplicationVersion = (OfficeVersion)iAppValue;
                    LogUtils.Tracer.Instance.TraceWL3("Outlook NetOffice parsed version: {0}", ApplicationVersion);

                    CultureHelper.InitializeCulture();
                    FillStringMap();

                    // The attachment context-menu display event fills AttachmentSelection, and the
                    // context-menu close event releases it.
                    OutlookApplication.AttachmentContextMenuDisplayEvent += new NetOffice.OutlookApi.Application_AttachmentContextMenuDisplayEventHandler(OnAttachmentContextMenuDisplay);
                    OutlookApplication.ContextMenuCloseEvent += new NetOffice.OutlookApi.Application_ContextMenuCloseEventHandler(OnContextMenuClose);

                    _wrappedInspectors = new Dictionary<Guid, InspectorWrapper>();
                    _inspectors = OutlookApplication.Inspectors;
                    // New inspectors are hooked before the open ones are enumerated, so windows
                    // opened from now on are wrapped too.
                    _inspectors.NewInspectorEvent += new Outlook.Inspectors_NewInspectorEventHandler(WrapInspector);
                    foreach (NetOffice.OutlookApi.Inspector _inspector in _inspectors)
                    {
                        WrapInspector(_inspector);

                        // The count does not change inside the loop, so an inspector is recorded
                        // only when exactly one was open at connection time. With several open,
                        // none counts as activated until a wrapper reports activation.
                        if (_inspectors.Count == 1)
                        {
                            _activatedInspector = _inspector;
                        }
                    }

                    AddinManager = new AddinManagerOutlook(this);
                    InitOfficeSettings();

                    // Versions below Office14 get the legacy context-menu helper. GetVisible hides
                    // the ribbon context-menu entries for the same versions.
                    if (ApplicationVersion < OfficeVersion.Office14)
                    {
                        contextMenu = new ContextMenuOutlook(this);
                    }
                }
                catch (Exception _Ex)
                {
                    // The error text is the localized prefix, two line breaks, then the exception
                    // message. The other user-facing error boxes in this class use the same
                    // layout.
                    string strMessage = string.Format(CultureInfo.InvariantCulture, "{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, _Ex.Message);
                    MessageBox.Show(strMessage, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                }
            }
        } // OnConnection

        /// <summary>
        /// Implements the OnDisconnection method of the IDTExtensibility2 interface. 
        /// Receives notification that the Add-in is being unloaded. 
        /// </summary>
        /// <param name="RemoveMode">
        /// Describes how the Add-in is being unloaded.
        /// </param>
        /// <param name="custom">
        /// Array of parameters that are host application specific.
        /// </param>
        void IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            // Unload path: all held COM wrappers are released through CloseApp.
            using (var _tracer = new StackTracer("OnDisconnection", RemoveMode, custom))
            {
                CloseApp();
            }
        } // OnDisconnection

        /// <summary>
        /// Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        /// Receives notification that the Add-in is being loaded.
        /// </summary>
        /// <param name="custom">
        /// Array of parameters that are host application specific.
        /// </param>
        void IDTExtensibility2.OnStartupComplete(ref Array custom)
        {
            // Runs after the host has finished loading. The selected-text setting is read first,
            // then the base start-up runs. For versions below Office14, the classic toolbar is
            // then built on the active explorer with the toolbar visibility saved in the Outlook
            // settings.
            using (var _tracer = new StackTracer("OnStartupComplete"))
            {
                try
                {
                    bDisabledCreationFromSelectedText = WelvitorAppData.IsDisabledOutlookCreationFromSelectedText();

                    StartUpApp();

                    if (ApplicationVersion < OfficeVersion.Office14)
                    {
                        _explorerUI = new UIClassicExplorer(new UIClassicEventHandler(this));
                        // Reading ActiveExplorer here also fetches the explorer and hooks its
                        // events if they are not cached yet.
                        _explorerUI.SetupGuiExplorer(ActiveExplorer, ApplicationVersion, (AddinManager.SettingsCreatePDF as SettingsOutlook).ToolBarVisible);
                    }
                }
                catch (Exception _Ex)
                {
                    // Shows a non-empty inner exception message when there is one; otherwise the
                    // outer message is shown.
                    string strExceptionMessage = _Ex.InnerException != null && !string.IsNullOrEmpty(_Ex.InnerException.Message)
                        ? _Ex.InnerException.Message : _Ex.Message;
                    string strMessage = string.Format(CultureInfo.InvariantCulture, "{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, strExceptionMessage);
                    MessageBox.Show(strMessage, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                }
            }
        } // OnStartupComplete

        /// <summary>
        /// Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. 
        /// Receives notification that the collection of Add-ins has changed.
        /// </summary>
        /// <param name="custom">
        /// Array of parameters that are host application specific.
        /// </param>
        void IDTExtensibility2.OnAddInsUpdate(ref Array custom)
        {
        } // OnAddInsUpdate

        /// <summary>
        /// Implements the OnBeginShutdown method of the IDTExtensibility2 interface. 
        /// Receives notification that the host application is being unloaded.
        /// </summary>
        void IDTExtensibility2.OnBeginShutdown(ref Array custom)
        {
            // Releases the COM wrappers, drops all inspector wrappers and removes the NewInspector
            // handler. A new delegate for the same method compares equal, so -= detaches the
            // original subscription. The forced collection and the wait for finalizers let
            // released runtime-callable wrappers be finalized before Outlook continues shutting
            // down.
            using (var _tracer = new StackTracer("OnBeginShutdownOutlook"))
            {
                CloseApp();
                _wrappedInspectors.Clear();
                _inspectors.NewInspectorEvent -= new Outlook.Inspectors_NewInspectorEventHandler(WrapInspector);
                _inspectors = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
        } // OnBeginShutdown
        #endregion

        #region IRibbonExtensibility members

        public string GetCustomUI(string RibbonID)
        {
            // Returns the same embedded XML whatever RibbonID is asked for. On versions below
            // Office14 the XML is rewritten by DowngradeRibbonXmlTo2007. On failure the error is
            // shown and an empty string is returned, so no custom ribbon is loaded.
            using (var _tracer = new StackTracer("GetCustomUI"))
            {
                try
                {
                    // Load Ribbon XML.
                    string strResult = Utilities.ReadString(@".UIResources.Ribbon." + RibbonUIXml);
                    return ApplicationVersion < OfficeVersion.Office14 ? DowngradeRibbonXmlTo2007(strResult) : strResult;
                }
                catch (Exception _Ex)
                {
                    string strMessage = string.Format(CultureInfo.InvariantCulture, "{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, _Ex.Message);
                    MessageBox.Show(strMessage, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                    return string.Empty;
                }
            }
        } // GetCustomUI

        #endregion // IRibbonExtensibility members

        #region Registration for COM

        /// <summary>
        /// Is required for registration as being com-visible
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterFunction(Type type)
        {
        } // RegisterFunction

        /// <summary>
        /// Is required for registration as being com-visible
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterFunction(Type type)
        {
        } // UnregisterFunction

        #endregion

        #region Wrappers

        private void WrapMailInspector(NetOffice.OutlookApi._Inspector inspector)
        {
            // Same wrapping as WrapInspector, but passes true as the third GetWrapper argument and
            // runs only until it succeeds once. The flag is set before wrapping, so a call made
            // again while GetWrapper runs also returns early.
            if (bIsWrapMailInspector)
                return;

            using (var _tracer = new StackTracer("WrapMailInspector", inspector))
            {
                try
                {
                    bIsWrapMailInspector = true;

                    InspectorWrapper wrapper = InspectorWrapper.GetWrapper(inspector as NetOffice.OutlookApi.Inspector, RibbonUi, true);

                    if (wrapper != null)
                    {
                        LogUtils.Tracer.Instance.TraceWL3("InspectorWrapper : {0}", wrapper);
                        wrapper.Closed += new InspectorWrapperClosedEventHandler(wrapper_Closed);
                        wrapper.Activated += new InspectorWrapperActivatedEventHandler(wrapper_Activated);
                        wrapper.DeActivated += new InspectorWrapperDeActivatedEventHandler(wrapper_DeActivated);

                        _wrappedInspectors[wrapper.Id] = wrapper;

                        // The classic command-bar UI is attached only below Office12.
                        if (ApplicationVersion < OfficeVersion.Office12)
                        {
                            wrapper.SetupClassicGui(new UIClassicEventHandler(this), (AddinManager.SettingsCreatePDF as SettingsOutlook).ToolBarVisible);
                        }
                    }

                    if (RibbonUi != null)
                    {
                        LogUtils.Tracer.Instance.TraceWL3("Call RibbonUi.Invalidate(), Ribbon := {0}", RibbonUi);
                    }
                }
                catch (Exception _Ex)
                {
                    bIsWrapMailInspector = false;
                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                }
            }
        }
        private void WrapInspector(NetOffice.OutlookApi._Inspector inspector)
        {
            // Builds an InspectorWrapper for the window and subscribes to its close, activate and
            // deactivate notifications. It is called from NewInspectorEvent, for each inspector
            // open at connection, and from GetVisible for inspector-hosted ribbons. Failures are
            // only logged, so a window that cannot be wrapped is simply not tracked.
            using (var _tracer = new StackTracer("WrapInspector", inspector))
            {
                try
                {
                    InspectorWrapper wrapper = InspectorWrapper.GetWrapper(inspector as NetOffice.OutlookApi.Inspector, RibbonUi, false);

                    if (wrapper != null)
                    {
                        LogUtils.Tracer.Instance.TraceWL3("InspectorWrapper : {0}", wrapper);
                        wrapper.Closed += new InspectorWrapperClosedEventHandler(wrapper_Closed);
                        wrapper.Activated += new InspectorWrapperActivatedEventHandler(wrapper_Activated);
                        wrapper.DeActivated += new InspectorWrapperDeActivatedEventHandler(wrapper_DeActivated);

                        // An Id already present is overwritten, so repeated calls from GetVisible
                        // for the same window keep one entry as long as GetWrapper reports the
                        // same Id.
                        _wrappedInspectors[wrapper.Id] = wrapper;

                        if (ApplicationVersion < OfficeVersion.Office12)
                        {
                            wrapper.SetupClassicGui(new UIClassicEventHandler(this), (AddinManager.SettingsCreatePDF as SettingsOutlook).ToolBarVisible);
                        }
                    }

                    if (RibbonUi != null)
                    {
                        LogUtils.Tracer.Instance.TraceWL3("Call RibbonUi.Invalidate(), Ribbon := {0}", RibbonUi);
                    }
                }
                catch (Exception _Ex)
                {
                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                }
            }
        }

        /// <summary>
        /// Deactivation needs no work. The activated inspector stays recorded until another one
        /// activates or it closes.
        /// </summary>
        private void wrapper_DeActivated(Outlook.Inspector inspector)
        {
        }

        private void wrapper_Activated(Outlook.Inspector inspector, Guid id)
        {
            // The cached inspector and editor documents belong to the previous window, so they are
            // dropped here and rebuilt lazily from the new one.
            DisposeObjects();
            _activatedInspector = inspector;
            _activatedInspectorId = id;

            if (RibbonUi != null)
            {
                // Check if DataSource are the same.
                if (!GetPossibleDataSource(AddinManager.SettingsCreatePDF.PDFDataSource))
                {
                    AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.ActiveDocument;
                }

                InvalidateControl();
            }
        }

        private void wrapper_Closed(Guid id, bool isMailInspector)
        {
            // Below Office12 the toolbar visibility is saved before the window goes away. The
            // wrapper is then forgotten by id.
            using (var _tracer = new StackTracer("wrapper_Closed"))
            {
                if (ApplicationVersion < OfficeVersion.Office12)
                {
                    {
                        CommandBars_OnUpdateEvent();
                    }
                }
                DisposeObjects();
                _wrappedInspectors.Remove(id);

                // The activated inspector is cleared only when the closing window is the one
                // recorded, so closing a background window keeps the current one tracked.
                if (id.Equals(_activatedInspectorId))
                {
                    _activatedInspector = null;
                    _activatedInspectorId = Guid.Empty;
                }
            }
        }

        /// <param name="inspector">Related to an Outlook Mail Item</param>
        public bool IsComposedEmail(NetOffice.OutlookApi._Inspector inspector)
        {
            // A mail counts as being composed when it has not been sent. A null inspector, or any
            // item that is not a MailItem, gives false. Example: an unsent reply open in an
            // inspector gives true, and a received message gives false.
            bool bComposedEmail = false;
            if (null != inspector && inspector.CurrentItem is MailItem)
            {
                bComposedEmail = !(inspector.CurrentItem as MailItem).Sent;
            }
            return bComposedEmail;
        }
        public _Inspector GetActiveInspector()
{
            // Returns the inspector recorded by wrapper activation, but null when that inspector
            // no longer has a current item.
            _Inspector inspector = _activatedInspector;
            if (null != inspector && null == inspector.CurrentItem)
            {
                inspector = null;
            }
            return inspector;
        }
        #endregion //Wrappers

        #region Command Bars Item Implementations

        #region IDTCommands Members

        public override bool GetPossibleDataSource(PDFDataSource CurrentDataSource)
        {
            // Reports whether the given data source can produce a PDF right now by asking
            // AddinManagerOutlook. Every value without its own case, including MarkedObject and
            // AttachmentsSelection, counts as possible. wrapper_Activated and InvalidateRibbon
            // reset the source to ActiveDocument when this returns false.
            bool bPossible = false;
            switch(CurrentDataSource)
            {
                case PDFDataSource.ActiveDocument:
                    {
                        bPossible = ((AddinManagerOutlook)AddinManager).ActiveDocumentExists();
                    }
                    break;
                case PDFDataSource.SelectedFolder:
                    {
                        bPossible = ((AddinManagerOutlook)AddinManager).IsSelectedFolder();
                    }
                    break;
                case PDFDataSource.Attachments:
                    {
                        bPossible = ((AddinManagerOutlook)AddinManager).IsExistsAttachments();
                    }
                    break;
                case PDFDataSource.SelectedText:
                    {
                        ResultIsSelectedText result = ((AddinManagerOutlook)AddinManager).IsActiveMailItemTextSelected();
                        // Only an actual selection counts; every other ResultIsSelectedText
                        // outcome makes the source impossible.
                        bPossible = (ResultIsSelectedText.ExistsSelection == result) ;
                        
                    }
                    break;
                default://MarkedObject
                    {
                        bPossible = true;
                    }
                    break;
            }
            return bPossible;
        }
        
        public void CommandBars_OnUpdateEvent()
        {
            // Copies the toolbar's current visibility into the Outlook settings, which the classic
            // UI setup reads as ToolBarVisible. The explorer's command bars are preferred, and the
            // activated inspector's bars are used only when no explorer can be obtained. A missing
            // toolbar stores false. A COM error is logged and leaves the setting unchanged.
            try
            {
                using (var _tracer = new StackTracer("CommandBars_OnUpdateEvent"))
                {
                    NetOffice.OfficeApi.CommandBar toolBar = null;
                    // Reading ActiveExplorer may fetch the explorer and hook its events if it is
                    // not cached yet.
                    NetOffice.OutlookApi._Explorer explorer = this.ActiveExplorer;
                    if (null != explorer)
                    {
                        toolBar = explorer.CommandBars[Strings.WelvitorToolBar];
                    }
                    else if (null != _activatedInspector)
                    {
                        toolBar = _activatedInspector.CommandBars[Strings.WelvitorToolBar];
                    }

                    if (null != toolBar)
                    {
                        (AddinManager.SettingsCreatePDF as SettingsOutlook).ToolBarVisible = toolBar.Visible;
                    }
                    else
                    {
                        (AddinManager.SettingsCreatePDF as SettingsOutlook).ToolBarVisible = false;
                        LogUtils.Tracer.Instance.TraceWL3("Cant find Toolbar {0}", Welvitor.OfficeAddin.Net.UI.Properties.Strings.WelvitorToolBar);
                    }
                }
            }
            catch (Exception _Exception)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception CommandBars_OnUpdateEvent(): {0} ", _Exception.Message);
            }
        }

        private void OnAttachmentContextMenuDisplay(NetOffice.OfficeApi.CommandBar commandBar, AttachmentSelection attachmentSelection)
        {
            // An empty selection is ignored, so an earlier non-empty selection stays stored until
            // the menu closes.
            if(attachmentSelection.Count > 0)
                AttachmentSelection = attachmentSelection;
        }

        private void OnContextMenuClose(NetOffice.OutlookApi.Enums.OlContextMenu olContextMenu)
        {
            // The olContextMenu argument is not checked, so any context-menu close Outlook reports
            // releases the stored selection. The forced collection finalizes the released wrapper
            // right away.
            if (null != AttachmentSelection)
                AttachmentSelection.Dispose();
            AttachmentSelection = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void OnActivate()//Explorer
        {
            // The explorer has regained focus, so MailInspector works from the explorer selection
            // again. The ribbon is refreshed so that enablement follows.
            using (var _tracer = new StackTracer("OnActivate"))
            {
                IsActiveExplorerInFocus = true;

                InvalidateControl();
            }
        }

        public override void InvalidateControl()
        {
            // After the base invalidation, the six Outlook-specific controls are invalidated by
            // id. Office then calls GetEnabled, GetLabel, UpdateImage and the other callbacks for
            // them again. Before the ribbon exists, only the base work runs.
            base.InvalidateControl();

            if (RibbonUi != null)
            {
                RibbonUi.InvalidateControl("Button_CreatePDF");//First Button
                RibbonUi.InvalidateControl("Button_CreatePDFFromEmail");
                RibbonUi.InvalidateControl("Button_CreatePDFFromTextSelected");
                RibbonUi.InvalidateControl("Button_CreatePDFFromAttachments");
                RibbonUi.InvalidateControl("Button_CreatePDFFromFolder");
                RibbonUi.InvalidateControl("Outlook_Settings_EmailsTo_ComboBox");
            }
        }
        
        public void InvalidateRibbon()
        {
            // Entry point for selection changes. It first repairs the data source if the source
            // became impossible, then refreshes the controls. It does nothing before the ribbon
            // has loaded.
            if (RibbonUi != null)
            {
                // Check if DataSource are the same.
                if (!GetPossibleDataSource(AddinManager.SettingsCreatePDF.PDFDataSource))
                {
                    AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.ActiveDocument;
                }

                InvalidateControl();
            }
        }

        private void OnSelectionChange()
        {
            // The explorer selection changed. The cached inspector and editor objects are dropped,
            // then the grouping is adjusted if the multi-mail state flipped. Example: with three
            // mails selected and any other grouping chosen, selecting one mail stores that
            // grouping and forces EachEmailSeparetePDF. Selecting two mails again restores the
            // stored grouping.
            using (var _tracer = new StackTracer("OnSelectionChange"))
            {
                DisposeObjects();
                bool bEnabledMultipleEmails = GetEnabledMultipleEmail();
                // Acting only on a change keeps a user's grouping choice untouched while the
                // multi-mail state stays the same.
                if(bEnabledMultipleEmails != enabledMultipleEmails)
                {
                    enabledMultipleEmails = bEnabledMultipleEmails;
                    if(bEnabledMultipleEmails)
                    {
                        AddinManager.SettingsCreatePDF.GroupingPDF = beforeDisabledMultipleEmails;
                    }
                    else
                    {
                        beforeDisabledMultipleEmails = AddinManager.SettingsCreatePDF.GroupingPDF;
                        AddinManager.SettingsCreatePDF.GroupingPDF = GroupingPDF.EachEmailSeparetePDF;
                    }
                }

                InvalidateRibbon();
            }
        }

        private void OnSelectionChangeWordDoc(NetOffice.WordApi.Selection Sel)
        {
            // The Word editor selection moved. The refresh lets the selected-text button enable or
            // disable to match.
            using (var _tracer = new StackTracer("OnSelectionChangeWordDoc"))
            {
                InvalidateRibbon();
            }
        }

        private void OnSelectionChangeHTMLDoc()
        {
            // The HTML editor selection changed. The refresh lets the selected-text button follow
            // it.
            using (var _tracer = new StackTracer("OnSelectionChangeHTMLDoc"))
            {
                 InvalidateRibbon();
            }
        }

        private void OnDeactivate()//Explorer
        {
            // Below Office14 the toolbar visibility is saved while the explorer is still
            // reachable. Clearing the focus flag makes MailInspector use the application's active
            // inspector and disables the folder button through GetEnabled.
            using (var _tracer = new StackTracer("OnDeactivate"))
            {
                if (ApplicationVersion < OfficeVersion.Office14)
                {
                    CommandBars_OnUpdateEvent();
                }

                IsActiveExplorerInFocus = false;
            }
        }

        private void OnClose()//Explorer
        {
            using (var _tracer = new StackTracer("OnClose"))
            {
                // The closing explorer is still counted: while another explorer stays open, the
                // add-in keeps running and follows the explorer active next.
                if (OutlookApplication.Explorers.Count > 1)
                {
                    _activeExplorer = null;
                    return;
                }
                // Reached only when this is the last explorer: all wrappers are released through
                // CloseApp.
                CloseApp();
            }
        }

        /// <summary>
        /// Implements the OnAction method of the IRibbonExtensibility interface.
        /// Occurs when the user clicks on the IRibbonControl.
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        public override void OnAction(NetOffice.OfficeApi.IRibbonControl control)
        {
            // Dispatches ribbon and context-menu clicks. The COM type name of the context shows
            // whether the click came from an inspector, an explorer or an attachment selection.
            // For inspectors, the composed-mail state is computed up front and the temporary
            // wrapper is released at once; only Button_AttachFileAsPDF reads that state. Any
            // exception, including the one thrown when no attachment selection can be found, is
            // shown to the user and logged.
            using (var _tracer = new StackTracer("OnAction", control))
            {
                try
                {
                    string strTypeName = Wrappers.ComUtils.ComHelper.GetTypeName(control.Context);
                    LogUtils.Tracer.Instance.TraceWL3("typeName:= {0}", strTypeName);
                    bool bIsComposedEmail = false;
                    if (strTypeName.Equals("_Inspector"))
                    {
                        Outlook.Inspector inspectorTemp = new NetOffice.OutlookApi.Inspector(null, control.Context);
                        if (null != inspectorTemp)
                        {
                            bIsComposedEmail = IsComposedEmail(inspectorTemp);
                            inspectorTemp.Dispose();
                            inspectorTemp = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                    }

                    switch (control.Id)
                    {
                        case "Button_CreatePDF":
                            {
                                AddinManager.CreatePDF();
                            }
                            break;
                        case "Button_CreatePDFFromEmailSelected":
                        case "Button_CreatePDFFromEmail":
                        case "ContextMenuMultipleItemsCreatePDFFromEmail":
                        case "ContextMenuMailItemCreatePDFFromEmail":
                            {
                                // Each source-specific button stores its source in the settings
                                // before creating the PDF. Invalidating Button_CreatePDF makes its
                                // image and supertip follow the new source, because UpdateImage
                                // and GetSupertip both derive from PDFDataSource. The choice
                                // persists, so a later click on Button_CreatePDF reuses it.
                                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.ActiveDocument;
                                RibbonUi.InvalidateControl("Button_CreatePDF");
                                AddinManager.CreatePDF();
                            }
                            break;
                        case "Button_CreatePDFFromFolderSelected":
                        case "Button_CreatePDFFromFolder":
                        case "ContextMenuFolderCreatePDFFromFolder":
                            {
                                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.SelectedFolder;
                                RibbonUi.InvalidateControl("Button_CreatePDF");
                                AddinManager.CreatePDF();
                            }
                            break;
                        case "Button_CreatePDFFromTextSelected":
                        case "ContextMenuTextCreatePDFFromSelectedText":
                            {
                                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.SelectedText;
                                RibbonUi.InvalidateControl("Button_CreatePDF");
                                AddinManager.CreatePDF();
                            }
                            break;
                        case "Button_CreatePDFFromAttachmentsSelected":
                        case "Button_CreatePDFFromAttachments":
                        case "ContextMenuMultipleItemsCreatePDFFromAttachments":
                        case "ContextMenuMailItemCreatePDFFromAttachments":
                            {
                                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.Attachments;
                                RibbonUi.InvalidateControl("Button_CreatePDF");
                                AddinManager.CreatePDF();
                            }
                            break;
                        case "ContextMenuAttachmentsCreatePDFFromAttachments":
                            {
                                // The selection saved when the attachment context menu opened is
                                // used first. Otherwise one is built from the callback context,
                                // either directly or from the explorer's AttachmentSelection.
                                if (null == AttachmentSelection)
                                {
                                    if (strTypeName.Equals("_AttachmentSelection"))
                                    {
                                        AttachmentSelection = new NetOffice.OutlookApi.AttachmentSelection(null, control.Context);
                                    }
                                    else if (strTypeName.Equals("_Explorer"))
                                    {
                                        Outlook.Explorer explorerTemp = new NetOffice.OutlookApi.Explorer(null, control.Context);
                                        if (null != explorerTemp)
                                        {
                                            AttachmentSelection = explorerTemp.AttachmentSelection;
                                            explorerTemp = null;
                                        }
                                    }
                                }

                                if (null == AttachmentSelection)
                                {
                                    throw new Exception("Impossible to get an AttachmentSelection object.");
                                }

                                // AttachmentsSelection is a separate source value from
                                // Attachments. GetPossibleDataSource reaches its default case for
                                // it and accepts it.
                                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.AttachmentsSelection;
                                RibbonUi.InvalidateControl("Button_CreatePDF");
                                AddinManager.CreatePDF();
                                // The selection is used only once: it is disposed after creation,
                                // so the next menu starts without one.
                                if (null != AttachmentSelection)
                                {
                                    AttachmentSelection.Dispose();
                                    AttachmentSelection = null;
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                }
                            }
                            break;
                        case "Button_AttachFileAsPDF":
                            // Runs only when the inspector's mail is unsent. From an explorer or a
                            // sent mail, the click does nothing.
                            if (bIsComposedEmail)
                            {
                                AddinManager.CreatePDFAndAttach();
                            }
                            break;
                        default:
                            {
                                // Ids not handled here go to ConnectBase.
                                base.OnAction(control);
                            }
                            break;
                    }
                }
                catch (Exception _Ex)
                {
                    string strMessage = string.Format(CultureInfo.InvariantCulture, "{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, _Ex.Message);
                    MessageBox.Show(strMessage, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                }
            }
        }

        /// <summary>
        /// Implements the CheckBoxAction method of the IRibbonExtensibility interface.
        /// Occurs when the user change the state of the IRibbonControl.
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <param name="pressed">
        /// Flag if check box should be pressed or not.
        /// </param>
        public override void CheckBoxAction(NetOffice.OfficeApi.IRibbonControl control, bool pressed)
        {
            // The two checkboxes write straight into the shared settings; other ids go to the base
            // class. Invalidating the control afterwards makes Office call GetPressed, which reads
            // the same setting back.
            try
            {
                switch (control.Id)
                {
                    case "Office_Settings_Links_CheckBox":
                        AddinManager.SettingsCreatePDF.ConvertLinks = pressed;
                        break;
                    case "Outlook_Settings_Attachments_CheckBox":
                        (AddinManager.SettingsCreatePDF as SettingsOutlook).EmbedAttachments = pressed;
                        break;
                    default:
                        {
                            base.CheckBoxAction(control, pressed);
                        }
                        break;
                }

                RibbonUi.InvalidateControl(control.Id);
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
            }

        }

        /// <summary>
        /// Implements the GetPressed method of the IRibbonExtensibility interface.
        /// Occurs when the user request a state for the IRibbonControl. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// True if check box should be checked.
        /// </returns>
        public override bool GetPressed(NetOffice.OfficeApi.IRibbonControl control)
        {
            // Mirror of CheckBoxAction for reading the state. An exception is logged and the box
            // reports unchecked.
            try
            {
                switch (control.Id)
                {
                    case "Office_Settings_Links_CheckBox":
                        return (AddinManager.SettingsCreatePDF.ConvertLinks);
                    case "Outlook_Settings_Attachments_CheckBox":
                        return (AddinManager.SettingsCreatePDF as SettingsOutlook).EmbedAttachments;
                    default:
                        {
                            return base.GetPressed(control);
                        }
                }
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Implements the DropDownAction method of the IRibbonExtensibility interface.
        /// Occurs when the user change the selected item of the IRibbonControl.
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <param name="selectedId">
        /// Item Id.
        /// </param>
        /// <param name="selectedIndex">
        /// Item index.
        /// </param>
        public override void DropDownAction(NetOffice.OfficeApi.IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                // The selected index is cast straight to GroupingPDF. The item order in
                // GetItemLabel (0 files, 1 package, 2 portfolio) must therefore match the enum's
                // numeric values. Example: choosing the second item stores (GroupingPDF)1, and
                // GetSelectedItemID then reports the id ending in 1.
                switch (control.Id)
                {
                    case "Outlook_Settings_EmailsTo_ComboBox":
                        AddinManager.SettingsCreatePDF.GroupingPDF = (GroupingPDF)selectedIndex;
                        RibbonUi.InvalidateControl(control.Id);
                        break;
                    default:
                        {
                            base.DropDownAction(control, selectedId, selectedIndex);
                        }
                        break;
                }

            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
            }
        }

        /// <summary>
        /// Implements the UpdateImage method of the IRibbonExtensibility interface.
        /// Occurs when the user request the bitmap for IRibbonControl.
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// Bitmap for ribbon control.
        /// </returns>
        public override System.Drawing.Bitmap UpdateImage(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                // The email image is the fallback. Only Creation_Group and Button_CreatePDF change
                // with the data source, and ActiveDocument, MarkedObject and any other unlisted
                // source map to the email image. The file name is appended to the ribbon resource
                // folder. A failed read is logged and returns null.
                string strImage = "create_pdf_from_email.png";
                switch (control.Id)
                {
                    case "Creation_Group":
                    case "Button_CreatePDF":
                        switch (AddinManager.SettingsCreatePDF.PDFDataSource)
                        {
                            case PDFDataSource.Attachments:
                                strImage = "create_pdf_from_attachments.png";
                                break;
                            case PDFDataSource.SelectedFolder:
                                strImage = "create_pdf_from_folder.png";
                                break;
                            case PDFDataSource.SelectedText:
                                strImage = "create_pdf_from_selected_text.png";
                                break;
                                
                            default:
                            case PDFDataSource.MarkedObject:
                                strImage = "create_pdf_from_email.png";
                                break;
                        }
                        break;
                    default:
                        break;
                }

                return ImageUtilities.ReadBitmap(@".UIResources.Ribbon." + strImage);
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Implements the GetLabel method of the IRibbonExtensibility interface.
        /// Occurs when the user request the label for a IRibbonControl. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// Label for ribbon control.
        /// </returns>
        public override string GetLabel(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                string controlId, strLabel, strTypeName;
                bool isFromExplorer;
                string strSuffix;

                // Labels depend on where the ribbon is hosted: in an explorer, the email, folder
                // and attachment buttons use their Selected wording. Example:
                // Button_CreatePDFFromFolder shown in an explorer looks up
                // Button_CreatePDFFromFolderSelected. A lookup or COM call that throws ends in the
                // catch, which returns an empty label.
                strTypeName = Wrappers.ComUtils.ComHelper.GetTypeName(control.Context);
                isFromExplorer = false;
                if (strTypeName.Equals("_Explorer"))
                {
                    isFromExplorer = true;
                }

                switch (control.Id)
                {
                    case "Button_CreatePDFFromEmail":
                        {
                            controlId = isFromExplorer ? "Button_CreatePDFFromEmailSelected" : "Button_CreatePDFFromEmail";
                            strLabel = mapStrings[controlId];
                            break;
                        }
                    case "Button_CreatePDFFromFolder":
                        {
                            controlId = isFromExplorer ? "Button_CreatePDFFromFolderSelected" : "Button_CreatePDFFromFolder";
                            strLabel = mapStrings[controlId];
                            break;
                        }
                    case "ContextMenuFolderCreatePDFFromFolder":
                        {
                            controlId = "ContextMenuFolderCreatePDFFromFolder";
                            // The folder context menu appends the current folder name in quotes.
                            // With a folder named Archive, the label becomes the mapped text, a
                            // space and Archive in double quotes. Without an explorer, no suffix
                            // is added.
                            strSuffix = ActiveExplorer == null? string.Empty: string.Format(" \"{0}\"", ActiveExplorer.CurrentFolder.Name);
                            strLabel = mapStrings[controlId] + strSuffix;
                        }
                        break;
                    case "Button_CreatePDFFromAttachments":
                        {
                            controlId = isFromExplorer ? "Button_CreatePDFFromAttachmentsSelected" : "Button_CreatePDFFromAttachments";
                            strLabel = mapStrings[controlId];
                            break;
                        }
                    default:
                        {
                            return base.GetLabel(control);
                        }
                }
                return strLabel;
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Implements the GetSupertip method of the IRibbonExtensibility interface.
        /// Occurs when the user request the description for a IRibbonControl. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// Description for ribbon control.
        /// </returns>
        public override string GetSupertip(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                string strDescription = string.Concat(control.Id, "_Description");
                // The base supertip for the control comes first. For Button_CreatePDF, the label
                // of the current source's button is appended, so the tip reflects where the PDF
                // will come from. ActiveDocument and other sources without a case append the email
                // button's text.
                strDescription = base.GetSupertip(control);
                switch (control.Id)
                {
                    case "Button_CreatePDF":
                        {
                            switch (AddinManager.SettingsCreatePDF.PDFDataSource)
                            {
                                case PDFDataSource.SelectedFolder:
                                    return strDescription + mapStrings["Button_CreatePDFFromFolder"];
                                case PDFDataSource.SelectedText:
                                    return strDescription + mapStrings["Button_CreatePDFFromTextSelected"];
                                case PDFDataSource.Attachments:
                                    return strDescription + mapStrings["Button_CreatePDFFromAttachments"];
                                default:
                                    return strDescription + mapStrings["Button_CreatePDFFromEmail"];
                            }
                        }
                    default:
                        {
                            return strDescription;
                        }
                }
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Implements the GetItemCount method of the IRibbonExtensibility interface.
        /// Occurs when the user request the items count of a IRibbonControl.
        /// Is used to get the items of comboboxes or dropdown buttons. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// Items count.
        /// </returns>
        public override int GetItemCount(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                // EndsWith also matches ids that carry a prefix. Both combo boxes report three
                // items, matching the labels GetItemLabel provides for indices 0 to 2. Any other
                // control reports 0.
                if (control.Id.EndsWith("Outlook_Settings_EmailsTo_ComboBox"))
                {
                    return 3;
                }
                else if (control.Id.EndsWith("General_Settings_TargetPath_ComboBox"))
                {
                    return 3;
                }
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Implements the GetItemLabel method of the IRibbonExtensibility interface.
        /// Occurs when the user request the item label of a IRibbonControl.
        /// Is used to get the items label of comboboxes or dropdown buttons. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <param name="index">
        /// Label item index.
        /// </param>
        /// <returns>
        /// Item label.
        /// </returns>
        public override string GetItemLabel(NetOffice.OfficeApi.IRibbonControl control, int index)
        {
            // Starts empty, so an unknown control or an index outside 0 to 2 returns an empty
            // label.
            string strItem = string.Empty;
            try
            {
                if (control.Id.EndsWith("Outlook_Settings_EmailsTo_ComboBox"))
                {
                    switch (index)
                    {
                        case 0:
                            return Strings.Outlook_Settings_EmailsTo_PDFFiles;
                        case 1:
                            return Strings.Outlook_Settings_EmailsTo_PDFPackage;
                        case 2:
                            return Strings.Outlook_Settings_EmailsTo_Portfolio;
                        default:
                            break;
                    }
                }
                else if (control.Id.EndsWith("General_Settings_TargetPath_ComboBox"))
                {
                    switch (index)
                    {
                        case 0:
                            return mapStrings["General_Settings_TargetPath_SystemFolder"];
                        case 1:
                            return mapStrings["General_Settings_TargetPath_SpecificFolder"];
                        case 2:
                            return mapStrings["General_Settings_TargetPath_RecentFolder"];
                        default:
                            break;
                    }
                }
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
            }
            return strItem;
        }

        /// <summary>
        /// Implements the GetItemID method of the IRibbonExtensibility interface.
        /// Occurs when the user request the item Id of a IRibbonControl.
        /// Is used to get the items label of comboboxes or dropdown buttons. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <param name="index">
        /// Item index.
        /// </param>
        /// <returns>
        /// Item id.
        /// </returns>
        public override string GetItemID(NetOffice.OfficeApi.IRibbonControl control, int index)
        {
            string strItem = string.Empty;
            try
            {
                if (control.Id.EndsWith("Outlook_Settings_EmailsTo_ComboBox"))
                {
                    // Item ids are the combo box id followed by the index; for example, index 2
                    // gives Outlook_Settings_EmailsTo_ComboBox2. GetSelectedItemID builds the same
                    // form, so Office can match the current choice to an item.
                    strItem = "Outlook_Settings_EmailsTo_ComboBox" + index;
                }
                else
                {
                    strItem = base.GetItemID(control, index);
                }
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
            }            
            return strItem;
        }

        /// <summary>
        /// Implements the GetSelectedItemID method of the IRibbonExtensibility interface.
        /// Occurs when the user request the selected item id of a IRibbonControl. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// Id of selected item.
        /// </returns>
        public override string GetSelectedItemID(NetOffice.OfficeApi.IRibbonControl control)
        {
            string strSelectedItem;
            try
            {
                // Turns the current grouping into an invariant-culture number. For the grouping
                // combo box it forms an id in GetItemID's format; for example, grouping value 0
                // selects Outlook_Settings_EmailsTo_ComboBox0. Other controls defer to the base
                // class.
                strSelectedItem = ((int)AddinManager.SettingsCreatePDF.GroupingPDF).ToString(CultureInfo.InvariantCulture);
                if (control.Id.EndsWith("Outlook_Settings_EmailsTo_ComboBox"))
                {
                    return "Outlook_Settings_EmailsTo_ComboBox" + strSelectedItem;
                }
                strSelectedItem = base.GetSelectedItemID(control);

                return strSelectedItem;
            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Implements the GetEnabled method of the IRibbonExtensibility interface.
        /// Occurs when the user request if a IRibbonControl must be enabled or disabled. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// True if ribbon control should be enabled.
        /// </returns>
        public override bool GetEnabled(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                // Each listed control is enabled only when its source can be used now: an active
                // document, explorer focus for folders, a real text selection, existing
                // attachments, or several selected mails for the grouping box. Unlisted ids stay
                // enabled, and so does any control whose check throws.
                switch (control.Id)
                {
                    case "SplitButton_CreatePDF":
                        return true;
                    case "Button_CreatePDFFromEmail":
                        return ((AddinManagerOutlook)AddinManager).ActiveDocumentExists();
                    case "Button_CreatePDFFromFolder":
                        return IsActiveExplorerInFocus;
                    case "Button_CreatePDFFromTextSelected":
                        // Asks AddinManagerOutlook each time it is queried, so the result follows
                        // the latest editor selection after InvalidateRibbon.
                        return ResultIsSelectedText.ExistsSelection == ((AddinManagerOutlook)AddinManager).IsActiveMailItemTextSelected();
                    case "Button_CreatePDFFromAttachments":
                    case "ContextMenuMultipleItemsCreatePDFFromAttachments":
                    case "ContextMenuMailItemCreatePDFFromAttachments":
                        return ((AddinManagerOutlook)AddinManager).IsExistsAttachments();
                    case "Outlook_Settings_EmailsTo_ComboBox":
                        return GetEnabledMultipleEmail();
                    //Other cases are enabled all the time. It was not needed to validate it. 
                    default:
                        break;
                }

            }
            catch (Exception _Ex)
            {
                LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Implements the GetVisible method of the IRibbonExtensibility interface.
        /// Occurs when the user request if a IRibbonControl must be visible or not. 
        /// </summary>
        /// <param name="control">
        /// Ribbon Control.
        /// </param>
        /// <returns>
        /// True if ribbon control should be visible.
        /// </returns>
        public override bool GetVisible(NetOffice.OfficeApi.IRibbonControl control)
        {
            using (var _tracer = new StackTracer("GetVisible", control))
            {
                try
                {
                    // Also registers inspectors: when the ribbon is shown in an inspector, that
                    // inspector is wrapped here, so windows first seen through a ribbon callback
                    // are tracked too. Button_AttachFileAsPDF appears only in an inspector with an
                    // unsent mail, and the folder button is always hidden. The selected-text
                    // button shows in every inspector, and elsewhere only while creation from
                    // selected text is enabled.
                    string strTypeName = Wrappers.ComUtils.ComHelper.GetTypeName(control.Context);
                    LogUtils.Tracer.Instance.TraceWL3("typeName:= {0}", strTypeName);
                    bool bIsComposedEmail = false;
                    bool bIsFromInspector = false;
                    if (strTypeName.Equals("_Inspector"))
                    {
                        bIsFromInspector = true;
                        Outlook.Inspector inspectorTemp = new NetOffice.OutlookApi.Inspector(null, control.Context);
                        if (null != inspectorTemp)
                        {
                            bIsComposedEmail = IsComposedEmail(inspectorTemp);
                            WrapInspector(inspectorTemp);
                        }
                    }

                    bool bIsFromExplorer = false;
                    if (strTypeName.Equals("_Explorer"))
                    {
                        bIsFromExplorer = true;
                    }

                    switch (control.Id)
                    {
                        case "Button_AttachFileAsPDF":
                            if (bIsFromInspector)// it is inspected and it is a composed email
                            {
                                return bIsComposedEmail;
                            }
                            return false;
                        case "WelvitorTab":
                            if (bIsFromExplorer)
                            {
                                return true;
                            }
                            else
                            {
                                return bIsFromInspector;
                            }
                        case "SplitButton_CreatePDF":
                            // The composed flag can only be true in an inspector, so the split
                            // button hides exactly when Button_AttachFileAsPDF shows.
                            return !bIsComposedEmail;
                        case "Button_CreatePDFFromFolder":
                            return false;
                        case "Button_CreatePDFFromTextSelected":
                            if (bIsFromInspector)
                            {
                                return true;
                            }
                            return !bDisabledCreationFromSelectedText;
                        case "ContextMenuFolderCreatePDFFromFolder":
                        case "ContextMenuMailItemCreatePDFFromEmail":
                        case "ContextMenuMailItemCreatePDFFromAttachments":
                        case "ContextMenuMultipleItemsCreatePDFFromEmail":
                        case "ContextMenuMultipleItemsCreatePDFFromAttachments":
                            // Ribbon context-menu entries appear only for Office14 and above.
                            // Lower versions get the legacy ContextMenuOutlook created in
                            // OnConnection.
                            return ApplicationVersion >= OfficeVersion.Office14;
                        default:
                            return base.GetVisible(control);
                    }
                }
                catch (Exception _Ex)
                {
                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                }
            }
            // Reached only after an exception; the control then stays visible.
            return true;
        }

        public bool GetEnabledMultipleEmail()
        {
            // True when the explorer has more than one item selected. No explorer, one or zero
            // selected items, or any COM error gives false. Reading ActiveExplorer may fetch the
            // explorer and hook its events.
            try
            {
                return ActiveExplorer != null && ActiveExplorer.Selection.Count > 1;
            }
            catch{}
            return false;
        }
        #endregion // IDTCommands Members

        #endregion //Command Bars Item Implementations

        #region Additional methods

        protected override void FillStringMap()
        {
            // Adds the Outlook entries after the base entries, so a key set here replaces a base
            // value with the same key. Context-menu labels join two resources with a space. For
            // the folder menu, that is the Button_CreatePDF text, a space, then the
            // Button_CreatePDFFromFolder text; GetLabel later appends the folder name to it.
            base.FillStringMap();
            mapStrings["SplitButton_CreatePDF"] = Strings.Button_SplitButtonCreatePDF;
            mapStrings["SplitButton_CreatePDF_Description"] = Strings.Button_SplitButtonCreatePDF_Description;

            mapStrings["Button_CreatePDF"] = Strings.Button_CreatePDF;
            mapStrings["Button_CreatePDF_Description"] = Strings.Button_CreatePDF_Description;

            mapStrings["Button_CreatePDFFromEmail"] = Strings.Button_CreatePDFFromEmail;
            mapStrings["Button_CreatePDFFromEmailSelected"] = Strings.Button_CreatePDFFromEmailSelected;
            mapStrings["ContextMenuMultipleItemsCreatePDFFromEmail"] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromEmailSelected;
            mapStrings["ContextMenuMailItemCreatePDFFromEmail"] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromEmail;

            mapStrings["Button_CreatePDFFromFolder"] = Strings.Button_CreatePDFFromFolder;
            mapStrings["Button_CreatePDFFromFolderSelected"] = Strings.Button_CreatePDFFromFolderSelected;
            mapStrings["ContextMenuFolderCreatePDFFromFolder"] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromFolder;

            mapStrings["Button_CreatePDFFromTextSelected"] = Strings.Button_CreatePDFFromTextSelected;

            mapStrings["Button_CreatePDFFromAttachments"] = Strings.Button_CreatePDFFromAttachments;
            mapStrings["Button_CreatePDFFromAttachmentsSelected"] = Strings.Button_CreatePDFFromAttachmentsSelected;
            mapStrings["ContextMenuMultipleItemsCreatePDFFromAttachments"] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromAttachmentsSelected;
            mapStrings["ContextMenuMailItemCreatePDFFromAttachments"] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromAttachments;
            mapStrings["ContextMenuAttachmentsCreatePDFFromAttachments"] = Strings.Button_CreatePDFFromSelectedAttachments;

            mapStrings["ContextMenuTextCreatePDFFromSelectedText"] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromTextSelected;

            mapStrings["Button_AttachFileAsPDF"] = Strings.Button_AttachFileAsPDF;
            mapStrings["Button_AttachFileAsPDF_Description"] = Strings.Button_AttachFileAsPDF_Description;

            mapStrings["Outlook_Settings_Group"] = Strings.Outlook_Settings_Group;

            mapStrings["Office_Settings_Links_CheckBox"] = Strings.Office_Settings_Links_CheckBox;
            mapStrings["Office_Settings_Links_CheckBox_Description"] = Strings.Office_Settings_Links_CheckBox_Description;
            mapStrings["Outlook_Settings_Attachments_CheckBox"] = Strings.Outlook_Settings_Attachments_CheckBox;

            mapStrings["Outlook_Settings_EmailsTo_ComboBox"] = Strings.Outlook_Settings_EmailsTo_ComboBox;
            mapStrings["Outlook_Settings_EmailsTo_PDFPackage"] = Strings.Outlook_Settings_EmailsTo_PDFPackage;
            mapStrings["Outlook_Settings_EmailsTo_PDFFiles"] = Strings.Outlook_Settings_EmailsTo_PDFFiles;
            mapStrings["Outlook_Settings_EmailsTo_Portfolio"] = Strings.Outlook_Settings_EmailsTo_Portfolio;
        }

        /// <summary>
        /// Start up procedure.
        /// </summary>
        protected override void StartUpApp()
        {
            // Adds nothing to the base start-up.
            base.StartUpApp();
        }

        /// <summary>
        /// Closes connection application.
        /// </summary>
        protected override void CloseApp()
        {
            // Releases the base state and the add-in manager first. Then it releases the editor
            // documents and the mail inspector taken from windows, then the explorer, and the
            // Application wrapper last, since the other objects were obtained through it. The
            // editor document fields are set to null. An error shows a message box and is logged.
            using (var _tracer = new StackTracer("CloseApp"))
            {
                try
                {
                    base.CloseApp();
                    ((AddinManagerOutlook)AddinManager).Release();
                    if (null != wordEditorDoc)
                    {
                        wordEditorDoc.Dispose();
                        wordEditorDoc = null;
                    }
                    if (null != htmlEditorDoc)
                    {
                        htmlEditorDoc.Dispose();
                        htmlEditorDoc = null;
                    }
                    if (null != mailForHandlers)
                    {
                        mailForHandlers.Delete();
                        mailForHandlers = null;
                    }
                    if (null != mailInspector)
                    {
                        mailInspector.Dispose(true);
                    }
                    // Reading ActiveExplorer here may fetch the explorer first if it is not
                    // cached.
                    if (null != ActiveExplorer)
                    {
                        ActiveExplorer.Dispose(true);
                    }
                    if (null != OutlookApplication)
                    {
                        OutlookApplication.Dispose(true);
                    }
                    contextMenu = null;
                }
                catch (Exception _Ex)
                {
                    string strMessage = string.Format(CultureInfo.InvariantCulture, "{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, _Ex.Message);
                    MessageBox.Show(strMessage, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    LogUtils.Tracer.Instance.TraceWL3("Exception: {0}", _Ex.ToString());
                }
            }
        } // CloseApp

        /// <summary>
        /// Is usefull to dispose inspectors objects: the cached inspector and the editor documents taken from it.
        /// </summary>
        private void DisposeObjects()
        {
            // Called whenever the active window or selection changes, so that the next access to
            // MailInspector, WordEditorDoc or HTMLEditorDoc rebuilds from the current window.
            // Dispose errors are only logged. The finally block still releases the inspector's
            // underlying COM object, clears all three caches and runs a collection, a finalizer
            // wait and a second collection so the released wrappers are freed at once.
            try
            {
                if (mailInspector != null)
                {
                    mailInspector.Dispose(true);
                }
                if (null != wordEditorDoc)
                {
                    wordEditorDoc.Dispose();
                }
                if (null != htmlEditorDoc)
                {
                    htmlEditorDoc.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogUtils.Tracer.Instance.TraceWL3(ex.Message + "     " + ex.InnerException);
            }
            finally
            {
                if (mailInspector != null && mailInspector.UnderlyingObject != null)
                {
                    Marshal.ReleaseComObject(MailInspector.UnderlyingObject);
                }
                mailInspector = null;
                wordEditorDoc = null;
                htmlEditorDoc = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Is used to generate XML ribbon code compatible to be used for Office 2007.
        /// </summary>
        /// <param name="ribbonXml">
        /// XML Code.
        /// </param>
        /// <returns>
        /// XML code for Office 2007.
        /// </returns>
        private string DowngradeRibbonXmlTo2007(string ribbonXml)
        {
            // First replaces the newer customUI namespace with the older one. Then it cuts off
            // everything from the first contextMenus tag on and closes the root again, because the
            // older schema has no contextMenus element. Example: a customUI root with the new
            // namespace holding ribbon R, followed by contextMenus C, becomes a customUI root with
            // the old namespace holding only ribbon R.
            using (var _tracer = new StackTracer("DowngradeRibbonXmlTo2007"))
            {
                ribbonXml = ribbonXml.Replace(Office2010AndAboveSchema, Office2007AndBelowSchema);
                return ribbonXml.Split(new[] {"<contextMenus>"}, StringSplitOptions.RemoveEmptyEntries)[0] + "</customUI>";
            }
        }

    #endregion Additional methods
    }
}
