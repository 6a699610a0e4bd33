namespace Welvitor.PdfCommon.Net.Api.Converter
{
	using System.Runtime.InteropServices;
	using System.Security;


	/// <summary>
	/// A pointer to a function which process warnings from the converter module.
	/// </summary>
	/// <param name="message">The message to process. Null-terminated unicode string.</param>
	[SuppressUnmanagedCodeSecurity]
	public delegate
	int Warning([MarshalAs(UnmanagedType.LPWStr)] string message);

	/// <summary>
	/// A pointer to a function which process converter progress.
	/// </summary>
	/// <param name="progress">Current progress in percents.</param>
	/// <param name="progressMax">Total of the progress items.</param>
	/// <param name="statusCode">Converter status code.</param>
	/// <param name="statusText">Converter status text.</param>
	[SuppressUnmanagedCodeSecurity]
	public delegate
	int Progress(int progress, int progressMax, int statusCode, [MarshalAs(UnmanagedType.LPWStr)] string statusText);
}
