using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Extensibility;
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

using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.ClassicUI;
using Welvitor.OfficeAddin.Net.UI;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.Wrappers;
using Welvitor.OfficeAddin.Net.Common;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Connect;

namespace Welvitor.OfficeAddin.Net.Connect
{
	/// <summary>
	/// MS Word add-in COM interface
	/// </summary>
	[GuidAttribute("D1AE6513-0E5E-4358-BD5B-6730945909E2"), ProgId("LanviTiaProfessional.MSWordAddin11"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), ComVisible(true)]
	public class ConnectWord : ConnectBase, IDTExtensibility2, IRibbonExtensibility
	{
		#region Constants
		/// <summary>
		/// Add-in Office regitry key
		/// </summary>
		private const string AddinOfficeRegistryKey = @"Software\Microsoft\Office\Word\AddIns\";
		
		/// <summary>
		/// Product PROG ID
		/// </summary>
		public const string ProdId = "LanviTiaProfessional.MSWordAddin11";

		/// <summary>
		/// Name of ribbon xml resource
		/// </summary>
		private const string RibbonUIXml = "RibbonWord.xml";		

		private const string Office2007AndBelowSchema = "http://schemas.microsoft.com/office/2006/01/customui";
		private const string Office2010AndAboveSchema = "http://schemas.microsoft.com/office/2009/07/customui";

		/// <summary>
		/// Button for create command on Ribbon ui
		/// </summary>
		private const string ButtonCreatePdfId = "Button_CreatePDF";

		/// <summary>
		/// Button for create command supertip description on Ribbon ui
		/// </summary>
		private const string ButtonCreatePdfDescriptionId = "Button_CreatePDF_Description";

		/// <summary>
		/// Button for create PDF From selected text command on Ribbon ui
		/// </summary>
		private const string ButtonCreatePDFFromTextSelectedId = "Button_CreatePDFFromTextSelected";		

		/// <summary>
		/// Button for create PDF From selected text command on Word Context Menu (Right Mouse Button Menu)
		/// </summary>
		private const string ContextMenuTextCreatePDFFromSelectedTextId = "ContextMenuTextCreatePDFFromSelectedText";

		/// <summary>
		/// Button for create and e-mail command on Ribbon ui
		/// </summary>
		private const string ButtonCreatePDFAndEmailId = "Button_CreatePDFAndEmail";

		/// <summary>
		/// Button for create and e-mail command supertip description on Ribbon ui
		/// </summary>
		private const string ButtonCreatePDFAndEmailDescriptionId = "Button_CreatePDFAndEmail_Description";		

		/// <summary>
		/// Settings word group id
		/// </summary>
		private const string WordSettingsGroupId = "Word_Settings_Group";

		/// <summary>
		/// Links checkbox option on Settings panel for create PDF item
		/// </summary>
		private const string WordSettingsLinksCheckboxId = "Office_Settings_Links_CheckBox";

		/// <summary>
		/// Links checkbox option description on Settings panel for create PDF item
		/// </summary>
		private const string WordSettingsLinksCheckboxDescriptionId = "Office_Settings_Links_CheckBox_Description";

		/// <summary>
		/// Convert heading styles to bookmarks checkbox option on context menu settings 
		/// </summary>
		private const string WordSettingsHeadingToBookmarksCheckBoxId = "Word_Settings_HeadingToBookmarks_CheckBox";

		/// <summary>
		/// Convert heading styles to bookmarks checkbox option description on context menu settings 
		/// </summary>
		private const string WordSettingsHeadingToBookmarksCheckBoxDescriptionId = "Word_Settings_HeadingToBookmarks_CheckBox_Description";
		#endregion Constants

		#region Members
			#region OfficeObjects
				/// <summary>
				/// Word application
				/// </summary>
				public NetOffice.WordApi.Application WordApplication { get; private set;}
			#endregion OfficeObjects				
			/// <summary>
			/// response class for Classic UI
			/// </summary>
			private ClassicUIWord classicUI;
		#endregion Members

