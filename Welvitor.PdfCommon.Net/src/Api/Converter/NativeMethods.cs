/*
 * Declares two cdecl imports from the native ConverterCore library, each taking a raw IntPtr and
 * returning the native status as EngineState.
 */
namespace Welvitor.PdfCommon.Net.Api.Converter
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;

	using Welvitor.PdfCommon.Net.Enums;


	/// <summary>
	/// Internal and static, so these imports are reachable only from this assembly and carry no
	/// state.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "We restrict native API here and suppose that NativeMethods naming is not suitable.")]
	internal static class NativeMethods
	{
		/// <summary>
		/// Closes the converter module.
		/// </summary>
		[DllImport("ConverterCore", CallingConvention = CallingConvention.Cdecl)]
		public static extern EngineState PdfConverterClose(IntPtr handle);

		/// <summary>
		/// Detaches the progress callback.
		/// </summary>
		[DllImport("ConverterCore", CallingConvention = CallingConvention.Cdecl)]
		public static extern EngineState PdfConverterDetachProgressCallback(IntPtr converter);
	}
}
