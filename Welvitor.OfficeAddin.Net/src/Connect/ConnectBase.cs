/*
 * Serves as the shared base for the host-specific connect classes and answers the Office ribbon
 * callbacks. Labels, tooltips, checkbox states and combobox items come from the mapStrings table
 * and from AddinManager.SettingsCreatePDF, and user changes are written back into those settings.
 * FillStringMap builds the string table from ApplicationVersion, so the version must be set first.
 * OnLoadRibbon stores the ribbon so that CheckBoxAction can refresh a control afterwards.
 * StartUpApp, InitOfficeSettings and CloseApp prepare the help file, seed and load the settings,
 * and then delete the help file and save the settings. Most callbacks catch their exceptions,
 * trace them and return a fallback value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;

using Microsoft.Win32;

using Welvitor.OfficeAddin.Net.Common;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.UI;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Wrappers;
using Welvitor.PdfCommon.Net.Enums.Creator;

using NetOffice;

using extensibility = NetOffice.ExtensibilityApi;
using excel = NetOffice.ExcelApi;
using outlook = NetOffice.OutlookApi;
using powerpnt = NetOffice.PowerPointApi;
using word = NetOffice.WordApi;

using system = System;

using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.ExcelApi.Enums;
using NetOffice.ExtensibilityApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.PowerPointApi.Enums;
using NetOffice.WordApi.Enums;
using NetOffice.WordApi;


#region Addin Manager

namespace Welvitor.OfficeAddin.Net.Connect
{
    /// <summary>
    /// Base class for all connect implementation
    /// </summary>
    public abstract class ConnectBase
    {
        #region Private members

        /// <summary>
        /// FillStringMap and InitOfficeSettings read this field directly. A derived class must set
        /// ApplicationVersion before calling them, or the Office 2013 uppercase tab name and the
        /// Office 2003 secure override will not apply.
        /// </summary>
        private OfficeVersion applicationVersion = OfficeVersion.Unknown;

        #endregion

        #region Protected members

        /// <summary>
        /// Maps ribbon control Ids, and each Id with "_Description" appended, to display text. It
        /// is null until FillStringMap runs, so lookups before then throw and the callbacks return
        /// an empty string from their catch blocks.
        /// </summary>
        protected Dictionary<string, string> mapStrings;

        #endregion

        #region ConstructorDesctructor

        /// <summary>
        /// Does no work; AddinManager, ApplicationVersion and mapStrings are assigned later by the
        /// derived class.
        /// </summary>
        protected ConnectBase()
        {
        }

        #endregion

        #region Constants

        /// <summary>
        /// Success type returned by win32 api method call
        /// </summary>
        public static long S_OK = 0;

        /// <summary>
        /// Success type returned by win32 api method call
        /// </summary>
        public static long S_FALSE = 1;

        /// <summary>
        /// Failed type returned by win32 api method call
        /// </summary>
        public static long E_FAIL = -2147352567L;

        #endregion

        #region Public Properties

        /// <summary>
        /// Determines if current psrocess is running as 64bit process or not
        /// </summary>
        public bool Is64BitProcess
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one.
            get { return IntPtr.Size == 8; }
        }

        /// <summary>
        /// Used to access the addin manager
        /// </summary>
        public AddinManagerBase AddinManager
        {
            // Must be assigned before any ribbon callback or InitOfficeSettings runs. The
            // callbacks dereference it without a null check, so if it is missing the
            // NullReferenceException is only traced by their catch blocks.
            get;
            set;
        }

        /// <summary>
        /// The registered ribbon UI
        /// </summary>
        public IRibbonUI RibbonUi
        {
            // Stays null until OnLoadRibbon runs.
            get;
            private set;
        }

        /// <summary>
        /// Represents the product version of the hosting application
        /// </summary>
        public OfficeVersion ApplicationVersion
        {
            get
            {
                return applicationVersion;
            }
            protected set
            {
                applicationVersion = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize an external "office Add-In" object e.g. outlook addin
        /// </summary>
        /// <param name="AddInInstance"></param>
        public void InitExternalAddinObject(object AddInInstance, ConnectBase Connect)
        {
            // Sets the COM object's "Object" property through late binding, handing it a new
            // OfficeAddinUtilities that wraps the given Connect rather than this instance. Any
            // failure propagates to the caller because nothing is caught here.
            AddInInstance.GetType().InvokeMember("Object", BindingFlags.SetProperty, null, AddInInstance, new object[] { new OfficeAddinUtilities(Connect) });
        }

        /// <summary>
        /// Adds appropriate entries to the registry for an ActiveX/OLE Control.
        /// </summary>
        public static void RegisterFunction(Type type, string addinOfficeRegistryKey, string prodId)
        {
        }

        /// <summary>
        /// Removes entries from the registry.
        /// </summary>
        public static void UnregisterFunction(Type type, string addinOfficeRegistryKey, string prodId)
        {
        }

        public Boolean Suppress64BitHostApplication()
        {
            // Returns false unconditionally.
            return false;
        }

        public virtual void OnAction(IRibbonControl control)
        {
            // The using block disposes the StackTracer when the callback leaves, whether or not an
            // exception was thrown.
            using (StackTracer trace = new StackTracer("ConnectBase.OnAction", control))
            {
                try
                {
                    // Only Button_Advanced is acted on; clicks from any other control Id are
                    // ignored.
                    switch (control.Id)
                    {
                        case "Button_Advanced":
                            AddinManager.ShowAdvancedSettingsDialog();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The format {0}{1}{1}{2} puts two line breaks between the generic error text
                    // and the exception message, which leaves a blank line between them in the
                    // dialog.
                    string message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                    MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Each known checkbox Id writes one flag on SettingsCreatePDF. GetPressed reads the same
        /// Id list, so a new checkbox must be added to both switches.
        /// </summary>
        public virtual void CheckBoxAction(IRibbonControl control, bool pressed)
        {
            try
            {
                switch (control.Id)
                {
                    case "Creation_Secure_CheckBox":
                        AddinManager.SettingsCreatePDF.CreationSecure = pressed;
                        break;
                    case "Creation_PDFA_CheckBox":
                        AddinManager.SettingsCreatePDF.CreationPDFA = pressed;
                        break;
                    case "Creation_TaggedPDF_CheckBox":
                        AddinManager.SettingsCreatePDF.CreationTaggedPDF = pressed;
                        break;
                    case "General_Settings_Open_CheckBox":
                        AddinManager.SettingsCreatePDF.OpenPDFFileAfterCreation = pressed;
                        break;
                    case "General_Settings_Prompt_CheckBox":
                        AddinManager.SettingsCreatePDF.PromptForFilename = pressed;
                        break;
                    case "General_Settings_Summary_CheckBox":
                        AddinManager.SettingsCreatePDF.ConvertDocumentSummary = pressed;
                        break;
                    default:
                        break;
                }

                // Invalidation makes Office ask GetPressed again for this control, so the checkbox
                // shows the value now stored. It also runs for unknown Ids. If RibbonUi is still
                // null the setting has already been written, but the throw is only traced.
                RibbonUi.InvalidateControl(control.Id);
            }
            catch (Exception ex)
            {
                // Unlike OnAction, a failure here is only traced and no message box is shown.
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Mirrors CheckBoxAction's Id list. It returns false for an unknown Id and also after any
        /// exception, such as a missing AddinManager.
        /// </summary>
        public virtual bool GetPressed(IRibbonControl control)
        {
            try
            {
                switch (control.Id)
                {
                    case "Creation_Secure_CheckBox":
                        return AddinManager.SettingsCreatePDF.CreationSecure;
                    case "Creation_PDFA_CheckBox":
                        return AddinManager.SettingsCreatePDF.CreationPDFA;
                    case "Creation_TaggedPDF_CheckBox":
                        return AddinManager.SettingsCreatePDF.CreationTaggedPDF;
                    case "General_Settings_Open_CheckBox":
                        return AddinManager.SettingsCreatePDF.OpenPDFFileAfterCreation;
                    case "General_Settings_Prompt_CheckBox":
                        return AddinManager.SettingsCreatePDF.PromptForFilename;
                    case "General_Settings_Summary_CheckBox":
                        return AddinManager.SettingsCreatePDF.ConvertDocumentSummary;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }
            return false;
        }

        public virtual bool GetPossibleDataSource(PDFDataSource currentDataSource)
        {
            // The base returns false for every data source.
            return false;
        }

        public virtual void DropDownAction(IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                // EndsWith is used because the same combobox appears on several tabs, so its Id
                // can carry a prefix.
                if (control.Id.EndsWith("General_Settings_TargetPath_ComboBox"))
                {
                    // The index is cast straight to PDFTargetFolderType and selectedId is ignored.
                    // The item order in GetItemLabel (0 system, 1 specific, 2 recent, 3 original
                    // file folder) must therefore match the enum's numeric values.
                    AddinManager.SettingsCreatePDF.TargetFolderType = (PDFTargetFolderType)selectedIndex;
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }
        }

        public virtual Bitmap UpdateImage(IRibbonControl control)
        {
            try
            {
                // The control is ignored, so every control asking for an image gets the same
                // embedded bitmap.
                string imageName = "create_pdf_from_email.png";

                // The name is passed as a relative resource suffix, here
                // ".UIResources.Ribbon.create_pdf_from_email.png". If reading fails, the catch
                // returns null.
                return ImageUtilities.ReadBitmap(".UIResources.Ribbon." + imageName);
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                return null;
            }
        }

        public stdole.IPictureDisp GetImage(string imageName)
        {
            try
            {
                // Names that start with "context" are read from the context-menu resources and all
                // others from the ribbon ones. For example, "context_pdf.png" becomes
                // ".UIResources.ContextMenu.context_pdf.png".
                string path = imageName.StartsWith("context") ? ".UIResources.ContextMenu." : ".UIResources.Ribbon.";

                stdole.IPictureDisp disp = null;

                // The inner try traces a read or conversion failure and lets disp stay null. The
                // outer catch handles a null imageName, because StartsWith throws before the inner
                // try is reached.
                try
                {
                    disp = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(path + imageName));
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }

                return disp;
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                return null;
            }
        }

        public virtual string GetLabel(IRibbonControl control)
        {
            try
            {
                switch (control.Id)
                {
                    // The tab label can be overridden per host through WelvitorAppData using that
                    // host's registry key. A subclass that is none of the four connect types keeps
                    // ribbonTabName empty and falls back to the default name.
                    case "WelvitorTab":
                        {
                            string ribbonTabName = "";

                            if (this is ConnectOutlook)
                                ribbonTabName = WelvitorAppData.GetRibbonTabName(WelvitorAppData.OutlookRegKey);
                            else
                                if (this is ConnectWord)
                                    ribbonTabName = WelvitorAppData.GetRibbonTabName(WelvitorAppData.WordRegKey);
                            else
                                    if (this is ConnectExcel)
                                        ribbonTabName = WelvitorAppData.GetRibbonTabName(WelvitorAppData.ExcelRegKey);
                                    else
                                        if (this is ConnectPowerPoint)
                                            ribbonTabName = WelvitorAppData.GetRibbonTabName(WelvitorAppData.PowerPointRegKey);

                            string key = "WelvitorTab";

                            string name = "";

                            // A null or empty name read for the host falls back to the mapStrings
                            // entry, which FillStringMap uppercases for Office 2013.
                            if (!
                                string.IsNullOrEmpty(ribbonTabName))
                                    name = ribbonTabName;
                            else
                                name = mapStrings[key];

                            return name;
                        }

                    default:
                        {
                            // An Id missing from mapStrings throws KeyNotFoundException, which the
                            // catch turns into an empty label.
                            return mapStrings[control.Id];
                        }
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                return string.Empty;
            }
        }

        public virtual string GetScreentip(IRibbonControl control)
        {
            try
            {
                // Returns the same string as the default label, without the registry override that
                // GetLabel applies to the tab. A missing key yields an empty string.
                return mapStrings[control.Id];
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                return string.Empty;
            }
        }

        public virtual string GetSupertip(IRibbonControl control)
        {
            try
            {
                string mapKey = control.Id + "_Description";

                // ContainsKey keeps a missing description from throwing, and a space is always
                // appended. For example, "Button_Advanced" gives the advanced-button description
                // followed by " ", and an Id with no description gives just " ".
                return (mapStrings.ContainsKey(mapKey) ? mapStrings[mapKey] : string.Empty) + " ";
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                return string.Empty;
            }
        }

        public virtual int GetItemCount(IRibbonControl control)
        {
            int itemCount = 0;

            try
            {
                // We need to cover 4 cases because of the combobox is included to several tab towards the office.
                if (control.Id.EndsWith("General_Settings_TargetPath_ComboBox"))
                {
                    // Four matches the four cases handled in GetItemLabel. Every other control
                    // reports zero items.
                    itemCount = 4;
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }

            return itemCount;
        }

        public virtual string GetItemLabel(IRibbonControl control, int index)
        {
            string label = string.Empty;

            try
            {
                // We need to cover 4 cases because of the combobox is included to several tab towards the office.
                if (control.Id.EndsWith("General_Settings_TargetPath_ComboBox"))
                {
                    // An index outside 0..3 leaves the label empty.
                    switch (index)
                    {
                        case 0:
                            label = mapStrings["General_Settings_TargetPath_SystemFolder"];
                            break;
                        case 1:
                            label = mapStrings["General_Settings_TargetPath_SpecificFolder"];
                            break;
                        case 2:
                            label = mapStrings["General_Settings_TargetPath_RecentFolder"];
                            break;
                        case 3:
                            label = mapStrings["General_Settings_TargetPath_OriginalFileFolder"];
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }

            return label;
        }

        public virtual string GetItemID(IRibbonControl control, int index)
        {
            string id = string.Empty;

            try
            {
                // We need to cover 4 cases because of the combobox is included to several tab towards the office.
                if (control.Id.EndsWith("General_Settings_TargetPath_ComboBox"))
                {
                    // The item Id drops any prefix on control.Id, so index 2 gives
                    // "General_Settings_TargetPath_ComboBox2" on every tab. GetSelectedItemID
                    // builds the same form, which lets Office match the selected item.
                    id = "General_Settings_TargetPath_ComboBox" + index.ToString();
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
            }

            return id;
        }

        public virtual string GetSelectedItemID(IRibbonControl control)
        {
            string id;

            try
            {
                // The enum's integer value is formatted with the invariant culture, so a value of
                // 3 becomes "3" whatever the user's locale.
                string selectedItem = ((int)AddinManager.SettingsCreatePDF.TargetFolderType).ToString(CultureInfo.InvariantCulture);

                if (control.Id.EndsWith("General_Settings_TargetPath_ComboBox"))
                {
                    id = "General_Settings_TargetPath_ComboBox" + selectedItem;
                }
                else
                {
                    // Controls that are not the target-path combobox get only the bare number, for
                    // example "3".
                    id = selectedItem;
                }
            }
            catch (Exception ex)
            {
                Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());

                id = string.Empty;
            }

            return id;
        }

        public virtual bool GetEnabled(IRibbonControl control)
        {
            // Every control is reported as enabled.
            return true;
        }

        public virtual bool GetVisible(IRibbonControl control)
        {
            using (StackTracer trace = new StackTracer("ConnectBase.GetVisible", control))
            {
                try
                {
                    // Both branches return true, so every control is visible whether or not an
                    // exception occurs.
                    switch (control.Id)
                    {
                        case "WelvitorTab":
                            return true;
                        default:
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }

                return true;
            }
        }

        public void OnLoadRibbon(IRibbonUI ribbon)
        {
            using (StackTracer trace = new StackTracer("ConnectBase.OnLoadRibbon", ribbon))
            {
                // Office calls the ribbon onLoad callback when the ribbon is created. Keeping the
                // reference is what later lets CheckBoxAction invalidate individual controls.
                RibbonUi = ribbon;
            }
        }

        /// <summary>
        /// The base does nothing; derived classes may override it.
        /// </summary>
        public virtual void InvalidateControl()
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Fills the maping table used to hold setting using control name on key
        /// </summary>
        protected virtual void FillStringMap()
        {
            // The whole dictionary is replaced, and the tab entry depends on applicationVersion.
            // Keys must match the ribbon control Ids and the Id + "_Description" scheme that
            // GetSupertip reads. The four TargetPath_* keys are read by index in GetItemLabel. A
            // duplicate key would make the collection initializer throw ArgumentException.
            mapStrings = new Dictionary<string, string>
                             {
                                 {"WelvitorToolBar", Strings.WelvitorToolBar},
                                 // Office 2013 shows the tab name in upper case
                                 {
                                     "WelvitorTab",
                                     applicationVersion == OfficeVersion.Office2013 ? Strings.WelvitorTab.ToUpper() : Strings.WelvitorTab
                                 },
                                 {"Creation_Group", Strings.Creation_Group},
                                 {"Creation_Secure_CheckBox", Strings.Creation_Secure_CheckBox},
                                 {
                                     "Creation_Secure_CheckBox_Description",
                                     Strings.Creation_Secure_CheckBox_Description
                                 },
                                 {"Creation_PDFA_CheckBox", Strings.Creation_PDFA_CheckBox},
                                 {"Creation_PDFA_CheckBox_Description", Strings.Creation_PDFA_CheckBox_Description},
                                 {"Creation_TaggedPDF_CheckBox", Strings.Creation_TaggedPDF_CheckBox},
                                 {
                                     "Creation_TaggedPDF_CheckBox_Description",
                                     Strings.Creation_TaggedPDF_CheckBox_Description
                                 },
                                 {"General_Settings_Group", Strings.General_Settings_Group},
                                 {"General_Settings_Open_CheckBox", Strings.General_Settings_Open_CheckBox},
                                 {
                                     "General_Settings_Open_CheckBox_Description",
                                     Strings.General_Settings_Open_CheckBox_Description
                                 },
                                 {"General_Settings_Prompt_CheckBox", Strings.General_Settings_Prompt_CheckBox},
                                 {
                                     "General_Settings_Prompt_CheckBox_Description",
                                     Strings.General_Settings_Prompt_CheckBox_Description
                                 },
                                 {"General_Settings_Summary_CheckBox", Strings.General_Settings_Summary_CheckBox},
                                 {
                                     "General_Settings_Summary_CheckBox_Description",
                                     Strings.General_Settings_Summary_CheckBox_Description
                                 },
                                 {
                                     "General_Settings_TargetPath_ComboBox",
                                     Strings.General_Settings_TargetPath_ComboBox
                                 },
                                 {
                                     "General_Settings_TargetPath_ComboBox_Description",
                                     Strings.General_Settings_TargetPath_ComboBox_Description
                                 },
                                 {
                                     "General_Settings_TargetPath_OriginalFileFolder",
                                     Strings.General_Settings_TargetPath_OriginalFileFolder
                                 },
                                 {
                                     "General_Settings_TargetPath_SpecificFolder",
                                     Strings.General_Settings_TargetPath_SpecificFolder
                                 },
                                 {
                                     "General_Settings_TargetPath_SystemFolder",
                                     Strings.General_Settings_TargetPath_SystemFolder
                                 },
                                 {
                                     "General_Settings_TargetPath_RecentFolder",
                                     Strings.General_Settings_TargetPath_RecentFolder
                                 },
                                 {"Button_Advanced", Strings.Button_Advanced},
                                 {"Button_Advanced_Description", Strings.Button_Advanced_Description},
                                 {"Menu_Welvitor", Strings.Menu_Welvitor},
                                 {"Menu_CreatePDF", Strings.Menu_CreatePDF},
                                 {"Menu_CreateSecurePDF", Strings.Menu_CreateSecurePDF},
                                 {"Menu_CreatePDFAndEmail", Strings.Menu_CreatePDFAndEmail},
                                 {"Menu_Settings", Strings.Menu_Settings},
                             };
        }

        protected virtual void InitOfficeSettings()
        {
            using (new StackTracer("ConnectBase.InitOfficeSettings"))
            {
                // These defaults are assigned before Load runs, so they remain only where Load
                // leaves those properties unchanged.
                AddinManager.SettingsCreatePDF.DocumentAuthor = null;
                AddinManager.SettingsCreatePDF.OpenPDFFileAfterCreation = true;
                AddinManager.SettingsCreatePDF.PromptForFilename = true;
                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OriginalFile;
                AddinManager.SettingsCreatePDF.Load();
                AddinManager.SettingsSecurePDF.Load();
                // This check runs after Load, so on Office 2003 CreationSecure ends up false
                // whatever value was loaded.
                if (applicationVersion == OfficeVersion.Office2003)
                    AddinManager.SettingsCreatePDF.CreationSecure = false;

            }
        }

        protected virtual void CloseApp()
        {
            using (new StackTracer("ConnectBase.CloseApp"))
            {
                try
                {
                    // The help file is deleted before the settings are saved, inside the same try.
                    // If the deletion throws, Save is skipped and the error is shown to the user.
                    HelpFileHelper.DeleteTempHelpFile();
                    AddinManager.SettingsCreatePDF.Save();
                }
                catch (Exception ex)
                {
                    string message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                    MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
            }
        }

        protected virtual void StartUpApp()
        {
            using (new StackTracer("ConnectBase.StartUpApp"))
            {
                try
                {
                    // Startup only prepares the help file. A failure is shown in a message box and
                    // traced, and startup continues.
                    HelpFileHelper.PrepareHelpFile();
                }
                catch (Exception ex)
                {
                    string message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                    MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
            }
        }
        #endregion
    }
}

#endregion