		#region IDTExtensibility2 Members
		/// <summary>
		/// Called when the add-in is loaded by Word, ConnectMode specifies the way the add-in was loaded.
		/// </summary>
		/// <param name="Application">The current instance of Word.</param>
		/// <param name="ConnectMode">The way the add-in is loaded.</param>
		/// <param name="AddInInst">The add-in instance.</param>
		/// <param name="custom">Not used.</param>
		void IDTExtensibility2.OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
		{
			using(var stackTracer = new StackTracer("OnConnection", Application, ConnectMode, AddInInst, custom))
			{
				try
				{
					this.WordApplication = new NetOffice.WordApi.Application(null, Application);
					Tracer.Instance.TraceWL3(@"Word NetOffice object: {0}", this.WordApplication);

					int version;
					Int32.TryParse(this.WordApplication.Version.Split(new char[] { '.' })[0], out version);
					this.ApplicationVersion = (OfficeVersion)version;
					Tracer.Instance.TraceWL3(@"Word NetOffice parsed version: {0}", this.ApplicationVersion);
					
					// Initialize culture
					CultureHelper.InitializeCulture();

					FillStringMap();

					AddinManager = new AddinManagerWord(this);					
					
					// init settings from pdf settings xml files
					InitOfficeSettings();										
					
					// add addin to external entity as COM object
					InitExternalAddinObject(AddInInst, this);
				}
				catch(Exception exception)
				{
					string message = string.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_ErrorOccured, Environment.NewLine, exception.Message);
					MessageBox.Show(message, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
				}								
			}			
		}

		/// <summary>
		/// Called when the add-in is being unloaded.
		/// </summary>
		/// <param name="RemoveMode">Describes how the Add-in is being unloaded.</param>
		/// <param name="custom">Not used.</param>
		void IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
		{
			using(var stackTracer = new StackTracer("OnDisconnection", RemoveMode, custom))
			{						
			}			
		}

		/// <summary>
		/// Called when a user interface add-in is loaded or unloaded, or when the set of available user interface add-ins changes.
		/// </summary>
		/// <param name="custom">Not used.</param>
		void IDTExtensibility2.OnStartupComplete(ref Array custom)
		{
			using(var stackTracer = new StackTracer("OnStartupComplete"))
			{
				try
				{		
					StartUpApp();
					
					if(ApplicationVersion < OfficeVersion.Office2007)
					{
						classicUI = new ClassicUIWord(this);
						classicUI.SetupClassicGui();						
					}															
				}
				catch(Exception exception)
				{				
					string exceptionMessage = (exception.InnerException != null && !string.IsNullOrEmpty(exception.InnerException.Message))? exception.InnerException.Message : exception.Message;
					string message = string.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_ErrorOccured, Environment.NewLine, exceptionMessage);
					MessageBox.Show(message, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
				}
			}
		}

		/// <summary>
		/// Called when the AddIns collection has changed while the host application is running. 
		/// </summary>
		/// <param name="custom">Not used.</param>
		void IDTExtensibility2.OnAddInsUpdate(ref Array custom)
		{			
		}

		/// <summary>
		/// This event is fired for any add-in that uses an extensibility UI when Word shutdown is initiated.
		/// </summary>
		/// <param name="custom">Not used.</param>
		void IDTExtensibility2.OnBeginShutdown(ref Array custom)
		{
			using(var stackTracer = new StackTracer("OnBeginShutdown"))
			{
				CloseApp();
			}			
		}
		#endregion IDTExtensibility2 Members

		#region IRibbonExtensibility Members
		/// <summary>
		/// Called when the Ribbon xml needs to be retrieved.
		/// </summary>
		/// <param name="RibbonID">Not used.</param>
		/// <returns>The Ribbon XML.</returns>
		public string GetCustomUI(string RibbonID)
		{
			using(var stackTracer = new StackTracer("GetCustomUI"))
			{
				try
				{
					var ribbonXml = Utilities.ReadString(".UIResources.Ribbon." + RibbonUIXml);
					return ApplicationVersion < OfficeVersion.Office2010 ? DowngradeRibbonXMLTo2007(ribbonXml) : ribbonXml;
				}				
				catch(Exception exception)
				{
					string message = string.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_ErrorOccured, Environment.NewLine, exception.Message);
					MessageBox.Show(message, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
					return string.Empty;
				}
			}
		}
		#endregion IRibbonExtensibility Members

