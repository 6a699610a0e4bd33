/*
 * Connects a COM add-in to Excel and serves its ribbon. The host calls OnConnection first, which
 * wraps the application object, derives ApplicationVersion from the version string and builds the
 * AddinManager. OnStartupComplete then starts the app and, for hosts older than Office2007, sets
 * up classic menus. GetCustomUI returns embedded ribbon XML, downgraded for hosts older than
 * Office2010. The ribbon callbacks read and write the shared AddinManager.SettingsCreatePDF,
 * handle the Excel-specific ids here and pass every other id to ConnectBase. OnBeginShutdown and
 * OnClose both go through CloseApp, which releases the wrapped application.
 */
using System;
using System.Drawing;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Win32;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.ClassicUI;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Wrappers;
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi.Enums;

namespace Welvitor.OfficeAddin.Net.Connect
{
    /// <summary>
    /// The interface for the extensibility for add-in
    /// </summary>   
    [Guid("D18A5A71-C366-4E36-8F0A-12888F4086F1"),
   ProgId(ProdId),
   ComVisible(true)]
    public class ConnectExcel : ConnectBase, IDTExtensibility2, NetOffice.OfficeApi.IRibbonExtensibility
    {
        /// <summary>
        /// Office registry key name 
        /// </summary>
        private const string AddinOfficeRegistryKey = @"Software\Microsoft\Office\Excel\AddIns\";

        /// <summary>
        /// Used as the COM ProgId through the attribute on this class, so it has to be a
        /// compile-time constant.
        /// </summary>
        public const string ProdId = "LanviTiaProfessional.MSExcelAddin11";
      
        /// <summary>
        /// Resource file name only; GetCustomUI prefixes it with the embedded-resource folder path
        /// before reading it.
        /// </summary>
        private const string RibbonUIXml = @"RibbonExcel.xml";

        /// <summary>
        /// Namespace URI that DowngradeRibbonXmlTo2007 writes in place of the newer one below, so
        /// older hosts can load the same markup.
        /// </summary>
        private const string Office2007AndBelowSchema = @"http://schemas.microsoft.com/office/2006/01/customui";
        private const string Office2010AndAboveSchema = @"http://schemas.microsoft.com/office/2009/07/customui";

        /// <summary>
        /// These ids are compared with control.Id in the ribbon callbacks and also serve as keys
        /// into mapStrings, so one constant drives both the behaviour and the label of a control.
        /// </summary>
        private const string ButtonCreatePdfId = "Button_CreatePDF";
        private const string ButtonCreatePdfDescriptionId = "Button_CreatePDF_Description";
        private const string ButtonCreatePDFFromTextSelectedId = "Button_CreatePDFFromTextSelected";
        private const string ContextMenuTextCreatePDFFromSelectedTextId = "ContextMenuTextCreatePDFFromSelectedText";
        
        private const string ButtonCreatePDFAndEmailId = "Button_CreatePDFAndEmail";
        private const string ButtonCreatePDFAndEmailDescriptionId = "Button_CreatePDFAndEmail_Description";

        /// <summary>
        /// Ids of the Excel settings group; the check box ids select which settings flag
        /// CheckBoxAction and GetPressed touch.
        /// </summary>
        private const string ExcelSettingsGroupId = "Excel_Settings_Group";
        private const string ExcelSettingsLinksCheckboxId = "Office_Settings_Links_CheckBox";
        private const string ExcelSettingsLinksCheckboxDescriptionId = "Office_Settings_Links_CheckBox_Description";

        private const string ExcelSettingsSheetsToBookmarksCheckBoxId = "Excel_Settings_SheetsToBookmarks_CheckBox";
        private const string ExcelSettingsSheetsToBookmarksCheckBoxDescriptionId = "Excel_Settings_SheetsToBookmarks_CheckBox_Description";

        /// <summary>
        /// The include combo box is matched with EndsWith rather than equality, and its item ids
        /// are built by appending an index to this string.
        /// </summary>
        private const string ExcelSettingsIncludeComboboxId = "Excel_Settings_Include_ComboBox";
        private const string ExcelSettingsIncludeComboboxDescriptionId = "Excel_Settings_Include_ComboBox_Description";

