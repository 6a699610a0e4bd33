/*
 * Builds the classic Excel command-bar interface for the add-in: a toolbar docked at the top and a
 * popup on the worksheet menu bar, each holding the same four commands for creating a PDF,
 * creating a secure PDF, creating a PDF and emailing it, and opening settings. SetupClassicGui is
 * the entry point. It takes the Excel application from the connect object and creates the toolbar
 * before the menu. Each builder catches its own exceptions, logs them, and deletes the partly
 * built bar or popup, so a failure in the toolbar does not stop the menu from being attempted.
 */
#region

using System;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.UI.Properties;
using NetOffice.ExcelApi;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using CommandBar = NetOffice.OfficeApi.CommandBar;

#endregion

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
  public class ClassicUIExcel : ClassicUI
  {
    #region Constructors

    public ClassicUIExcel(ConnectBase connectBase)
      : base(connectBase)
    {
    }

    #endregion Constructors

    #region

    /// <summary>
    /// Public entry that only delegates to SetupGui; callers need the connect object passed at
    /// construction to be a ConnectExcel.
    /// </summary>
    public void SetupClassicGui()
    {
      this.SetupGui();
    }

    private void SetupGui()
    {
      using (var stackTracer = new StackTracer("SetupGui"))
      {
        // Create menu
        var excelApp = ((ConnectExcel)this.connectBase).ExcelApplication;
        // The cast above throws if connectBase is not a ConnectExcel, and because it sits outside
        // both builders' try blocks, that failure escapes SetupGui.
        this.CreateWelvitorCommandBar(excelApp);
        this.CreateWelvitorMenu(excelApp);
      }
    }

    private void CreateWelvitorCommandBar(Application ExcelApplication)
    {
      using (var stackTracer = new StackTracer("CreateWelvitorCommandBar", ExcelApplication))
      {
        CommandBar welvitorToolBar = null;
        try
        {
          // In CommandBars.Add the final true marks the bar temporary, so Office discards it when
          // Excel closes; Type.Missing leaves the MenuBar argument at its default.
          welvitorToolBar = ExcelApplication.CommandBars.Add(Strings.WelvitorToolBar, MsoBarPosition.msoBarTop, Type.Missing, true);
          // A newly added command bar is hidden until Visible is set.
          welvitorToolBar.Visible = true;

          // Each button gets a caption, an icon resource, a matching mask resource and its click
          // handler; the menu below reuses the same four sets.
          CreateWelvitorToolbarButton(welvitorToolBar, Strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png",
                                   ".UIResources.ContextMenu.create_pdf_mask.bmp",
                                   this.OnClickCreatePDFFromActiveDocument);
          CreateWelvitorToolbarButton(welvitorToolBar, Strings.Button_CreateSecurePDF,
                                   ".UIResources.ContextMenu.create_secure_pdf.png",
                                   ".UIResources.ContextMenu.create_secure_pdf_mask.bmp",
                                   this.OnClickCreateSecurePDFFromActiveDocument);
          CreateWelvitorToolbarButton(welvitorToolBar, Strings.Button_CreatePDFAndEmail,
                                   ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                                   ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                                   this.OnClickCreatePDFAndEmail);
          CreateWelvitorToolbarButton(welvitorToolBar, Strings.Menu_Settings,
                                   ".UIResources.ContextMenu.settings.png",
                                   ".UIResources.ContextMenu.settings_mask.bmp",
                                   this.OnClickSettingsButton);
        }
        catch (Exception ex)
        {
          Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
          // The bar stays null if Add itself threw, so only a created bar is deleted, taking any
          // buttons already added with it.
          if (welvitorToolBar != null)
          {
            welvitorToolBar.Delete();
          }
        }
      }
    }

    /// <summary>
    /// Create the Welvitor Menu
    /// </summary>
    /// <param name="ExcelApplication"></param>
    private void CreateWelvitorMenu(Application ExcelApplication)
    {
      using (var stackTracer = new StackTracer("CreateWelvitorMenu", ExcelApplication))
      {
        CommandBarPopup welvitorPopup = null;
        try
        {
          // Looks up Excel's built-in classic main menu bar by its fixed name.
          var commandbar = ExcelApplication.CommandBars["Worksheet Menu Bar"];
          // Type.Missing leaves Id, Parameter and Before at their defaults, which appends the
          // popup at the end; true makes it temporary.
          welvitorPopup = (CommandBarPopup)commandbar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
          welvitorPopup.Caption = Strings.Menu_Welvitor;
          welvitorPopup.Tag = Strings.Menu_Welvitor;

          CreateWelvitorMenuItem(welvitorPopup, Strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png",
                              ".UIResources.ContextMenu.create_pdf_mask.bmp", this.OnClickCreatePDFFromActiveDocument);
          CreateWelvitorMenuItem(welvitorPopup, Strings.Button_CreateSecurePDF,
                              ".UIResources.ContextMenu.create_secure_pdf.png",
                              ".UIResources.ContextMenu.create_secure_pdf_mask.bmp",
                              this.OnClickCreateSecurePDFFromActiveDocument);
          CreateWelvitorMenuItem(welvitorPopup, Strings.Button_CreatePDFAndEmail,
                              ".UIResources.ContextMenu.context_create_pdf_from_email.png",
                              ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
                              this.OnClickCreatePDFAndEmail);
          CreateWelvitorMenuItem(welvitorPopup, Strings.Menu_Settings,
                              ".UIResources.ContextMenu.settings.png", ".UIResources.ContextMenu.settings_mask.bmp",
                              this.OnClickSettingsButton);
        }
        catch (Exception ex)
        {
          Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
          if (welvitorPopup != null)
          {
            // As with the toolbar, deletes only a popup that was actually created, removing any
            // items already added to it.
            welvitorPopup.Delete();
          }
        }
      }
    }

    /// <summary>
    /// Sets the shared PDF settings to use the active document before starting CreatePDFAndAttach;
    /// CancelDefault is left unchanged.
    /// </summary>
    private void OnClickCreatePDFAndEmail(CommandBarButton button, ref bool CancelDefault)
    {
      this.connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.ActiveDocument;
      this.connectBase.AddinManager.CreatePDFAndAttach();
    }

    #endregion

  }
}
