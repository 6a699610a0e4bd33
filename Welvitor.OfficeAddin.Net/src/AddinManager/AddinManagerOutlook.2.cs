/*
 * Adapts the shared add-in manager to Outlook. The PDF can be built from selected emails, a whole
 * folder, highlighted text in the open email, the attachments of selected items, or attachments
 * picked in the attachment view, and the PDFDataSource setting chooses which. Each path builds a
 * list and hands it to a list convertor. The convertor calls back into the public methods here,
 * which save one item, selection or attachment to a temporary file, convert it, and move the PDF
 * to its target. OpenDocument turns an Outlook file on disk into an HTML file plus extracted
 * attachments. Temporary files are queued on a background deleting thread, which Release stops.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using NetOffice.MSHTMLApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using NetOffice.WordApi;
using Welvitor.OfficeAddin.Net.Common;
using Welvitor.OfficeAddin.Net.Common.LogUtils;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Convertor.Common;
using Welvitor.OfficeAddin.Net.Convertor.MSOutlook;
using Welvitor.OfficeAddin.Net.Utils;
using Welvitor.OfficeAddin.Net.UI.Win32Forms;
using Welvitor.OfficeAddin.Net.UI.Properties;
using Welvitor.OfficeAddin.Net.Wrappers.ComUtils;
using Welvitor.OfficeAddin.Net.Wrappers.MSOutlook;
using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Wrappers;
using Welvitor.OfficeAddin.Net.Common.IniFile;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
	/// <summary>
	/// Outlook manager. Explorer, inspector and editor state all come from the ConnectOutlook
	/// instance held by the base class.
	/// </summary>
	public class AddinManagerOutlook : AddinManagerBase
	{
		/// <summary>
		/// File name handed to SettingsIniFile for the Outlook PDF options.
		/// </summary>
		private const string WelvitorOutlookAddinIni = "WelvitorOutlookAddin.ini";

		/// <summary>
		/// Background worker that deletes queued temporary files later rather than at once; it is
		/// created in the constructor and stopped by Release.
		/// </summary>
		public WorkerThread								oDeletingThread;

		/// <summary>
		/// COM reference that OutlookItem_CloseEvent releases.
		/// </summary>
		private object externalOutlookItem;

		///////////////

		#region public

		public AddinManagerOutlook(Welvitor.OfficeAddin.Net.Connect.ConnectBase theAddin)
			:
			base(theAddin)
		{
			SettingsCreatePDFStorage	= new Welvitor.OfficeAddin.Net.Common.PDFSettings.SettingsIniFile(WelvitorOutlookAddinIni);
			SettingsCreatePDF			= new Welvitor.OfficeAddin.Net.Common.PDFSettings.SettingsOutlook(SettingsCreatePDFStorage);
			CaptionDialog				= "Welvitor Pro Outlook Addin";
			// The worker thread starts with the manager, so Release must be called to stop it.
			oDeletingThread				= new WorkerThread(true);
		}

		public void Release()
		{
			// Only asks the worker to stop; files still queued for deletion may remain.
			oDeletingThread.RequestStop();
		}

		public override bool CreatePDF()
		{
			using (StackTracer tracer = new StackTracer("CreatePDF"))
			{
				if (!base.CreatePDF())
				{
					return false;
				}

				// Both explorer and inspector are read up front because the checks below depend on
				// which of them exists.
				Explorer outlookExplorer = ((ConnectOutlook)ConnectBase).ActiveExplorer;
				
				_Inspector inspector = ((ConnectOutlook)ConnectBase).GetActiveInspector();

				// The run stops when an explorer has an empty selection, when there is no explorer
				// and the inspector shows no item, or when neither exists. An explorer whose
				// Selection is null, or an inspector with an item and no explorer, is allowed
				// through.
				if (
					(outlookExplorer != null && outlookExplorer.Selection != null && outlookExplorer.Selection.Count == 0) ||
					(outlookExplorer == null && inspector != null && inspector.CurrentItem == null) ||
					(outlookExplorer == null && inspector == null)
					)
				{
					return false;
				}

				try
				{
					// Exactly one conversion path runs per call, chosen by the stored data source
					// setting.
					switch (SettingsCreatePDF.PDFDataSource)
					{
						case PDFDataSource.Email:
							ConvertSelectedEmailsToPDF();
							break;
						case PDFDataSource.Folder:
							ConvertSelectedFolderToPDF();
							break;
						case PDFDataSource.Text:
							ConvertSelectedTextToPDF();
							break;
						case PDFDataSource.EmailAttachment:
							ConvertAttachmentsInSelectedEmailsToPDF();
							break;
						case PDFDataSource.AttachmentSlideView:
							ConvertAttachmentSelectionToPDF();
							break;
						// EmailDocument and unknown sources convert nothing here, yet the method
						// still raises the created event and returns true.
						case PDFDataSource.EmailDocument:
						default:
							break;
					}
				}
				catch (System.Exception e)
				{
					// The message is the generic error text, a blank line, then the exception
					// message.
					string errorMessage = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
					System.Windows.Forms.MessageBox.Show(errorMessage, Strings.AddinFriendlyName,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

					Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
					return false;
				}
			}

			// Raised only when the switch finished without an exception.
			RaiseKissEventByName((new CreatorIdentification()), "ProOutlookAddinPDFCreated");

			return true;
		}

		public override bool CreatePDFAndAttach()
		{
			using (StackTracer tracer = new StackTracer("CreatePDFAndAttach"))
			{
				try
				{
					if (!base.CreatePDFAndAttach())
					{
						return false;
					}

					// Unlike the Excel version, the files to convert are picked in an open-file
					// dialog rather than taken from the active item; cancelling leaves the list
					// empty and the method returns true.
					List<string> selectedFiles = new List<string>(FileUtilities.ChooseFileInOpenFileDialog(SettingsCreatePDF, string.Empty, "*.*", Strings.Dlg_ChooseFileInOpenFileDialog_Filter));

					if (selectedFiles.Count > 0)
					{
						// creates the folder in AppData/Local/Temp folder to delete after attached the generated pdf file. otherwise,it cannot execute `Directory.Delete`
						string tempDirectory	= FileUtilities.CreateTempDirectory();
						try
						{
							List<string> createdPDf = CreatePDF(selectedFiles, tempDirectory, true);

							AttachToEmail(createdPDf);
						}
						finally
						{
							// Deletion runs even when conversion or attaching throws, so the PDFs
							// must already be attached before this point.
							Directory.Delete(tempDirectory, true);
						}
					}
				}
				catch (Exception e)
				{
					Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Determine if there is an active document.
		/// </summary>
		/// <returns>
		/// </returns>
		public override bool ActiveDocumentExists()
		{
			try
			{
				Explorer outlookExplorer = ((ConnectOutlook)ConnectBase).ActiveExplorer;
				_Inspector inspector = ((ConnectOutlook)ConnectBase).GetActiveInspector();
				// True when an inspector shows an item, or when the explorer has at least one
				// selected item; any COM exception counts as false.
				return (
						(inspector != null && inspector.CurrentItem != null) ||
						(outlookExplorer != null && outlookExplorer.Selection != null && outlookExplorer.Selection.Count > 0)
					);
			}
			catch (Exception)
			{
			}
			return false;
		}
		
		/// <summary>
		/// Called back by the item convertor for one item: save it as a temporary file, convert
		/// that file, then move the PDF to its target. A failure in either of the first two steps
		/// returns false before the move.
		/// </summary>
		public bool ConvertOutlookItemToPDF(object Item, ConvertedFileInfo cfi)
		{
			if ((cfi == null) || (Item == null))
				return false;

			if (!SaveItemToTempFile(Item, cfi) || !ConvertTempFileToPDF(cfi))
				return false;
			
			MoveTempPDFToTargetPDF(cfi);
			return true;
		}

		public bool ConvertMailItemSelectionToPDF(MailItem mailItem, ConvertedFileInfo cfi)
		{
			if ((cfi == null) || (mailItem == null))
				return false;

			// The HTML editor takes precedence over the Word editor. If neither is present,
			// nothing is written to the temporary file before conversion.
			if (null != ((ConnectOutlook)ConnectBase).HTMLEditorDoc)
			{
				HTMLDocument htmleditorDoc = ((ConnectOutlook)ConnectBase).HTMLEditorDoc;

				// Takes the current text range from the HTML editor, so only the highlighted part
				// of the body is saved.
				IHTMLTxtRange selection = (IHTMLTxtRange)htmleditorDoc.selection.createRange();
				if (!SaveSelectionToTempFile(mailItem, selection, cfi))
					return false;
			}
			else if (null != ((ConnectOutlook)ConnectBase).WordEditorDoc)
			{
				NetOffice.WordApi.Document worgeditorDoc = ((ConnectOutlook)ConnectBase).WordEditorDoc;

				// The Word editor's live selection is copied into a separate hidden Word document
				// by the overload below.
				if (!SaveSelectionToTempFile(worgeditorDoc.Application.Selection, cfi))
					return false;

			}

			if (!ConvertTempFileToPDF(cfi))
				return false;

			MoveTempPDFToTargetPDF(cfi);
			return true;
		}

		/// <summary>
		/// Called back by the attachment convertor. The result is true without any conversion when
		/// the attachment's extension is not one that AllowableExtToCreatePDF accepts; otherwise it
		/// is the result of the conversion.
		/// </summary>
		public bool ConvertAttachmentToPDF(Attachment attachment, ConvertedFileInfo cfi)
		{
			if ((cfi == null) || (attachment == null))
				return false;

			bool bResult = false;
			try
			{
				if (!SaveAttachmentToTempFile(attachment, cfi))
					return false;

				// The extension is taken from the lower-cased temporary path, so the check does
				// not depend on case.
				string extAtt = System.IO.Path.GetExtension(cfi.TempFullName.ToLower());

				if (!AllowableExtToCreatePDF(extAtt))
					return true;// nothing to do

				bResult = ConvertTempFileToPDF(cfi);
			}
			finally
			{
				// The saved attachment is queued for later deletion, and the PDF move is attempted
				// even after an early return or a failed conversion; errors from the move are only
				// traced.
				oDeletingThread.EnqueueForDelayedDeletion(cfi.OutlookTempFileName);

				try
				{
					MoveTempPDFToTargetPDF(cfi);
				}
				catch(Exception e)
				{
					Tracer.Instance.TraceWL3("Error deleting file/folder: " + e.Message);
				}
			}
			return bResult;
		}

		public MailItem GetActiveMailItem()
		{
			MailItem mailItem = null;
			_Inspector inspector = ((ConnectOutlook)ConnectBase).GetActiveInspector();
			// The inspector's item is used only when the explorer is not in focus and that item is
			// a MailItem. Otherwise the first explorer selection is used; Outlook collections are
			// 1-based, so index 1 is the first selected item.
			if (!((ConnectOutlook)ConnectBase).IsActiveExplorerInFocus && (null != inspector) && (inspector.CurrentItem is MailItem))
			{
				//have an inspector and that inspector has focus
				mailItem = inspector.CurrentItem as MailItem;
			}
			else
			{
				try
				{
					NetOffice.OutlookApi.Selection selection = ((ConnectOutlook)ConnectBase).ActiveExplorer.Selection;
					// An empty selection or a non-mail item leaves mailItem null, and exceptions
					// are swallowed.
					mailItem = selection[1] as MailItem;
				}
				catch { }
			}
			return mailItem;
		}

		public ResultIsSelectedText IsActiveMailItemTextSelected()
		{
			try
			{
				if (null != ((ConnectOutlook)ConnectBase).HTMLEditorDoc)
				{
					HTMLDocument htmleditorDoc = ((ConnectOutlook)ConnectBase).HTMLEditorDoc;
					IHTMLTxtRange selection		= (IHTMLTxtRange)htmleditorDoc.selection.createRange();

					// An empty HTML range means only a caret, with nothing highlighted.
					if (string.IsNullOrEmpty(selection.text))
					{
						return ResultIsSelectedText.NoSelection;
					}
				}
				else if (null != ((ConnectOutlook)ConnectBase).WordEditorDoc)
				{
					NetOffice.WordApi.Document worgeditorDoc = (ConnectBase as ConnectOutlook).WordEditorDoc;

					// Equal Start and End positions mean a collapsed Word selection, for example
					// Start = End = 42 with the cursor inside the text.
					if ((null == worgeditorDoc.Application.Selection) || (worgeditorDoc.Application.Selection.Start == worgeditorDoc.Application.Selection.End))
					{
						return ResultIsSelectedText.NoSelection;
					}
				}
				else
				{
					// Neither editor document is available, so text selection cannot be checked
					// for this item.
					return ResultIsSelectedText.NotSupported;
				}
			}
			catch
			{
				// Any exception while probing the editor is reported as NotSupported rather than
				// NoSelection.
				return ResultIsSelectedText.NotSupported;
			}

			return ResultIsSelectedText.ExistsSelection;
		}

		/// <summary>
		/// Walks the item's attachments from Count down to 1 and stops at the first one that is not
		/// embedded. Every attachment wrapper it opens, and the collection, are released by
		/// AutoReleaseNetOffice.
		/// </summary>
		private bool HasNonEmbeddedAttachement(object OutlookItem)
		{
			if (null != OutlookItem)
			{
				using (AutoReleaseNetOffice<Attachments> attachmentsAutoReleaser = new AutoReleaseNetOffice<Attachments>(ObjectReflection.GetPropertyValue(OutlookItem, "Attachments") as Attachments))
				{
					if (null != attachmentsAutoReleaser.NetOfficeObject && attachmentsAutoReleaser.NetOfficeObject.Count > 0)
					{
						for (int nAttCount = attachmentsAutoReleaser.NetOfficeObject.Count; nAttCount > 0; nAttCount--)
						{
							using (AutoReleaseNetOffice<Attachment> attachmentAutoReleaser = new AutoReleaseNetOffice<Attachment>(attachmentsAutoReleaser.NetOfficeObject[nAttCount]))
							{
								if (!IsEmbeddedAttachment(attachmentAutoReleaser.NetOfficeObject))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Passes false so that an empty selection shows no message. The loop visits every selected
		/// item even after a match, releasing each through AutoReleaseNetOffice.
		/// </summary>
		public bool IsExistsAttachments()
		{
			bool res = false;
			try
			{
				List<object> listOfItems = GetOutlookSelectedItemList(false);
				if (null != listOfItems)
				{
					for (int nItem = 0; nItem < listOfItems.Count; nItem++)
					{
						using (AutoReleaseNetOffice<object> itemAutoReleaser = new AutoReleaseNetOffice<object>(listOfItems[nItem]))
						{
							if (HasNonEmbeddedAttachement(itemAutoReleaser.NetOfficeObject))
							{
								res = true;
							}
						}
					}
					listOfItems.Clear();
					listOfItems = null;
				}
			}
			catch
			{
			}
			return res;
		}

		public bool IsSelectedFolder()
		{
			try
			{
				// Any exception, for example when there is no active explorer, returns false.
				if (((ConnectOutlook)ConnectBase).ActiveExplorer.CurrentFolder != null)
				{
					return true;
				}
			}
			catch
			{
				return false;
			}

			return false;
		}

		#endregion

		#region protected

		protected override void LoadSpecificSettings(SettingsPane settingsPane)
		{
			// specific email settings
			SettingsGroupOutlook sgo = new SettingsGroupOutlook((SettingsOutlook)SettingsCreatePDF);
			// Enables or disables the multiple-email options in the settings group according to
			// the connection's current state.
			sgo.EnableMultupleEmailToOptions(((ConnectOutlook)ConnectBase).GetEnabledMultipleEmail());
			settingsPane.AddControl(sgo);
		}

		protected override void ApplySpecificSettings(IConverterSettings pdfCreatorSettings)
		{
			if ((null != pdfCreatorSettings) && (CPrintProviderType.pt_Outlook == pdfCreatorSettings.SettingsType()))
			{
				SettingsOutlook settingsOffice	= (SettingsCreatePDF as SettingsOutlook);
				if (null != settingsOffice)
				{
					// When EmbedAttachments is on, the converter is given the temporary directory
					// path for original files; otherwise it gets an empty string.
					pdfCreatorSettings.SetAttachOriginalFile(settingsOffice.EmbedAttachments ? FileUtilities.GetTempDirectoryPath() : string.Empty);

					// The Outlook-specific cast may return null, in which case only the
					// attach-original setting above is applied.
					IOutlookConverterSettings settings = SWIG_ConverterSettingsCaster.CastOutlook(pdfCreatorSettings);
					if (null != settings)
					{
						settings.SetLinks(settingsOffice.ConvertLinks);
						settings.SetBookmarks(settingsOffice.ConvertLinks);
					}
				}
			}
		}

		protected override void AttachToEmail(List<string> fileList)
		{
			// The target is the item in the active inspector, so attaching needs an open mail
			// window; a non-mail item makes mail null.
			MailItem mail = ((ConnectOutlook)ConnectBase).OutlookApplication.ActiveInspector().CurrentItem as MailItem;

			foreach (string file in fileList)
			{
				AttachToEmail(file, mail);
			}
		}

		/// <summary>
		/// Returns a two-element array. Element 0 is the path of the HTML file written from the
		/// Outlook item, and element 1 is a pipe-separated list of attachment file names saved to
		/// the folder given in inFileNames[1]. Either element stays empty when that step fails. The
		/// input file is queued for deletion once it has been processed.
		/// </summary>
		public override object OpenDocument(string[] inFileNames)
		{
			string[] Result = { string.Empty, string.Empty };
			using (StackTracer tracer = new StackTracer("AddinManagerOutlook::OpenDocument", inFileNames))
			{
				try
				{
					if (inFileNames.Length > 0)
					{
						string inFileName = inFileNames[0];
						string sFileTitle = Path.GetFileNameWithoutExtension(inFileName);
						string sFileDir = Path.GetDirectoryName(inFileName);

						if (!string.IsNullOrEmpty(inFileName))
						{
							object newMailItem = null;
							var nameSpace = ((ConnectOutlook)ConnectBase).OutlookApplication.GetNamespace("MAPI");

							try
							{
								// The open steps run in order until one succeeds: OpenSharedItem,
								// CreateItemFromTemplate, OpenSharedFolder (a calendar folder is
								// turned into a forwarded iCal mail), and finally, for .ics files
								// only, a patched file opened again with OpenSharedItem.
								try
								{
									/*OpenSharedItem throws exception for *.msg files without shared address book*/
									newMailItem = nameSpace.OpenSharedItem(inFileName);
								}
								catch (Exception e)
								{
									Tracer.Instance.TraceWL3("Failed OpenSharedItem (try CreateItemFromTemplate): {0}", e.ToString());
								}

								if (null == newMailItem)
								{
									newMailItem = ((ConnectOutlook)ConnectBase).OutlookApplication.CreateItemFromTemplate(inFileName);
								}
							}
							catch (Exception e)
							{
								Tracer.Instance.TraceWL3("Failed OpenSharedItem (try OpenSharedFolder): {0}", e.ToString());
							}

							if (null == newMailItem)
							{
								try
								{
									newMailItem = nameSpace.OpenSharedFolder(inFileName,Type.Missing,Type.Missing,Type.Missing);
									if (newMailItem is Folder)
									{
										Folder ical = newMailItem as Folder;
										// A shared calendar folder is not itself saved; instead
										// its exporter forwards it as a mail in daily schedule
										// format, and that mail becomes the item.
										newMailItem = ((CalendarSharing)ical.GetCalendarExporter()).ForwardAsICal(OlCalendarMailFormat.olCalendarMailFormatDailySchedule);
									}
								}
								catch (Exception e)
								{
									Tracer.Instance.TraceWL3("Failed OpenSharedFolder (try open calendar as Appointment): {0}", e.ToString());
								}


								// trying to fix the icalendar file to condition "X-MS-OLK-FORCEINSPECTOROPEN:TRUE"
								if (null == newMailItem && ".ics" == Path.GetExtension(inFileName).ToLower())
								{
									string input = File.ReadAllText(inFileName);
									// Inserts the X-MS-OLK-FORCEINSPECTOROPEN:TRUE line and a CRLF
									// before every METHOD:PUBLISH match ($0 is the matched text,
									// matched without regard to case). The input file on disk is
									// overwritten with the result.
									input = System.Text.RegularExpressions.Regex.Replace(input, "METHOD:PUBLISH", "X-MS-OLK-FORCEINSPECTOROPEN:TRUE\r\n$0", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
									File.WriteAllText(inFileName, input);

									// This retry is not wrapped in its own try, so a failure goes
									// to the outer catch, which clears Result[1] and skips the
									// delayed-deletion call.
									newMailItem = nameSpace.OpenSharedItem(inFileName);
								}
								
							}

							if (null != newMailItem)
							{
								// The runtime type name becomes part of the output file name
								// below.
								Type existsMessageClass = newMailItem.GetType();
								try
								{
									// Attachments are extracted only when a second argument names
									// an existing folder and the item is a NetOffice COM wrapper.
									if ((inFileNames.Length > 1) && Directory.Exists(inFileNames[1]) && (null != newMailItem as NetOffice.COMObject))
									{
										List<Attachment> atts = GetAttachmentsFromItem(newMailItem);
										List<string> list = new List<string>();
										foreach (Attachment att in atts)
										{
											// Names that GetAttachmentSavePath rejects are skipped
											// and traced, so the result list holds only the files
											// actually written.
											string attPath = GetAttachmentSavePath(inFileNames[1], att.FileName);
											if (null == attPath)
											{
												Tracer.Instance.TraceWL3("Skipped attachment with invalid file name: {0}", att.FileName);
												continue;
											}
											att.SaveAsFile(attPath);
											list.Add(Path.GetFileName(attPath));
										}
										// For example, two saved files give "a.pdf|b.png".
										Result[1] = string.Join("|", list.ToArray());
									}
								}
								catch (Exception)
								{
									Tracer.Instance.TraceWL3("Failed extract attachments from file: {0}", inFileName);
								}

								try
								{
									// For example, with "C:\in\mail.msg" and a runtime type named
									// MailItem, the HTML goes to "C:\in\mail_MailItem.html".
									sFileTitle = sFileTitle + "_" + existsMessageClass.Name + ".html";
									sFileTitle = Path.Combine(sFileDir, sFileTitle);
									if (SaveOutlookItem(newMailItem, sFileTitle))
									{
										Result[0] = sFileTitle;
									}
								}
								finally // logic without "finally" can be cause incorrect deletation of the file and exception into desktop
								{
									// The item is closed, discarding changes, whether or not
									// saving succeeded.
									CloseOutlookItem(newMailItem);
								}
							}
							else
							{
								Tracer.Instance.TraceWL3("Failed create html document from file: {0}", inFileName);
							}
						}

						// Runs for any first argument, including when no item could be opened.
						oDeletingThread.EnqueueForDelayedDeletion(inFileName);
					}
				}
				catch (Exception e)
				{
					Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
					Result[1] = string.Empty;
				}
			}
			return Result;
		}

		private void OutlookItem_CloseEvent(ref bool Cancel)
		{
			try
			{
				if (null != externalOutlookItem)
				{
					// Releases the stored COM reference, then collects twice around
					// WaitForPendingFinalizers so that finalizers of released wrappers run before
					// the second collection.
					System.Runtime.InteropServices.Marshal.ReleaseComObject(externalOutlookItem);
					externalOutlookItem = null;
					GC.Collect();
					GC.WaitForPendingFinalizers();
					GC.Collect();
				}
			}
			catch { }
		}

		

		private bool SaveOutlookItem(object oItem, string strFileName)
		{
			bool res = false;
			if (string.IsNullOrEmpty(strFileName))
			{
				return false;
			}

			try
			{
				Type typeItem = oItem.GetType();
				// SaveAs is looked up by reflection with a (string, OlSaveAsType) signature so
				// that any Outlook item type can be handled; a type without that overload yields
				// false.
				System.Reflection.MethodInfo mi = typeItem.GetMethod("SaveAs", new Type[] { typeof(string), typeof(NetOffice.OutlookApi.Enums.OlSaveAsType) });
				if (mi != null)
				{
					try
					{
						mi.Invoke(oItem, new object[] { strFileName, OlSaveAsType.olHTML });
						res = true;
					}
					catch (Exception)
					{
						Tracer.Instance.TraceWL3("Failed SaveAs ({0}, OlSaveAsType.olHTML)", strFileName);
						res = false;
					}
				}
			}
			catch (Exception e)
			{
				Tracer.Instance.TraceWL3("Exception: SaveOutlookItem {0}", e.Message);
				res = false;
			}
			return res;
		}

		private bool CloseOutlookItem(object item)
		{
			bool res = false;

			try
			{
				Type typeItem = item.GetType();
				// A Close overload that cannot be resolved by name alone throws, which the catch
				// reports as false.
				System.Reflection.MethodInfo mi = typeItem.GetMethod("Close");
				if (mi != null)
				{
					// The item is closed with olDiscard, so edits made while opening or saving are
					// not written back.
					mi.Invoke(item, new object[] { OlInspectorClose.olDiscard });
					res = true;
				}

				// Disposable objects need to be disposed
				System.Reflection.MethodInfo mid = typeItem.GetMethod("Dispose", System.Type.EmptyTypes);
				if (mid != null)
				{
					mid.Invoke(item, null);
				}
				
				item = null;
			}
			catch (Exception e)
			{
				Tracer.Instance.TraceWL3("Exception: CloseOutlookItem {0}", e.Message);
				res = false;
			}

			return res;
		}

		#endregion

		#region private

		private void ConvertSelectedEmailsToPDF()
		{
			// A null list means there was no explorer or nothing was selected; in the empty case
			// the user has already been told.
			List<object> listOfItems = GetOutlookSelectedItemList();
			if (null != listOfItems)
			{
				new ListOfItemConvertor(listOfItems, SettingsCreatePDF,this).Convert();
			}
		}

		private void ConvertSelectedFolderToPDF()
		{
			MAPIFolder folder = ((ConnectOutlook)ConnectBase).ActiveExplorer.CurrentFolder;

			// An empty folder returns silently, before any confirmation prompt.
			Items itemsInFolder = folder.Items;
			if (itemsInFolder.Count == 0)
			{
				return;
			}

			// The prompt shows the item count and the folder name; any answer other than Yes
			// cancels the run.
			if (DialogResult.Yes != MessageBox.Show(string.Format(Strings.Msg_Info_ConvertSelectedFolderToPDF, itemsInFolder.Count, folder.Name), Strings.Msg_Info_ConfirmToCreatePDFFiles, MessageBoxButtons.YesNo))
			{
				return;
			}
			
			// Copies the folder's Items into a list that ListOfItemConvertor can take.
			List<object> itemsInFolderOject = new List<object>(itemsInFolder);
			new ListOfItemConvertor(itemsInFolderOject, SettingsCreatePDF, this).Convert();
		}

		private void ConvertSelectedTextToPDF()
		{
			ResultIsSelectedText resultIsSelectedText = IsActiveMailItemTextSelected();

			if (ResultIsSelectedText.ExistsSelection == resultIsSelectedText)
			{
				// Only the single active mail item is passed, together with the selection that
				// IsActiveMailItemTextSelected has just confirmed.
				new ListOfMailItemWithSelectionConvertor(new List<MailItem>() { GetActiveMailItem() }, SettingsCreatePDF, this).Convert();
			}
			else
			{
				string message = string.Empty;
				// A missing selection and an unsupported editor get different messages; the ribbon
				// is then invalidated so that its controls are refreshed.
				if (ResultIsSelectedText.NoSelection == resultIsSelectedText)
				{
					message = string.Format(Strings.Msg_Info_SelectTextOnEmailToCreatePDF);
				}
				else
				{
					message = string.Format(Strings.Msg_Info_SelectTextOnEmailNoSupportedToCreatePDF);
				}
				MessageBox.Show(message, Strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				(ConnectBase as ConnectOutlook).InvalidateRibbon();
			}
		}

		private void ConvertAttachmentsInSelectedEmailsToPDF()
		{
			new ListOfAttachmentConvertor(GetListOfSelectedItemsAttachments(), SettingsCreatePDF,this).Convert();
		}

		private void ConvertAttachmentSelectionToPDF()
		{
			// Copies the attachments currently picked in Outlook into a list for the attachment
			// convertor.
			new ListOfAttachmentConvertor(new List<Attachment>(((ConnectOutlook)ConnectBase).AttachmentSelection), SettingsCreatePDF, this).Convert();
		}

		/// <summary>
		/// Return a list of selected items in Outlook. 
		/// </summary>
		/// <returns>Selected items in Outlook.</returns>
		private List<object> GetOutlookSelectedItemList(bool bShowErrorMessage=true)
		{
			List<object> itemList = new List<object>();
			try
			{
				Explorer explorer = ((ConnectOutlook)ConnectBase).ActiveExplorer;
				_Inspector inspector = ((ConnectOutlook)ConnectBase).GetActiveInspector();
				if ((null != inspector) && !((ConnectOutlook)ConnectBase).IsActiveExplorerInFocus) // the inspector is focused and we are inspecting
				{
					itemList.Add(inspector.CurrentItem);
				}
				else
				{
					if (null != explorer)
					{
						using (AutoReleaseNetOffice<NetOffice.OutlookApi.Selection> selectionAutoReleaser = new AutoReleaseNetOffice<NetOffice.OutlookApi.Selection>(((Explorer)explorer).Selection))
						{
							//Copy collection elements to selectedItems. We must not return the release COM object from Explorer
							//that is stored in selectionAutoReleaser.NetOfficeObject
							itemList.AddRange(selectionAutoReleaser.NetOfficeObject);
						}
						
					}
					else
					{
						return null;
					}
				}
			}
			catch { }

			if (itemList.Count == 0)
			{
				if (bShowErrorMessage)
				{
					string message = string.Format(Strings.Msg_Info_SelectAnEmailToCreatePDF);
					System.Windows.Forms.MessageBox.Show(message, Strings.AddinFriendlyName,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
				itemList = null;
			}

			return itemList;
		}

		private bool IsEmbeddedAttachment(Attachment attachment)
		{
			object objProp;
			try
			{
				PropertyAccessor prop = attachment.PropertyAccessor;
				// The check first reads a MAPI integer property through PropertyAccessor, and a
				// value of 4 means embedded. If reading or casting throws, it falls back to
				// checking the parent item's HTML body.
				objProp = prop.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003");
				return (Int32)objProp == 4;
			}
			catch (Exception)
			{
			}

			try
			{
				string HTMLBody = ObjectReflection.GetPropertyValue(attachment.Parent, "HTMLBody") as string;
				// The fallback treats the attachment as embedded when the body refers to it by
				// "cid:" plus its file name, ignoring case; for example "image001.png" matches a
				// body containing "CID:image001.png".
				return ((null!=HTMLBody) && HTMLBody.ToLower().Contains(("cid:" + attachment.FileName).ToLower()));
			}
			catch (Exception)
			{
			}
			return false;
		}

		private List<Attachment> GetListOfSelectedItemsAttachments()
		{
			List<Attachment> listOfAttachments = new List<Attachment>();

			List<object> listOfItems = GetOutlookSelectedItemList();
			if (null != listOfItems)
			{
				for (int nItem = 0; nItem < listOfItems.Count; nItem++)
				{
					// A null list (nothing selected) leaves the result empty after the user has
					// been shown the selection message.
					listOfAttachments.AddRange(GetAttachmentsFromItem(listOfItems[nItem]));
				}
			}
			return listOfAttachments;
		}

		private List<Attachment> GetAttachmentsFromItem(object item)
		{
			List<Attachment> listOfAttachments = new List<Attachment>();

			Attachments attachments = ObjectReflection.GetPropertyValue(item, "Attachments") as Attachments;
			if (null != attachments)
			{
				// Counts down from Count to 1 because the COM collection is 1-based, so
				// attachments are added in reverse index order and embedded ones are left out.
				for (int nAttachment = attachments.Count; nAttachment > 0; nAttachment--)
				{
					if (!IsEmbeddedAttachment(attachments[nAttachment]))
					{
						listOfAttachments.Add(attachments[nAttachment]);
					}
				}
			}
			return listOfAttachments;
		}

		private bool SaveSelectionToTempFile(NetOffice.WordApi.Selection selection, ConvertedFileInfo cfi)
		{
			using (StackTracer tracer = new StackTracer("SaveSelectionToTempFile", selection, cfi))
			{
				if ((null == selection) || (cfi == null))
				{
					Tracer.Instance.TraceWL3("SaveSelectionToTempFile failed: no Selection or invalid target name");
					return false;
				}

				// Word addin should decide what format to save below
				cfi.TempFileExt	= FileUtilities.GetDefaultFormatDoc(ConnectBase.ApplicationVersion);
				
				NetOffice.WordApi.Application application	= null;
				NetOffice.WordApi.Document document		= null;
				try
				{
					// A separate, hidden Word instance with alerts off receives the copied
					// selection, so the user's editor document is left unchanged.
					application = new NetOffice.WordApi.Application();
					application.DisplayAlerts = NetOffice.WordApi.Enums.WdAlertLevel.wdAlertsNone;
					application.Visible = false;

					document = application.Documents.Add();
					// Copy and Paste go through the Windows clipboard, replacing whatever it held.
					selection.Copy();
					application.Selection.Paste();

					// Selecting the whole new document lets the paragraph formatting below apply
					// to all of the pasted text.
					application.ActiveDocument.Select();
					application.Selection.ParagraphFormat.LineSpacing = selection.ParagraphFormat.LineSpacing;

					// Very small spacing before and after each paragraph keeps the pasted text
					// close together while the line spacing is copied from the source.
					application.Selection.ParagraphFormat.LineUnitBefore	= 0.01F;
					application.Selection.ParagraphFormat.LineUnitAfter		= 0.01F;

					document.SaveAs(cfi.TempFullName, NetOffice.WordApi.Enums.WdSaveFormat.wdFormatDocumentDefault);
				}
				catch (Exception e)
				{
					string errorMessage = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
					System.Windows.Forms.MessageBox.Show(errorMessage, Strings.AddinFriendlyName,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

					Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
					return false;
				}
				finally
				{
					// The temporary document and the Word instance are closed on both success and
					// failure.
					ExtensionMethods.DocumentExt.CloseDoc(document);
					ExtensionMethods.ApplicationExt.CloseApp(application);
				}

				return true;
			}
		}

		private bool SaveSelectionToTempFile(MailItem mailItem, IHTMLTxtRange range, ConvertedFileInfo cfi)
		{
			using (StackTracer tracer = new StackTracer("SaveHTMLSelectionToTempFile", range, cfi))
			{
				if ((null == range) || (cfi == null))
				{
					return false;
				}
				
				// The HTML selection is always saved with an .html extension.
				cfi.TempFileExt = ".html";

				try
				{
					// Keeps the mail's body tag and replaces only its contents with the selected
					// HTML. Each "$" in the selection is doubled so that the replacement does not
					// read it as a group reference; for example "$1" stays literal text instead of
					// repeating the body tag.
					string body = System.Text.RegularExpressions.Regex.Replace(
						mailItem.HTMLBody,
						"(<body[^>]+>)(.*?)(<\\/body>)",
						"$1" + (range.htmlText ?? string.Empty).Replace("$", "$$") + "$3",
						System.Text.RegularExpressions.RegexOptions.Singleline
						| System.Text.RegularExpressions.RegexOptions.IgnoreCase
						);
					// OpenOrCreate does not truncate, so an existing longer file would keep its
					// tail beyond the new content.
					FileStream fs = new FileStream(cfi.TempFullName, FileMode.OpenOrCreate, FileAccess.Write);
					StreamWriter sw = new StreamWriter(fs);
					sw.Write(body);
					sw.Close();
					
					// Every attachment is saved next to the HTML file, so that references to them
					// from the body can be resolved; names that GetAttachmentSavePath rejects are
					// skipped.
					foreach (Attachment att in mailItem.Attachments)
					{
						string attPath = GetAttachmentSavePath(cfi.TempFolder, att.FileName);
						if (null != attPath)
						{
							att.SaveAsFile(attPath);
						}
					}
				}
				catch (Exception e)
				{
					string errorMessage = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
					System.Windows.Forms.MessageBox.Show(errorMessage, Strings.AddinFriendlyName,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

					Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
					return false;
				}

				return true;
			}
		}

		private bool SaveAttachmentToTempFile(Attachment attachment,ConvertedFileInfo cfi)
		{
			using (StackTracer tracer = new StackTracer("SaveAttachmentToTempFile", attachment, cfi))
			{
				if ((null == attachment) || (cfi == null))
				{
					return false;
				}

				// The path is recorded before saving, so that ConvertAttachmentToPDF can queue
				// this file for deletion in its finally block even if saving fails.
				cfi.OutlookTempFileName = cfi.TempFullName;

				try
				{
					attachment.SaveAsFile(cfi.TempFullName);
				}
				catch (Exception e)
				{
					string errorMessage = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
					System.Windows.Forms.MessageBox.Show(errorMessage, Strings.AddinFriendlyName,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

					Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
					return false;
				}

				return true;
			}
		}

		public bool SaveItemToTempFile(object Item, ConvertedFileInfo cfi)
		{
			using (StackTracer tracer = new StackTracer("SaveItemToTempFile", Item, cfi))
			{
				if (Item == null || cfi == null)
				{
					return false;
				}

				try
				{
					// Contacts are saved as vCard with a .vcf extension; every other item,
					// including a null one, is saved as Unicode MSG with a .msg extension.
					OlSaveAsType type = DetectSaveAsType(Item);

					cfi.TempFileExt = type == OlSaveAsType.olVCard ? ".vcf" : ".msg";
					// The call goes through reflection because Item is untyped; the explicit
					// parameter types select the (string, OlSaveAsType) SaveAs overload.
					ObjectReflection.InvokeMethod(Item, "SaveAs", new object[] { cfi.TempFullName, type }, new System.Type[] { typeof(string), typeof(OlSaveAsType) });

					Tracer.Instance.TraceWL3("OutlookItem.SaveAs({0}, {1})", cfi.TempFullName, cfi.TempFileExt);
				}
				catch (Exception e)
				{
					string errorMessage = string.Format("{0}{1}{1}{2}", Strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
					System.Windows.Forms.MessageBox.Show(errorMessage, Strings.AddinFriendlyName,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

					Tracer.Instance.TraceWL3("Exception: {0}", e.ToString());
					return false;
				}

				return true;
			}
		}

		private static string GetAttachmentSavePath(string folder, string fileName)
		{
			// Only the last path segment of the attachment name is kept. Empty names, "." and ".."
			// are rejected, and null means the caller must skip the attachment.
			string name = Path.GetFileName(fileName ?? string.Empty);
			if (string.IsNullOrEmpty(name) || name == "." || name == "..")
			{
				return null;
			}
			// The base folder is normalized to a full path ending in exactly one separator, with
			// an empty folder meaning the current directory. For example, "C:\tmp\\" becomes
			// "C:\tmp\".
			string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
			// The combined path is accepted only if it still starts with the base folder, compared
			// without regard to case. For example, folder "C:\tmp" and name "a.pdf" give
			// "C:\tmp\a.pdf".
			return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
		}

		public static OlSaveAsType DetectSaveAsType(object ItemObject)
		{
			if ((null == ItemObject) || !(ItemObject is ContactItem))
			{
				return OlSaveAsType.olMSGUnicode;
			}
			return OlSaveAsType.olVCard;
		}

		#endregion

		protected override object GetDocumentContainer()
		{
			// Outlook has no single document container, so callers get null.
			return null;
		}
	}
}
