/*
 * Connects a COM add-in to PowerPoint and drives its ribbon and PDF-creation commands. The host
 * first calls OnConnection, which wraps the application object with NetOffice, reads the major
 * version, sets the culture, fills the label map, creates the PowerPoint add-in manager and loads
 * its settings. It then calls OnStartupComplete, which falls back to classic menus on versions
 * before 2007, and GetCustomUI, which returns the ribbon XML, downgraded for 2007. Ribbon
 * callbacks route each control Id either to AddinManager.SettingsCreatePDF, cast to
 * SettingsPowerPoint for slide options, or to ConnectBase. OnBeginShutdown ends the session
 * through CloseApp, which disposes the application wrapper.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.ClassicUI;
using Welvitor.OfficeAddin.Net.Common;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using NetOffice.OfficeApi;
using NetOffice.PowerPointApi;
using Welvitor.OfficeAddin.Net.Wrappers;
using _Application = NetOffice.PowerPointApi._Application;
using Application = NetOffice.PowerPointApi.Application;

namespace Welvitor.OfficeAddin.Net.Connect
{
  /// <summary>
  /// The object for implementing an Add-in.
  /// The object is referenced by the Connect property in the Add-in registration.
  /// </summary>
  [Guid("25C97994-33D9-4D3C-8503-C6EB9891BF94")]
  [ProgId(ProdId)]
  [ComVisible(true)]
  public class ConnectPowerPoint : ConnectBase, IDTExtensibility2, IRibbonExtensibility
  {
    private const string AddinOfficeRegistryKey = "Software\\Microsoft\\Office\\PowerPoint\\AddIns\\";
    /// <summary>
    /// Supplies the ProgId attribute on this class, so changing it changes the name under which the
    /// class is registered with COM.
    /// </summary>
    public const string ProdId = "LanviTiaProfessional.MSPowerPointAddin11";

    #region Ribbon Controls Ids

    /// <summary>
    /// Name of the embedded ribbon resource; GetCustomUI puts the ".UIResources.Ribbon." prefix in
    /// front of it before reading it.
    /// </summary>
    private const string RibbonUIXml = "RibbonPowerPoint.xml";

    /// <summary>
    /// Office 2007 and below schema.
    /// </summary>
    private const string Office2007AndBelowSchema = "http://schemas.microsoft.com/office/2006/01/customui";

    /// <summary>
    /// Office 2010 and above schema.
    /// </summary>
    private const string Office2010AndAboveSchema = "http://schemas.microsoft.com/office/2009/07/customui";

    /// <summary>
    /// Office passes these ids back as control.Id in the ribbon callbacks, so they must match the
    /// ids in the ribbon XML. They are also the keys that FillStringMap stores labels under.
    /// </summary>
    private const string ButtonCreatePdfId = "Button_CreatePDF";
    /// <summary>
    /// Description ids appear only as mapStrings keys and are never matched in a callback switch.
    /// </summary>
    private const string ButtonCreatePdfDescriptionId = "Button_CreatePDF_Description";
    private const string ButtonCreatePDFFromTextSelectedId = "Button_CreatePDFFromTextSelected";
    private const string ContextMenuTextCreatePDFFromSelectedTextId = "ContextMenuTextCreatePDFFromSelectedText";
    private const string ButtonCreatePDFAndEmailId = "Button_CreatePDFAndEmail";
    private const string ButtonCreatePDFAndEmailDescriptionId = "Button_CreatePDFAndEmail_Description";
    private const string PowerPointSettingsGroupId = "PowerPoint_Settings_Group";
    private const string PowerPointSettingsLinksCheckboxId = "Office_Settings_Links_CheckBox";
    private const string PowerPointSettingsLinksCheckboxDescriptionId = "Office_Settings_Links_CheckBox_Description";
    private const string PowerPointSettingsAddBookmarksCheckBoxId = "PowerPoint_Settings_AddBookmarks_CheckBox";
    private const string PowerPointSettingsAddBookmarksCheckBoxDescriptionId = "PowerPoint_Settings_AddBookmarks_CheckBox_Description";
    private const string PowerPointSettingsFrameSlidesCheckBoxId = "PowerPoint_Settings_FrameSlides_CheckBox";
    private const string PowerPointSettingsFrameSlidesCheckBoxDescriptionId = "PowerPoint_Settings_FrameSlides_CheckBox_Description";
    /// <summary>
    /// Callbacks match this id with EndsWith rather than equality, and GetItemID builds item ids by
    /// appending an index to it.
    /// </summary>
    private const string PowerPointSettingsLayoutComboBoxId = "PowerPoint_Settings_Layout_ComboBox";
    private const string PowerPointSettingsLayoutComboBoxDescriptionId = "PowerPoint_Settings_Layout_ComboBox_Description";

    #endregion

    #region class members

    /// <summary>
    /// Gets the PowerPoint application.
    /// </summary>
    /// <value>The PowerPoint application.</value>
    public Application PowerPointApplication { get; private set; }

    /// <summary>
    /// The classic UI object (used for versions before Office 2007)
    /// </summary>
    private ClassicUIPowerPoint classicUI;
    #endregion

    #region interface members
    /// <summary>
    /// Runs before any ribbon callback. It sets PowerPointApplication, ApplicationVersion, the
    /// label map and AddinManager, all of which the later callbacks read.
    /// </summary>
    void IDTExtensibility2.OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
    {
      using (new StackTracer("OnConnection", Application, ConnectMode, AddInInst, custom))
      {
        try
        {
          // The null parent makes this wrapper a root NetOffice object. CloseApp disposes it.
          PowerPointApplication = new Application(null, Application);
          Tracer.Instance.TraceWL3("PowerPoint NetOffice object: {0}", PowerPointApplication);
          
          // Get the version of the PowerPoint application.
          int version;
          // Keeps only the major part of the version string: "12.0" splits to "12" and parses to
          // 12. If parsing fails, TryParse leaves version at 0.
          int.TryParse(PowerPointApplication.Version.Split('.')[0], out version);
          // The cast accepts any integer, including values that no OfficeVersion member names.
          // Later checks only compare it with <.
          ApplicationVersion = (OfficeVersion)version;
          Tracer.Instance.TraceWL3("PowerPoint NetOffice parsed version: {0}", ApplicationVersion);

          // Sets the culture for the current thread. 
          CultureHelper.InitializeCulture();

          // Sets the caption and tag attributes for the ribbon based on the current language.
          FillStringMap();

          // The manager receives this instance, and InitOfficeSettings runs only after the manager
          // exists.
          this.AddinManager = new AddinManagerPowerPoint(this);
          InitOfficeSettings();

          InitExternalAddinObject(AddInInst, this);
        }
        catch (Exception ex)
        {
          // Errors are shown and traced but not rethrown, so PowerPoint keeps the add-in loaded.
          // Fields assigned after the failing step stay unset for later callbacks.
          var message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
          MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
        }
      }
    }

    /// <summary>
    /// Only traces the call; all cleanup is done in OnBeginShutdown.
    /// </summary>
    void IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
    {
      using (new StackTracer("OnDisconnection", RemoveMode, custom))
      {
      }
    }

    void IDTExtensibility2.OnStartupComplete(ref Array custom)
    {
      using (var tracer = new StackTracer("OnStartupComplete"))
      {
        try
        {
          StartUpApp();

          // Versions before 2007 have no ribbon, so the classic menu UI is built instead.
          if (ApplicationVersion < OfficeVersion.Office2007)
          {
            this.classicUI = new ClassicUIPowerPoint(this);
            this.classicUI.SetupClassicGui();
          }
        }
        catch (Exception ex)
        {
          // Shows the inner exception's message when it has a non-empty one, because it usually
          // names the real cause, and otherwise the outer message.
          var message = ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message) 
            ? ex.InnerException.Message
            : ex.Message;

          var printMessage = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, message);
          MessageBox.Show(printMessage, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
        }
      }
    }

    void IDTExtensibility2.OnAddInsUpdate(ref Array custom)
    {
    }

    void IDTExtensibility2.OnBeginShutdown(ref Array custom)
    {
      using (new StackTracer("OnBeginShutdown"))
      {
        this.CloseApp();
      }
    }

    /// <summary>
    /// Office calls this to get the ribbon markup. On any failure it shows an error and returns an
    /// empty string, so no custom ribbon is loaded.
    /// </summary>
    public string GetCustomUI(string RibbonID)
    {
      string result;

      using (var tracer = new StackTracer("GetCustomUI"))
      {
        try
        {
          var ribbonXml = Utilities.ReadString(".UIResources.Ribbon." + RibbonUIXml);

          // Versions before 2010 only understand the 2006/01 customUI schema, so the XML is
          // rewritten for them. Newer versions get the resource unchanged.
          result = ApplicationVersion < OfficeVersion.Office2010
            ? DowngradeRibbonXmlTo2007(ribbonXml)
            : ribbonXml;
        }
        catch (Exception e)
        {
          var message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
          MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
          result = string.Empty;
        }
      }

      return result;
    }
    #region ComRegister

    /// <summary>
    /// Registration hooks do nothing beyond the standard COM registration of this class.
    /// </summary>
    [ComRegisterFunction]
    public static void RegisterFunction(Type type)
    {
    }

    [ComUnregisterFunction]
    public static void UnregisterFunction(Type type)
    {
    }
    #endregion
    #endregion

    #region event handlers
    private void OnClose()
    {
      using (new StackTracer("OnClose"))
      {
        this.CloseApp();
      }
    }
    #endregion

    #region Ribbon overrides

    /// <summary>
    /// Dispatches ribbon button clicks by control Id. Ids not handled here are passed to
    /// ConnectBase.
    /// </summary>
    public override void OnAction(IRibbonControl control)
    {
      using (var tracer = new StackTracer("OnAction", control))
      {
        try
        {
          switch (control.Id)
          {
            case ButtonCreatePdfId:
              {
                // The data source is set before invalidating so that Office, when it re-queries
                // UpdateImage and GetSupertip, sees the new source. CreatePDF then reads the same
                // source.
                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.PowerPointSlides;
                RibbonUi.InvalidateControl(ButtonCreatePdfId);
                AddinManager.CreatePDF();
              }
              break;
            // The ribbon button and the context-menu entry share one action: both create a PDF
            // from the selected text.
            case ButtonCreatePDFFromTextSelectedId:
            case ContextMenuTextCreatePDFFromSelectedTextId:
              {
                AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.TextSelected;
                RibbonUi.InvalidateControl(ButtonCreatePdfId);
                AddinManager.CreatePDF();
              }
              break;
            case ButtonCreatePDFAndEmailId:
              // Email creation leaves PDFDataSource unchanged and uses whichever source was last
              // set.
              AddinManager.CreatePDFAndAttach();
              break;
            default:
              base.OnAction(control);
              break;
          }
        }
        catch (Exception ex)
        {
          string message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
          MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
        }
      }
    }

    /// <summary>
    /// Stores a checkbox state in the settings. The slide-specific options need the settings object
    /// to be a SettingsPowerPoint; a failed cast is caught and only traced.
    /// </summary>
    public override void CheckBoxAction(IRibbonControl control, bool pressed)
    {
      try
      {
        switch (control.Id)
        {
          case PowerPointSettingsLinksCheckboxId:
            this.AddinManager.SettingsCreatePDF.ConvertLinks = pressed;
            break;
          case PowerPointSettingsAddBookmarksCheckBoxId:
            ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).AddBookmarks = pressed;
            break;
          case PowerPointSettingsFrameSlidesCheckBoxId:
            ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).FrameSlides = pressed;
            break;
          default:
            base.CheckBoxAction(control, pressed);
            break;
        }
        // Invalidation makes Office call GetPressed again, so the checkbox shows the value
        // actually stored. This also applies to ids handled by the base class.
        RibbonUi.InvalidateControl(control.Id);
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
      }
    }

    /// <summary>
    /// Reads checkbox state from the same settings fields that CheckBoxAction writes. Any exception
    /// yields an unchecked box.
    /// </summary>
    public override bool GetPressed(IRibbonControl control)
    {
      bool pressed;

      try
      {
        switch (control.Id)
        {
          case PowerPointSettingsLinksCheckboxId:
              pressed = this.AddinManager.SettingsCreatePDF.ConvertLinks;
            break;
          case PowerPointSettingsAddBookmarksCheckBoxId:
            pressed = ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).AddBookmarks;
            break;
          case PowerPointSettingsFrameSlidesCheckBoxId:
            pressed = ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).FrameSlides;
            break;
          default:
            pressed = base.GetPressed(control);
            break;
        }
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
          return false;
        }

      return pressed;
    }

    /// <summary>
    /// Casts the selected index straight to SlidesLayout, so item index n selects the enum value n.
    /// The label order in GetItemLabel must therefore follow the enum's numbering.
    /// </summary>
    public override void DropDownAction(IRibbonControl control, string selectedId, int selectedIndex)
    {
      try
      {
        if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId))
        {
          ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).SlidesLayout = (Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing.SlidesLayout)selectedIndex;
        }
        else
        {
          base.DropDownAction(control, selectedId, selectedIndex);
        }
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
      }
    }

    /// <summary>
    /// Picks the Create PDF button image from the current data source. PowerPointSlides and every
    /// other control keep the default file name. Returns null if the resource cannot be read.
    /// </summary>
    public override Bitmap UpdateImage(IRibbonControl control)
    {
      var imageFilename = "create_pdf_from_email.png";

      try
      {
        switch (control.Id)
        {
          case ButtonCreatePdfId:
            switch (AddinManager.SettingsCreatePDF.PDFDataSource)
            {
              case PDFDataSource.PowerPointNotes:
                imageFilename = "create_pdf_from_attachments.png";
                break;

              case PDFDataSource.EmailFolder:
                imageFilename = "create_pdf_from_folder.png";
                break;

              case PDFDataSource.TextSelected:
                imageFilename = "create_pdf_from_selected_text.png";
                break;
            }
            break;
        }

        return ImageUtilities.ReadBitmap(@".UIResources.Ribbon." + imageFilename);
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
        return null;
      }
    }

    /// <summary>
    /// Starts from the base supertip. For the Create PDF button in selected-text mode, it appends
    /// the selected-text label from mapStrings, so that entry must already have been filled.
    /// </summary>
    public override string GetSupertip(IRibbonControl control)
    {
        string supertip;

      try
      {
        supertip = base.GetSupertip(control);
        switch (control.Id)
        {
          case ButtonCreatePdfId:
            var dataSource = this.AddinManager.SettingsCreatePDF.PDFDataSource;
            if (dataSource == PDFDataSource.TextSelected)
            {
              supertip += mapStrings[ButtonCreatePDFFromTextSelectedId];
            }
            break;
        }
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
        return string.Empty;
      }

      return supertip;
    }

    /// <summary>
    /// The count of 4 matches cases 0 to 3 in GetItemLabel and the four layout choices the dropdown
    /// offers.
    /// </summary>
    public override int GetItemCount(IRibbonControl control)
    {
      var itemCount = 0;

      try
      {
        if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId))
        {
          itemCount = 4;
        }
        else
        {
          itemCount = base.GetItemCount(control);
        }
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
      }

      return itemCount;
    }

    /// <summary>
    /// Gives each layout item its localized label by index. An index outside 0 to 3 gets an empty
    /// label.
    /// </summary>
    public override string GetItemLabel(IRibbonControl control, int index)
    {
      var itemLabel = string.Empty;

      try
      {
        if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId))
        {
          switch (index)
          {
            case 0:
              itemLabel = Strings.PowerPoint_Settings_Layout_SingleSlides;
              break;
            case 1:
              itemLabel = Strings.PowerPoint_Settings_Layout_TwoSlideHandouts;
              break;
            case 2:
              itemLabel = Strings.PowerPoint_Settings_Layout_SixSlideHandouts;
              break;
            case 3:
              itemLabel = Strings.PowerPoint_Settings_Layout_Notes;
              break;
          }
        }
        else
        {
          itemLabel = base.GetItemLabel(control, index);
        }
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
      }

      return itemLabel;
    }

    /// <summary>
    /// Item ids are the combo id plus the index: index 2 gives
    /// "PowerPoint_Settings_Layout_ComboBox2". GetSelectedItemID must build ids the same way.
    /// </summary>
    public override string GetItemID(IRibbonControl control, int index)
    {
      var itemId = string.Empty;

      try
      {
        if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId))
        {
          itemId = PowerPointSettingsLayoutComboBoxId + index;
        }
        else
        {
          itemId = base.GetItemID(control, index);
        }
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
      }

      return itemId;
    }

    /// <summary>
    /// Turns the stored SlidesLayout into the matching item id. For example, layout value 3 formats
    /// as "3" in the invariant culture and gives the same id that GetItemID builds for index 3.
    /// </summary>
    public override string GetSelectedItemID(IRibbonControl control)
    {
        string selectedItemId;
        try
      {
        var selectedItem = ((int)((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).SlidesLayout).ToString(CultureInfo.InvariantCulture);
        if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId))
        {
          selectedItemId = PowerPointSettingsLayoutComboBoxId + selectedItem;
        }
        else
        {
          selectedItemId = base.GetSelectedItemID(control);
        }
      }
      catch (Exception ex)
      {
        Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
          return string.Empty;
        }

      return selectedItemId;
    }

    /// <summary>
    /// Reports every control as enabled without consulting the base class.
    /// </summary>
    public override bool GetEnabled(IRibbonControl control)
    {
        return true;
    }

        /// <summary>
        /// No control is handled locally, so visibility is decided entirely by ConnectBase.
        /// </summary>
        public override bool GetVisible(IRibbonControl control)
    {
      switch (control.Id)
      {
      }

      return base.GetVisible(control);
    }

    #endregion

    /// <summary>
    /// The base entries are filled first so that these assignments add to them or replace them by
    /// id. OnConnection calls this before the ribbon asks for labels.
    /// </summary>
    protected override void FillStringMap()
    {
      base.FillStringMap();

      mapStrings[ButtonCreatePdfId] = Strings.Button_CreatePDF;
      mapStrings[ButtonCreatePdfDescriptionId] = Strings.Button_CreatePDF_Description;
      mapStrings[ButtonCreatePDFFromTextSelectedId] = Strings.Button_CreatePDFFromTextSelected;
      // The context-menu entry has no resource string of its own; its label joins the Create PDF
      // and selected-text labels with a space.
      mapStrings[ContextMenuTextCreatePDFFromSelectedTextId] = Strings.Button_CreatePDF + " " + Strings.Button_CreatePDFFromTextSelected;
      mapStrings[ButtonCreatePDFAndEmailId] = Strings.Button_CreatePDFAndEmail;
      mapStrings[ButtonCreatePDFAndEmailDescriptionId] = Strings.Button_CreatePDFAndEmail_Description;

      mapStrings[PowerPointSettingsGroupId] = Strings.PowerPoint_Settings_Group;
      mapStrings[PowerPointSettingsLinksCheckboxId] = Strings.Office_Settings_Links_CheckBox;
      mapStrings[PowerPointSettingsLinksCheckboxDescriptionId] = Strings.Office_Settings_Links_CheckBox_Description;
      mapStrings[PowerPointSettingsAddBookmarksCheckBoxId] = Strings.PowerPoint_Settings_AddBookmarks_CheckBox;
      mapStrings[PowerPointSettingsAddBookmarksCheckBoxDescriptionId] = Strings.PowerPoint_Settings_AddBookmarks_CheckBox_Description;
      mapStrings[PowerPointSettingsFrameSlidesCheckBoxId] = Strings.PowerPoint_Settings_FrameSlides_CheckBox;
      mapStrings[PowerPointSettingsFrameSlidesCheckBoxDescriptionId] = Strings.PowerPoint_Settings_FrameSlides_CheckBox_Description;
      mapStrings[PowerPointSettingsLayoutComboBoxId] = Strings.PowerPoint_Settings_Layout_ComboBox;
      mapStrings[PowerPointSettingsLayoutComboBoxDescriptionId] = Strings.PowerPoint_Settings_Layout_ComboBox_Description;
    }

    protected override void StartUpApp()
    {
      base.StartUpApp();
    }

    /// <summary>
    /// Runs the base shutdown before disposing the wrapper. The null check covers an OnConnection
    /// that failed before PowerPointApplication was assigned.
    /// </summary>
    protected override void CloseApp()
    {
      using (new StackTracer("CloseApp"))
      {
        try
        {
          base.CloseApp();
          if (null != PowerPointApplication)
          {
            PowerPointApplication.Dispose();
          }
        }
        catch (Exception ex)
        {
          var message = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
          MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
        }
      }
    }

    /// <summary>
    /// Converts 2010-style ribbon XML for Office 2007. It swaps the schema namespace and drops the
    /// context-menu section.
    /// </summary>
    private string DowngradeRibbonXmlTo2007(string ribbonXml)
    {
        using (new StackTracer("DowngradeRibbonXmlTo2007"))
    {
        ribbonXml = ribbonXml.Replace(Office2010AndAboveSchema, Office2007AndBelowSchema);

        // Remove the Right-click context menu for Ribbon Controls
        return ribbonXml.Contains("<contextMenus>") 
            ? ribbonXml.Split(new[] { "<contextMenus>" }, StringSplitOptions.RemoveEmptyEntries)[0] + "</customUI>" 
            : ribbonXml;
      }
    }
  }
}