		#region Com Registration
		/// <summary>COM Registration Function</summary>
		[ComRegisterFunction]
		public static void RegisterFunction(Type type)
		{
		}

		/// <summary>COM Unregistration Function</summary>
		[ComUnregisterFunction]
		public static void UnregisterFunction(Type type)
		{
		}
		#endregion Com Registration

		#region Ribbon Callbacks

		/// <inheritdoc />
		public override void OnAction(IRibbonControl control)
		{
			using(var stackTracer = new StackTracer("OnAction", control))
			{
				try
				{
					switch(control.Id)
					{												
						case ButtonCreatePdfId:						
							AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenedWordDocuments;
							RibbonUi.InvalidateControl(ButtonCreatePdfId);
							AddinManager.CreatePDF();							
							break;

						case ButtonCreatePDFFromTextSelectedId:
						case ContextMenuTextCreatePDFFromSelectedTextId:
							AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.WordTextSelection;
							RibbonUi.InvalidateControl(ButtonCreatePdfId);							
							AddinManager.CreatePDF();							
							break;
						
						case ButtonCreatePDFAndEmailId:
							AddinManager.CreatePDFAndAttach();
							break;																										
									
						default:
							base.OnAction(control);
							break;			
					}																																
				}
				catch(Exception exception)
				{
					string message = string.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_ErrorOccured, Environment.NewLine, exception.Message);
					MessageBox.Show(message, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
				}
			}
		}

		/// <inheritdoc />
		public override void CheckBoxAction(IRibbonControl control, bool pressed)
		{
			try
			{
				switch(control.Id)
				{
					case WordSettingsLinksCheckboxId:
						AddinManager.SettingsCreatePDF.ConvertLinks = pressed;						
						break;
						
					case WordSettingsHeadingToBookmarksCheckBoxId:
						((SettingsWord)AddinManager.SettingsCreatePDF).ConvertHeadingStylesToBookmarks = pressed;
						break;
						
					default:
						base.CheckBoxAction(control, pressed);
						break;
				}
				
				RibbonUi.InvalidateControl(control.Id);
			}
			catch(Exception exception)
			{
				Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
			}
		}

		/// <inheritdoc />
		public override bool GetPressed(IRibbonControl control)
		{
			try
			{
				switch(control.Id)
				{
					case WordSettingsLinksCheckboxId:
						return AddinManager.SettingsCreatePDF.ConvertLinks;						

					case WordSettingsHeadingToBookmarksCheckBoxId:
						return ((SettingsWord)AddinManager.SettingsCreatePDF).ConvertHeadingStylesToBookmarks;

					default:
						return base.GetPressed(control);
				}
			}
			catch(Exception exception)
			{
				Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());				
			}
			
			return default(bool);
		}

		/// <inheritdoc />
		public override void DropDownAction(IRibbonControl control, string selectedId, int selectedIndex)
		{																	
			base.DropDownAction(control, selectedId, selectedIndex);			
		}

