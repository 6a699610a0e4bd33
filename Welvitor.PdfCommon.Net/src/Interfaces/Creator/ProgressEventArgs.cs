/*
 * Carries one native progress report to ProgressChanged subscribers: the four values are fixed at
 * construction and read-only, while StopProgress is written back by a handler.
 */
namespace Welvitor.PdfCommon.Net.Interfaces.Creator
{
	using System;


	/// <summary>
	/// Provides progress event information.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		private readonly int _progress;
		private readonly int _progressMax;
		private readonly int _statusCode;
		private readonly string _statusText;

		public ProgressEventArgs(int progressPercent, int progressMax, int statusCode, string statusText)
		{
			this._progress = progressPercent;
			this._progressMax = progressMax;
			this._statusCode = statusCode;
			this._statusText = statusText;
		}

		public int Progress { get { return this._progress; } }
		public int ProgressMax { get { return this._progressMax; } }
		public int StatusCode { get { return this._statusCode; } }
		public string StatusText { get { return this._statusText; } }
		/// <summary>
		/// The only writable member: a handler sets it to make CreatorBase.OnProgress return 0
		/// instead of 1.
		/// </summary>
		public bool StopProgress { get; set; }
	} // ProgressEventArgs class
} // Welvitor.PdfCommon.Net.Interfaces.Creator namespace