        /// <summary>
        /// Only assigned in OnStartupComplete when the host is older than Office2007; on newer
        /// hosts it stays null.
        /// </summary>
        private ClassicUIExcel classicUI;

        /// <summary>
        /// Generic for office application object.
        /// </summary>
        public NetOffice.ExcelApi.Application ExcelApplication { get; private set; }

        /// <summary>
        /// When connected through the IDTExtensibility2 interface, this 
        /// method is called.  When this method exits, the COM component 
        /// will be disconnected from VBA.  Use the OnDisconnection() 
        /// method to perform cleanup.  
        /// </summary>
        /// <param name="Application">The application object.</param>
        /// <param name="ConnectMode">The connection mode.</param>
        /// <param name="AddInInst">The add-in instance.</param>
        /// <param name="custom">The custom array.</param>
        void IDTExtensibility2.OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            // StackTracer is disposed at the end of the block, so the trace covers the whole
            // connection step, including the error path.
            using (new StackTracer("OnConnection", new[] { Application, ConnectMode, AddInInst, custom }))
            {
                try
                {
                    // The wrapper has to exist before anything else because the version below is
                    // read from it and CloseApp later disposes it.
                    ExcelApplication = new NetOffice.ExcelApi.Application(null, Application);
                    Tracer.Instance.TraceWL3("Excel NetOffice object: {0}", ExcelApplication);
                    int version;
                    // Only the major part is used: a version string of "12.0" splits to "12" and
                    // gives 12. If that part is not numeric, TryParse leaves version at 0 and
                    // ApplicationVersion becomes (OfficeVersion)0.
                    int.TryParse(ExcelApplication.Version.Split('.')[0], out version);
                    this.ApplicationVersion = (OfficeVersion) version;
                    Tracer.Instance.TraceWL3("Excel NetOffice parsed version: {0}", this.ApplicationVersion);

                    // Culture setup runs before FillStringMap, which fills the label map from the
                    // Strings resources.
                    CultureHelper.InitializeCulture();
                    this.FillStringMap();

                    // Created after the string map and version are set, since the manager is
                    // passed this connect object.
                    this.AddinManager = new AddinManagerExcel(this); //Responsible for all other functionality

                    this.InitOfficeSettings();
                    this.InitExternalAddinObject(AddInInst, this);
                }
                catch (Exception exc)
                {
                    // Failures are shown and traced here rather than rethrown, so the host gets no
                    // exception from OnConnection; later callbacks may then find AddinManager or
                    // ExcelApplication unset.
                    string messageBoxText = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, exc.Message);
                    MessageBox.Show(messageBoxText, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
                }
            }
        }