		/// <inheritdoc />
		public override Bitmap UpdateImage(IRibbonControl control)
		{			
			var imageName = "create_pdf_from_email.png";
						
			try
			{
				switch(control.Id)
				{
					case ButtonCreatePdfId:
						switch(AddinManager.SettingsCreatePDF.PDFDataSource)
						{							
							case PDFDataSource.OpenedOutlookEmail:
								imageName = "create_pdf_from_email.png";
								break;
							case PDFDataSource.OutlookSelectedFolder:
								imageName = "create_pdf_from_folder.png";
								break;
							case PDFDataSource.WordTextSelection:
								imageName = "create_pdf_from_selected_text.png";
								break;
							case PDFDataSource.OpenedOutlookEmailAttachments:
								imageName = "create_pdf_from_attachments.png";
								break;
						}						
						break;					
				}
				
				return ImageUtilities.ReadBitmap(".UIResources.Ribbon." + imageName);
			}
			catch(Exception exception)
			{
				Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());
				return default(Bitmap);
			}
		}

		/// <inheritdoc />
		public override string GetSupertip(IRibbonControl control)
		{
			try
			{							
				var supertip = base.GetSupertip(control);								
								
				switch(control.Id)
				{
					case ButtonCreatePdfId:
						var pdfDataSource = AddinManager.SettingsCreatePDF.PDFDataSource;
						switch(pdfDataSource)
						{							
							case PDFDataSource.WordTextSelection:
								return supertip + mapStrings[ButtonCreatePDFFromTextSelectedId];
							case PDFDataSource.OpenedOutlookEmail:								
							case PDFDataSource.OutlookSelectedFolder:								
							case PDFDataSource.OpenedOutlookEmailAttachments:
								return supertip;
						}						
						break;

					default:
						return supertip; 
				}

				return supertip; 
			}
			catch(Exception exception)
			{
				Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());				
			}
			
			return string.Empty;
		}
		#endregion Ribbon Callbacks
		
		#region Methods
			/// <inheritdoc />
			public override int GetItemCount(IRibbonControl control)
			{
				return base.GetItemCount(control);
			}

			/// <inheritdoc />
			public override string GetItemLabel(IRibbonControl control, int index)
			{
				return base.GetItemLabel(control, index);
			}

			/// <inheritdoc />
			public override string GetItemID(IRibbonControl control, int index)
			{
				return base.GetItemID(control, index);
			}

			/// <inheritdoc />
			public override string GetSelectedItemID(IRibbonControl control)
			{
				return base.GetSelectedItemID(control);
			}

			/// <inheritdoc />
			public override bool GetEnabled(IRibbonControl control)
			{				
				return true;
			}

			/// <inheritdoc />
			public override bool GetVisible(IRibbonControl control)
			{
				switch(control.Id)
				{
					default:												
						break;
				}
				
				return base.GetVisible(control);
			}

			/// <inheritdoc />
			protected override void FillStringMap()
			{
				base.FillStringMap();
			
				mapStrings[ButtonCreatePdfId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDF;
				mapStrings[ButtonCreatePdfDescriptionId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDF_Description;
				mapStrings[ButtonCreatePDFFromTextSelectedId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFFromTextSelected;				
				mapStrings[ContextMenuTextCreatePDFFromSelectedTextId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDF + @" " + Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFFromTextSelected;
				mapStrings[ButtonCreatePDFAndEmailId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFAndEmail;
				mapStrings[ButtonCreatePDFAndEmailDescriptionId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Button_CreatePDFAndEmail_Description;

				mapStrings[WordSettingsGroupId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Word_Settings_Group;
				mapStrings[WordSettingsLinksCheckboxId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Office_Settings_Links_CheckBox;
				mapStrings[WordSettingsLinksCheckboxDescriptionId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Office_Settings_Links_CheckBox_Description;
				mapStrings[WordSettingsHeadingToBookmarksCheckBoxId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Word_Settings_HeadingToBookmarks_CheckBox;
				mapStrings[WordSettingsHeadingToBookmarksCheckBoxDescriptionId] = Welvitor.OfficeAddin.Net.UI.Properties.Strings.Word_Settings_HeadingToBookmarks_CheckBox_Description;
			}

			/// <inheritdoc />
			protected override void StartUpApp()
			{
				base.StartUpApp();				    			
			}

			/// <inheritdoc />
			protected override void CloseApp()
			{
				using(var stackTracer = new StackTracer("CloseApp"))
				{
					try
					{
						base.CloseApp();					
						
						if(null != WordApplication)					
							WordApplication.Dispose();					
					}
					catch(Exception exception)				
					{
						string message = string.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.Strings.Msg_Error_ErrorOccured, Environment.NewLine, exception.Message);
						MessageBox.Show(message, Welvitor.OfficeAddin.Net.UI.Properties.Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						Tracer.Instance.TraceWL3("Exception: {0}", exception.ToString());						
					}
				}
			}

			private string DowngradeRibbonXMLTo2007(string ribbonXml)
			{				
				using(var stackTracer = new StackTracer("DowngradeRibbonXmlTo2007"))
				{					
					ribbonXml = ribbonXml.Replace(Office2010AndAboveSchema, Office2007AndBelowSchema);										
					return (ribbonXml.Contains(@"<contextMenus>"))? ribbonXml.Split(new string[]{ @"<contextMenus>" }, StringSplitOptions.RemoveEmptyEntries)[0] + @"</customUI>" : ribbonXml;
				}
			}
		#endregion Methods
	}
}
