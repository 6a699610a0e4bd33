namespace Welvitor.PdfCommon.Net.Api.Creator
{
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;
	using System.Security;


	/// <summary>
	/// A pointer to a function which process preprocessing progress.
	/// </summary>
	/// <param name="progress">Current progress in percents.</param>
	/// <param name="progressMax">Total of the progress items.</param>
	/// <param name="statusCode">Converter status code.</param>
	/// <param name="statusText">Converter status text.</param>
	[SuppressUnmanagedCodeSecurity]
	public delegate int Progress(int progress, int progressMax, int statusCode, [MarshalAs(UnmanagedType.LPWStr)] string statusText);
}