        /// <summary>
        /// When disconnected from the IDTExtensibility2 interface, this
        /// method is called.
        /// </summary>
        /// <param name="RemoveMode">The remove mode.</param>
        /// <param name="custom">The custom array.</param>
        void IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            // Only traces the call and its arguments; cleanup happens through OnBeginShutdown and
            // CloseApp instead.
            using (new StackTracer("OnDisconnection", RemoveMode, custom))
            {
            }
        }

        /// <summary>
        /// Starts the add-in and sets up the classic menus for older Office versions.
        /// </summary>
        /// <param name="custom">The custom array.</param>
        void IDTExtensibility2.OnStartupComplete(ref Array custom)
        {
            using (new StackTracer("OnStartupComplete"))
            {
                try
                {
                    // StartUpApp runs before the classic menus are built, so those menus are
                    // created against a started add-in.
                    this.StartUpApp();

                    // Hosts from Office2007 up get their UI from GetCustomUI, so the command-bar
                    // menus are built only for older versions.
                    if (this.ApplicationVersion < OfficeVersion.Office2007)
                    {
                        this.classicUI = new ClassicUIExcel(this);
                        this.classicUI.SetupClassicGui();
                    }
                }
                catch (Exception exc)
                {
                    // Prefers the inner exception's message when there is one with text, since
                    // that usually names the underlying failure; otherwise the outer message is
                    // shown.
                    var innerMessage = exc.InnerException != null && !String.IsNullOrEmpty(exc.InnerException.Message)
                                           ? exc.InnerException.Message : exc.Message;
                    string messageBoxText = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, innerMessage);
                    MessageBox.Show(messageBoxText, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
                }
            }
        }

        /// <summary>
        /// Called when the collection of add-ins changes.
        /// </summary>
        /// <param name="custom">The custom array.</param>
        void IDTExtensibility2.OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>
        /// Closes the add-in when the host begins shutting down.
        /// </summary>
        /// <param name="custom">The custom array.</param>
        void IDTExtensibility2.OnBeginShutdown(ref Array custom)
        {
            using (new StackTracer("OnBeginShutdown"))
            {
                // Shares CloseApp with OnClose, so the same release of the wrapped application
                // happens on either path.
                CloseApp();
            }
        }

        #region IRibbonExtensibility members

        /// <summary>
        /// Get the Ribbon XML for the main ribbon
        /// </summary>
        /// <param name="RibbonID"></param>
        /// <returns>XML ribbon description</returns>
        public string GetCustomUI(string RibbonID)
        {
            string customUI;

            using (new StackTracer("GetCustomUI"))
            {
                try
                {
                    // The name is resolved inside the assembly's embedded resources, giving
                    // ".UIResources.Ribbon.RibbonExcel.xml".
                    var ribbonXml = Utilities.ReadString(".UIResources.Ribbon." + RibbonUIXml);

                    // Markup is authored for the newer schema; hosts older than Office2010 get a
                    // version with the older namespace and without context menus.
                    customUI = this.ApplicationVersion < OfficeVersion.Office2010
                                     ? this.DowngradeRibbonXmlTo2007(ribbonXml)
                                     : ribbonXml;
                }
                catch (Exception exc)
                {
                    string messageBoxText = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured,
                                                          Environment.NewLine, exc.Message);
                    MessageBox.Show(messageBoxText, Strings.AddinFriendlyName, MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());

                    // On failure an empty string is returned, so the host receives no custom
                    // ribbon markup for this add-in.
                    customUI = string.Empty;
                }
            }

            return customUI;
        }

        #endregion

        #region Register/Unregister functions

        /// <summary>
        /// Registers for use by COM to bypass the need to run RegAsm.exe.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterFunction(Type type)
        {
        }

        /// <summary>
        /// Unregisters for use by COM to bypass the need to run RegAsm.exe.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnregisterFunction(Type type)
        {
        }

        #endregion


        #region General events for handling COM generated events

        /// <summary>
        /// Routes to the same CloseApp used by OnBeginShutdown.
        /// </summary>
        private void OnClose()
        {
            using (new StackTracer("OnClose"))
            {
                CloseApp();
            }
        }

        #endregion

        #region Action menu events 

        /// <summary>
        /// The Ribbon action handler.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        public override void OnAction(NetOffice.OfficeApi.IRibbonControl control)
        {
            using (new StackTracer("OnAction", control))
            {
                try
                {
                    // Only the two create buttons are handled here; any other id, including shared
                    // controls, falls through to ConnectBase.OnAction.
                    switch (control.Id)
                    {
                        case ButtonCreatePdfId:
                            this.AddinManager.CreatePDF();
                            break;

                        case ButtonCreatePDFAndEmailId:
                            this.AddinManager.CreatePDFAndAttach();
                            break;
                        // Delegating to base keeps the common buttons working without repeating
                        // their cases in each host class.
                        default:
                            base.OnAction(control);
                            break;
                    }

                }
                catch (Exception exc)
                {
                    // Errors raised by the manager are reported to the user and traced instead of
                    // being passed back into the ribbon callback.
                    string messageBoxText = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, exc.Message);
                    MessageBox.Show(messageBoxText, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
                }
            }
        }

        /// <summary>
        /// The Ribbon check box action handler.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <param name="pressed">" Indicating if pressed or not.</param>
        public override void CheckBoxAction(NetOffice.OfficeApi.IRibbonControl control, bool pressed)
        {
            try
            {
                switch (control.Id)
                {
                    // Links is a setting on the common settings type, while the bookmarks flag
                    // below exists only on SettingsExcel, so that case needs the cast.
                    case ExcelSettingsLinksCheckboxId:
                        this.AddinManager.SettingsCreatePDF.ConvertLinks = pressed;
                        break;
                    case ExcelSettingsSheetsToBookmarksCheckBoxId:
                        ((SettingsExcel) this.AddinManager.SettingsCreatePDF).ConvertSheetsToBookmarks = pressed;
                        break;
                    default:
                        base.CheckBoxAction(control, pressed);
                        break;
                }

                // Invalidating makes the ribbon call GetPressed again for this control, so the
                // check mark reflects the value just stored, also for ids handled by base.
                this.RibbonUi.InvalidateControl(control.Id);
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
            }
        }

        /// <summary>
        /// The Ribbon check box action handler.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <returns> The check mark value for the specifed control.</returns>
        public override bool GetPressed(NetOffice.OfficeApi.IRibbonControl control)
        {
            // Reads the same two flags that CheckBoxAction writes, so both methods must handle the
            // same ids.
            try
            {
                switch (control.Id)
                {
                    case ExcelSettingsLinksCheckboxId:
                        return this.AddinManager.SettingsCreatePDF.ConvertLinks;

                    case ExcelSettingsSheetsToBookmarksCheckBoxId:
                        return ((SettingsExcel) this.AddinManager.SettingsCreatePDF).ConvertSheetsToBookmarks;

                    default:
                        return base.GetPressed(control);
                }
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());

                // Any failure reports the box as unchecked rather than letting the exception reach
                // the ribbon.
                return false;
            }
        }

        /// <summary>
        /// The Ribbon drop down action handler.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <param name="selectedId">The id of the selected item.</param>
        /// <param name="selectedIndex">The index of the selected item.</param>
        public override void DropDownAction(NetOffice.OfficeApi.IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                // Matched by suffix, so any control id ending with the combo box id, such as a
                // prefixed copy in another group, is treated the same way.
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    ((SettingsExcel)this.AddinManager.SettingsCreatePDF).PrintingView = (SheetsLayout)selectedIndex;
                }
                else
                    base.DropDownAction(control, selectedId, selectedIndex);
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
            }
        }
        #endregion

        #region Control events

        /// <summary>
        /// The Ribbon button image setter.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <returns>Returns an image for the specifed control.</returns>
        public override Bitmap UpdateImage(NetOffice.OfficeApi.IRibbonControl control)
        {
            Bitmap result;
            try
            {
                // Default image, used for every control other than the create button and for data
                // sources not listed below.
                var imageResourceName = "create_pdf_from_email.png";

                switch (control.Id)
                {
                    case ButtonCreatePdfId:
                        // The create button's image follows the chosen data source: Folder gives
                        // create_pdf_from_folder.png, while an unlisted source keeps the default
                        // name.
                        switch (this.AddinManager.SettingsCreatePDF.PDFDataSource)
                        {
                            case Common.Enums.PDFDataSource.AttachedMessages:
                                imageResourceName = "create_pdf_from_attachments.png";
                                break;
                            case Common.Enums.PDFDataSource.Folder:
                                imageResourceName = "create_pdf_from_folder.png";
                                break;
                            case Common.Enums.PDFDataSource.TextSelection:
                                imageResourceName = "create_pdf_from_selected_text.png";
                                break;
                        }
                        break;
                }

                // All images are read from the same embedded resource folder as the ribbon XML.
                result = ImageUtilities.ReadBitmap(@".UIResources.Ribbon." + imageResourceName);
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());

                // A null bitmap is returned on failure, which leaves the control without an image
                // from this callback.
                result = null;
            }
            return result;
        }
        /// <summary>
        /// The Ribbon supertip setter.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <returns> The string with the supertip value for the specifed control.</returns>
        public override string GetSupertip(NetOffice.OfficeApi.IRibbonControl control)
        {
            string supertip;

            try
            {
                // The base text is fetched first so the Excel case only appends to it.
                supertip = base.GetSupertip(control);
                switch (control.Id)
                {
                    case ButtonCreatePdfId:
                        {
                            var selectedDataSource = this.AddinManager.SettingsCreatePDF.PDFDataSource;
                            switch (selectedDataSource)
                            {
                                // With a text-selection source, the create button's supertip gets
                                // the mapped text for the selected-text button appended directly
                                // after the base text.
                                case Common.Enums.PDFDataSource.TextSelection:
                                    supertip += this.mapStrings[ButtonCreatePDFFromTextSelectedId];
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());

                // On any failure the whole supertip, base part included, is replaced by an empty
                // string.
                supertip = string.Empty;
            }

            return supertip;
        }

        /// <summary>
        /// The Ribbon item count setter.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <returns> The int with the count of items for the specifed control.</returns>
        public override int GetItemCount(NetOffice.OfficeApi.IRibbonControl control)
        {
            // Starts at 0 so an exception leaves the control with no items.
            int result = 0;

            try
            {
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    // Three items, matching cases 0 to 2 in GetItemLabel; changing one without the
                    // other leaves items unlabelled or hidden.
                    result = 3;
                }
                else
                    result = base.GetItemCount(control);
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
            }

            return result;
        }

        /// <summary>
        /// The Ribbon item label setter.
        /// </summary>
        ///<param name="control">The Ribbon control</param>
        /// <param name="index">The int with the index of an item for
        /// the specifed control.</param>
        /// <returns> The string with the label value for the specifed control.</returns>
        public override string GetItemLabel(NetOffice.OfficeApi.IRibbonControl control, int index)
        {
            string result = string.Empty;

            try
            {
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    // Indexes outside 0 to 2 keep the empty label the result was initialised with.
                    switch (index)
                    {
                        case 0:
                            // The label order here has to match SheetsLayout, because
                            // DropDownAction and GetSelectedItemID convert between index and enum
                            // value by a plain cast.
                            result = Strings.Excel_Settings_Include_ActiveSheets;
                            break;
                        case 1:
                            result = Strings.Excel_Settings_Include_Workbook;
                            break;
                        case 2:
                            result = Strings.Excel_Settings_Include_Selection;
                            break;
                    }
                }
                else
                    result = base.GetItemLabel(control, index);
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
            }

            return result;
        }

        /// <summary>
        /// The Ribbon item id setter.
        /// </summary>
        ///<param name="control">The Ribbon control</param>
        /// <param name="index">The int with the index of an item for
        /// the specifed control.</param>
        /// <returns> The string with the item id for the specifed control.</returns>
        public override string GetItemID(NetOffice.OfficeApi.IRibbonControl control, int index)
        {
            string result = string.Empty;

            try
            {
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    // Item ids are the combo box id plus the index, so index 2 gives
                    // "Excel_Settings_Include_ComboBox2"; GetSelectedItemID must build the same
                    // form.
                    result = ExcelSettingsIncludeComboboxId + index;
                }
                else
                    result = base.GetItemID(control, index);
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
            }

            return result;
        }

        /// <summary>
        /// Reports which include item is selected by turning the stored PrintingView back into an
        /// item id.
        /// </summary>
        public override string GetSelectedItemID(NetOffice.OfficeApi.IRibbonControl control)
        {
            string result;

            try
            {
                // The enum is formatted with the invariant culture so the digits always match
                // those built in GetItemID. This runs before the id check, so a failure reading
                // the Excel settings sends every control to the catch.
                var index =
                    ((int)((SettingsExcel)this.AddinManager.SettingsCreatePDF).PrintingView).ToString(
                        System.Globalization.CultureInfo.InvariantCulture);
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    // With PrintingView stored as (SheetsLayout)1, this yields
                    // "Excel_Settings_Include_ComboBox1", the id GetItemID gave the second item.
                    result = ExcelSettingsIncludeComboboxId + index;
                }
                else
                {
                    result = base.GetSelectedItemID(control);
                }
            }
            catch (Exception exc)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());

                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// The Ribbon item enabled setter.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <returns> The bool with enabled of a control for
        /// the specifed control.</returns>
        public override bool GetEnabled(NetOffice.OfficeApi.IRibbonControl control)
        {
            // No per-control check is made here, so every control this callback is bound to is
            // enabled.
            return true;
        }

        /// <summary>
        /// The Ribbon button visibility setter.
        /// </summary>
        /// <param name="control">The Ribbon control</param>
        /// <returns> The bool with visibility of a control for
        /// the specifed control.</returns>
        public override bool GetVisible(NetOffice.OfficeApi.IRibbonControl control)
        {
            using (new StackTracer("GetVisible", control))
            {
                try
                {
                    // Every id falls into the default case, so visibility is decided entirely by
                    // ConnectBase.
                    switch (control.Id)
                    {
                        default:

                            return base.GetVisible(control);
                    }
                }
                catch (Exception exc)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
                }
            }
            // Reached only after an exception, so a failure leaves the control visible.
            return true;
        }
        #endregion

        /// <summary>
        /// Fill MAP
        /// </summary>
        protected override void FillStringMap()
        {
            // Base entries are added first; assignments below overwrite any entry the base put
            // under the same key.
            base.FillStringMap();

            this.mapStrings[ButtonCreatePdfId] = Strings.Button_CreatePDF;
            this.mapStrings[ButtonCreatePdfDescriptionId] = Strings.Button_CreatePDF_Description;
            this.mapStrings[ButtonCreatePDFFromTextSelectedId] = Strings.Button_CreatePDFFromTextSelected;
            // The context menu label is made by joining the create-button text and the
            // selected-text button text with a space.
            this.mapStrings[ContextMenuTextCreatePDFFromSelectedTextId] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromTextSelected;
            this.mapStrings[ButtonCreatePDFAndEmailId] = Strings.Button_CreatePDFAndEmail;
            this.mapStrings[ButtonCreatePDFAndEmailDescriptionId] = Strings.Button_CreatePDFAndEmail_Description;
            this.mapStrings[ExcelSettingsGroupId] = Strings.Excel_Settings_Group;
            this.mapStrings[ExcelSettingsLinksCheckboxId] = Strings.Office_Settings_Links_CheckBox;
            this.mapStrings[ExcelSettingsLinksCheckboxDescriptionId] = Strings.Office_Settings_Links_CheckBox_Description;
            this.mapStrings[ExcelSettingsSheetsToBookmarksCheckBoxId] = Strings.Excel_Settings_SheetsToBookmarks_CheckBox;
            this.mapStrings[ExcelSettingsSheetsToBookmarksCheckBoxDescriptionId] = Strings.Excel_Settings_SheetsToBookmarks_CheckBox_Description;
            // Keyed by the combo box id itself, while its items use the indexed ids from
            // GetItemID.
            this.mapStrings[ExcelSettingsIncludeComboboxId] = Strings.Excel_Settings_Include_ComboBox;
            this.mapStrings[ExcelSettingsIncludeComboboxDescriptionId] = Strings.Excel_Settings_Include_ComboBox_Description;
        }


        protected override void StartUpApp()
        {
            // Kept as an override point for Excel; it currently adds nothing to the base start-up.
            base.StartUpApp();
        }

        protected override void CloseApp()
        {
            using (new StackTracer("CloseApp"))
            {
                try
                {
                    // The base shutdown runs before the wrapper is disposed, so it can still use
                    // the Excel objects.
                    base.CloseApp();
                    // The wrapper stays null if OnConnection failed before creating it, so the
                    // check avoids an exception during shutdown.
                    if (null != this.ExcelApplication)
                    {
                        this.ExcelApplication.Dispose();
                    }
                }
                catch (Exception exc)
                {
                    // Shutdown errors are shown and traced, not rethrown to the host.
                    string messageBoxText = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, exc.Message);
                    MessageBox.Show(messageBoxText, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Tracer.Instance.TraceWL3("Exception: {0}", exc.ToString());
                }
            }
        }
        
        private string DowngradeRibbonXmlTo2007(string ribbonXml)
        {
            string result;

            using (new StackTracer("DowngradeRibbonXmlTo2007"))
            {
                // Every occurrence of the newer namespace URI is replaced with the older one.
                ribbonXml = ribbonXml.Replace(Office2010AndAboveSchema, Office2007AndBelowSchema);
                // Keeps only the text before the first context menu tag and closes the root again.
                // Given "<customUI><ribbon/><contextMenus>…</contextMenus></customUI>", the result
                // is "<customUI><ribbon/></customUI>". This relies on the context menus coming
                // after everything else that must be kept.
                result = ribbonXml.Contains("<contextMenus>")
                             ? ribbonXml.Split(new[] {"<contextMenus>"}, StringSplitOptions.RemoveEmptyEntries)[0] +
                               "</customUI>"
                             : ribbonXml;
            }

            return result;
        }
    }
}
