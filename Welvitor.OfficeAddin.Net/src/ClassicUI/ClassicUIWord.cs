/*
 * Builds the add-in's classic (pre-ribbon) Word interface: a custom toolbar and a popup on the
 * main menu bar, both stored in the Normal template rather than in the application.
 * SetupClassicGui runs three steps in a fixed order. It first locates the template, then clears
 * earlier controls through the base RemoveGui, then creates the controls. The normalDotTemplate
 * field links these steps: both RemoveGui and SetupGui set it as Word's CustomizationContext, so
 * it must be found before either runs. Every click handler that is wired up forwards to the
 * connect object's AddinManager.
 */
using System;
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Tools;
using NetOffice.OfficeApi.Behind;
using NetOffice.OfficeApi.Enums;
using NetOffice.OfficeApi.Events;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using NetOffice.WordApi.Events;
using NetOffice.WordApi.Tools;

using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Wrappers;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
	/// <remarks>
	/// How to work with classic menus and toolbars described here
	/// http://msdn.microsoft.com/en-us/library/office/bb157890(v=office.12).aspx
	/// How to work with templates described here
	/// http://msdn.microsoft.com/en-us/library/office/ee693138(v=office.12).aspx
	/// </remarks>
	public class ClassicUIWord : ClassicUI
	{		
		#region Fields
		/// <summary>
		/// Set by GetNormalDotTemplate to the first template whose name begins with "normal"; stays
		/// null when no template matches.
		/// </summary>
		private NetOffice.WordApi.Template normalDotTemplate;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// Constructor of the class
		/// </summary>
		/// <param name="connectBase">An instance of <see cref="Welvitor.OfficeAddin.Net.Connect.ConnectBase"/> for access to members</param>		
		public ClassicUIWord(ConnectBase connectBase)
			: base(connectBase)
		{
		}		
		#endregion Constructor
		
		#region ClassicUI member implementation		
		/// <summary>
		/// The lookup must come first because both later steps read normalDotTemplate. Removal
		/// precedes creation, so new controls are added only after the base class has processed the
		/// existing menu bar.
		/// </summary>
		public void SetupClassicGui()
		{
			// Search 'Normal' -template
			GetNormalDotTemplate();
				
			// Remove GUI from 'Normal' -template
			this.RemoveGui();
				
			// Create GUI in 'Normal' -template
			SetupGui();
		}
		#endregion ClassicUI member implementation
		#region Workers
		private void SetupGui()
		{
			using(var stackTracer = new StackTracer("SetupGui"))
			{				
	            // The cast assumes connectBase is a ConnectWord and throws InvalidCastException
	            // otherwise. The toolbar and menu creators each catch their own exceptions, so a
	            // failure in the first still lets the second run. Saved is then set to true, so
	            // the template reads as unmodified after the controls are added.
	            var wordApplication = ((ConnectWord)this.connectBase).WordApplication;
	            
				// notice: new customizations will be save on 'DocumentBeforeClose' -Event to 'Normal'-template
				// otherwise Word applies them to the application
	            wordApplication.CustomizationContext = normalDotTemplate;				
	             				
	            // Same as Ribbon object 	
	            CreateWelvitorCommandBar(wordApplication);
	            					                    	
	            // Welvitor menu item
	            CreateWelvitorMenu(wordApplication);
	            
				// notice: note documents!
				// 'DocumentBeforeClose' -Event isn't called 
				normalDotTemplate.Saved = true;
	       }
		}
		
		/// <summary>
		/// Points customization at the Normal template before the lookup, so removal works on the
		/// same context that SetupGui later writes to.
		/// </summary>
		private void RemoveGui()
		{
			using(var stackTracer = new StackTracer("RemoveGui"))
			{				
				var wordApplication = ((ConnectWord)this.connectBase).WordApplication;
				wordApplication.CustomizationContext = normalDotTemplate;								

				CommandBar commandBar = null;
				try
				{
					// Any exception from the indexer, such as a missing bar of that name, is
					// swallowed, which leaves commandBar null.
					commandBar = wordApplication.CommandBars["Menu Bar"];	// english, no constant									
				}
				catch
				{
				}
				
				// Calls the base overload even when commandBar is null, so that overload receives
				// the lookup failure as a null argument.
				RemoveGui(commandBar);
			}			
		}

		/// <summary>
		/// Matching is case-insensitive and by prefix, so "Normal.dot" and "NORMAL.DOTM" both
		/// match. The loop stops at the first match, and later templates in the collection are
		/// never visited.
		/// </summary>
		private void GetNormalDotTemplate()
		{
			foreach(NetOffice.WordApi.Template template in ((ConnectWord)this.connectBase).WordApplication.Templates)
			{
				if(template.Name.StartsWith("normal", StringComparison.InvariantCultureIgnoreCase))
				{
					// This wrapper is kept and not disposed, because the field goes on using it as
					// the customization context.
					normalDotTemplate = template;
					return;
				}

				// Each non-matching template wrapper is disposed right away to release its COM
				// proxy.
				template.Dispose();
			}
		}
		#endregion Workers
		#region Gui
		/// <summary>
		/// The bar is added at the top of the window, and the final true is the Temporary argument
		/// of CommandBars.Add, which asks Office to discard the bar when Word closes.
		/// </summary>
		private void CreateWelvitorCommandBar(NetOffice.WordApi.Application wordApplication)
		{
			using(var stackTracer = new StackTracer("CreateWelvitorCommandBar", wordApplication))
			{
				CommandBar welvitorCommandBar = null;
				try
				{				
	               	// Create custom command bar
	               	welvitorCommandBar = wordApplication.CommandBars.Add(
	           			Welvitor.OfficeAddin.Net.UI.Properties.Strings.WelvitorToolBar, 
	               		MsoBarPosition.msoBarTop,
	                	Type.Missing,
	                	true);
	                // A command bar created by CommandBars.Add starts hidden, so it must be shown
	                // explicitly.
	                welvitorCommandBar.Visible = true;
		               	                 
	                // Buttons appear in call order. Each takes a caption, an image resource path
	                // and a mask resource path (a png and bmp pair), plus the click handler to
	                // wire up.
	                CreateWelvitorToolbarButton(
	               		welvitorCommandBar, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDF, 
	               		".UIResources.ContextMenu.create_pdf.png", 
	               		".UIResources.ContextMenu.create_pdf_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreatePDFFromActiveDocument));

	                CreateWelvitorToolbarButton(
	               		welvitorCommandBar, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreateSecurePDF, 
	               		".UIResources.ContextMenu.create_secure_pdf.png", 
	               		".UIResources.ContextMenu.create_secure_pdf_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreateSecurePDFFromActiveDocument));
	                
	                CreateWelvitorToolbarButton(
	               		welvitorCommandBar, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFAndEmail, 
	               		".UIResources.ContextMenu.context_create_pdf_from_email.png", 
	               		".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreatePDFAndEmail));

	                CreateWelvitorToolbarButton(
	               		welvitorCommandBar, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_Settings, 
	               		".UIResources.ContextMenu.settings.png", 
	               		".UIResources.ContextMenu.settings_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickSettingsButton));	                
				}
				catch(Exception exception)
				{
					// Failures are only traced. Deleting the partly built bar keeps a half-filled
					// toolbar from being left in the template.
					Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());					

					if(null != welvitorCommandBar)
						welvitorCommandBar.Delete();
				}
			}
		}
		
		/// <summary>
		/// Appends a popup to the "Menu Bar" command bar. The last true is the Temporary argument
		/// of Controls.Add.
		/// </summary>
		private void CreateWelvitorMenu(NetOffice.WordApi.Application wordApplication)
		{
			using(var stackTracer = new StackTracer("CreateWelvitorMenu", wordApplication))
			{
				CommandBarPopup welvitorMenuParent = null;
				try
				{		               			         	
	               	// Use the Menu Bar command bar
	               	var menuBar = wordApplication.CommandBars["Menu Bar"];
	
					// Create custom pop-up controls (sub-menu)
	               	welvitorMenuParent = (CommandBarPopup)menuBar.Controls.Add(
	        			MsoControlType.msoControlPopup, 
	        			Type.Missing, 
	        			Type.Missing, 
	        			Type.Missing, 
	        			true);

	               	// Set properties
	               	welvitorMenuParent.Caption = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_Welvitor;	               	
	               	// Caption and Tag both receive the same localized menu string.
	               	welvitorMenuParent.Tag = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_Welvitor;	               	
	                
	               	// Add controls to custom pop-up in specific order
	               	CreateWelvitorMenuItem(
	               		welvitorMenuParent, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDF, 
	               		".UIResources.ContextMenu.create_pdf.png", 
	               		".UIResources.ContextMenu.create_pdf_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreatePDFFromActiveDocument));
		               	
	                CreateWelvitorMenuItem(
	               		welvitorMenuParent, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreateSecurePDF, 
	               		".UIResources.ContextMenu.create_secure_pdf.png", 
	               		".UIResources.ContextMenu.create_secure_pdf_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreateSecurePDFFromActiveDocument));
	                
	                CreateWelvitorMenuItem(
	               		welvitorMenuParent, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFAndEmail, 
	               		".UIResources.ContextMenu.context_create_pdf_from_email.png", 
	               		".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreatePDFAndEmail));               

	                CreateWelvitorMenuItem(
	               		welvitorMenuParent, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_Settings, 
	               		".UIResources.ContextMenu.settings.png", 
	               		".UIResources.ContextMenu.settings_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickSettingsButton));	                		               
				}
				catch(Exception exception)
				{
					Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());					

					// Deleting the popup also removes any items already added beneath it.
					if(null != welvitorMenuParent)
						welvitorMenuParent.Delete();
				}																				
			}
		}

		/// <summary>
		/// Builds the same kind of popup on the "Text" command bar, captioned and tagged with the
		/// base class's ContextName instead of a menu string.
		/// </summary>
		private void CreateWelvitorContextMenu(NetOffice.WordApi.Application wordApplication)
		{
			using(var stackTracer = new StackTracer("CreateWelvitorContextMenu", wordApplication))
			{
				CommandBarPopup welvitorMenuParent = null;
				try
				{		               			         	
	               	// Use the Text command bar
	               	var menuBar = wordApplication.CommandBars["Text"];
	
					// Create custom pop-up controls (sub-menu)
	               	welvitorMenuParent = (CommandBarPopup)menuBar.Controls.Add(
	        			MsoControlType.msoControlPopup, 
	        			Type.Missing, 
	        			Type.Missing, 
	        			Type.Missing, 
	        			true);

	               	// Set properties
	               	welvitorMenuParent.Caption = ContextName;	               	
	               	// Item labels below are built by joining two localized strings with a space,
	               	// for example Button_CreatePDF followed by Button_CreatePDFFromEmail.
	               	welvitorMenuParent.Tag = ContextName;	               	
	                
	               	// Add controls to custom pop-up in specific order
	               	CreateWelvitorMenuItem(
	               		welvitorMenuParent, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDF + " " + Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFFromEmail, 
	               		".UIResources.ContextMenu.context_create_pdf_from_email.png", 
	               		".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreatePDFFromActiveDocument));

					CreateWelvitorMenuItem(
	               		welvitorMenuParent, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDF + " " + Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFFromAttachments, 
	               		".UIResources.ContextMenu.context_create_pdf_from_email.png", 
	               		".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickCreatePDFAndEmail));
	               	
	                CreateWelvitorMenuItem(
	               		welvitorMenuParent, 
	               		Welvitor.OfficeAddin.Net.UI.Properties.Strings.Menu_Settings, 
	               		".UIResources.ContextMenu.settings.png", 
	               		".UIResources.ContextMenu.settings_mask.bmp",
	               		new CommandBarButton_ClickEventHandler(this.OnClickSettingsButton));	                
				}
				catch(Exception exception)
				{
					Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());				

					// As in the other creators, a partly built popup is deleted after an exception
					// is traced.
					if(null != welvitorMenuParent)
						welvitorMenuParent.Delete();
				}								
			}						
		}		

		/// <summary>
		/// Sets PDFDataSource to OpenedWordDocuments on the shared settings object before starting
		/// the create-and-attach flow. The assignment must come first, because the choice stays in
		/// SettingsCreatePDF and affects later create actions as well.
		/// </summary>
		private void OnClickCreatePDFAndEmail(CommandBarButton button, ref bool CancelDefault)
		{
			this.connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = Common.Enums.PDFDataSource.OpenedWordDocuments;
			this.connectBase.AddinManager.CreatePDFAndAttach();
		}		
		#endregion Gui
	}
}
