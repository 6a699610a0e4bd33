/*
 * Declares the cdecl entry points of the native Framework10.dll library: creating a print provider
 * from a file path or from a live COM document, getting and setting options, loading an option
 * file, printing, reading the creation result, closing the provider, plus batch and event calls.
 * Every import returns the native status as EngineState, and every creation call receives a
 * CreatorHandle by ref to fill.
 */
namespace Welvitor.PdfCommon.Net.Api.Creator
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;

	using Welvitor.PdfCommon.Net.Enums;


	/// <summary>
	/// Internal and static, so only this assembly reaches these imports directly.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "We restrict native API here and suppose that NativeMethods naming is not suitable.")]
	internal static class NativeMethods
	{
		/// <summary>
		/// Sets the target printer by name alone, with no handle, so it can run before any provider
		/// exists; strings in these imports reach native code as UTF-16 LPWSTR.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorSetTargetPrinter([MarshalAs(UnmanagedType.LPWStr)] string name);

		/// <summary>
		/// Creation entry points take the source as a wide string, and the ref lets native code
		/// write the new provider into handle.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorCreateDefaultPrintProvider([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorCreatePrintProvider([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		/// <summary>
		/// The option value travels as a COM VARIANT (UnmanagedType.Struct on object) and is passed
		/// by ref so native code can write the current value back into value.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorGetOption(CreatorHandle handle, [MarshalAs(UnmanagedType.LPWStr)] string option, [MarshalAs(UnmanagedType.Struct)] ref object value);

		/// <summary>
		/// Same VARIANT marshaling but by value: the boxed managed type decides the VARIANT type,
		/// e.g. a boxed int becomes VT_I4 and a boxed bool VT_BOOL.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorSetOption(CreatorHandle handle, [MarshalAs(UnmanagedType.LPWStr)] string option, [MarshalAs(UnmanagedType.Struct)] object value);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorLoadOptionFile(CreatorHandle handle, [MarshalAs(UnmanagedType.LPWStr)] string fileName);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorPrint(CreatorHandle handle);

		/// <summary>
		/// Takes a raw IntPtr rather than a CreatorHandle; among the per-provider calls only this
		/// one and PDFCreatorSetProgressCallback do so.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorClosePrintProvider(IntPtr handle);

		/// <summary>
		/// result receives the native creation code as a plain int, which the managed side checks
		/// against NativeCreationResult before use.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorGetCreationResult(CreatorHandle handle, ref int result);

		/// <summary>
		/// The delegate is marshaled as a function pointer; it must stay referenced on the managed
		/// side for as long as native code may call it, or the garbage collector can free it.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PDF", Justification = "Native code dependencies")]
		internal static extern EngineState PDFCreatorSetProgressCallback(IntPtr handle, Progress progressCallback);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateMSWordPrintProviderFromFile([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		/// <summary>
		/// Document-object variants marshal the argument as an IUnknown pointer, so it must be a
		/// COM object or COM-visible; the FromFile variants take a path instead.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateMSWordPrintProvider([MarshalAs(UnmanagedType.IUnknown)] object pWordDocument, ref CreatorHandle handle);

		/// <summary>
		/// Preprocessing calls act on an existing provider handle and take the path of an XML file
		/// as a wide string.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreatePreProcessWordDocument(CreatorHandle handle, [MarshalAs(UnmanagedType.LPWStr)] string xmlFileName);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateExcelPrintProviderFromFile([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreatePreProcessExcelDocument(CreatorHandle handle, [MarshalAs(UnmanagedType.LPWStr)] string xmlFileName);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateExcelPrintProvider([MarshalAs(UnmanagedType.IUnknown)] object pExcelDocument, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreatePowerPointPrintProviderFromFile([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreatePowerPointPrintProvider([MarshalAs(UnmanagedType.IUnknown)] object pPowerPointDocument, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateHtmlPrintProviderFromFile([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateImagePrintProviderFromFile([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateMSOutlookPrintProviderFromFile([MarshalAs(UnmanagedType.LPWStr)] string fileName, ref CreatorHandle handle);

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCreateMSOutlookPrintProvider([MarshalAs(UnmanagedType.IUnknown)] object pWordDocument, ref CreatorHandle handle);

		/// <summary>
		/// Batch calls take no arguments and no handle, so any batch state they manage lives in the
		/// native library rather than in a provider.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorStartBatch();

		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState PDFCreatorCloseBatch();

		/// <summary>
		/// Takes an event name as a wide string; CreatorBase triggers its own
		/// RaiseKissEventCreationSuccess only after a successful creation result.
		/// </summary>
		[DllImport("..\\..\\Framework10.dll", CallingConvention = CallingConvention.Cdecl)]
		internal static extern EngineState RaiseKissEventCreationSuccess([MarshalAs(UnmanagedType.LPWStr)] string sEventName);
	}
}
