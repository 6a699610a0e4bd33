/*
 * Runs one conversion of a file path or an open document object through a native print provider.
 * Create sets the target printer, lets the derived class create the engine and its handle,
 * attaches the progress callback, pushes options, prints and reads the native creation result; the
 * first failing step ends the call with a result mapped by CheckError, which also sets
 * LastErrorDescription. Both Create overloads write the configured log path through
 * EnableNativeLogging first and call it again with the previous value on every return path. Native
 * progress goes through OnProgress to ProgressChanged, and a stop request flows back.
 */
namespace Welvitor.PdfCommon.Net.Interfaces.Creator
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Security.Permissions;

	using Microsoft.Win32;

	using Welvitor.PdfCommon.Net.Api;
	using Welvitor.PdfCommon.Net.Api.Creator;
	using Welvitor.PdfCommon.Net.Constants;
	using Welvitor.PdfCommon.Net.Constants.Creator;
	using Welvitor.PdfCommon.Net.Enums;
	using Welvitor.PdfCommon.Net.Enums.Creator;


	/// <summary>
	/// Base class for PDFCreator module that contains common implementation for converting different file formats into PDF.
	/// </summary>
	public abstract class CreatorBase : CommonSettings, ICreator, IDisposable, ICreationEvents, ILogging
	{
		/// <summary>
		/// Implementations open the native provider for fileName and write it into handle;
		/// Create(string) passes a copy of Handle and stores back what returns.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#", Justification = "C++ code dependencies.")]
		protected abstract EngineState CreateEngine(string fileName, ref CreatorHandle handle);

		/// <summary>
		/// No handle parameter: an override that opens a provider must assign Handle itself, since
		/// Create(object) uses Handle as it stands afterward.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#", Justification = "C++ code dependencies.")]
		public abstract EngineState CreateEngine(object document);

		protected abstract EngineState RaiseKissEventCreationSuccess();

		private readonly string _printerName = string.Empty;
		private string _lastErrorDescription = string.Empty;
		/// <summary>
		/// Starts as Fail; every Create path overwrites it before returning.
		/// </summary>
		private CreationResult _result = CreationResult.Fail;
		/// <summary>
		/// Empty means Create leaves the PluginLog registry value as it was.
		/// </summary>
		private string _logFilePath = string.Empty;

		/// <summary>
		/// Provides a mechanism to subscribe to creation progress events.
		/// </summary>
		public event EventHandler<ProgressEventArgs> ProgressChanged;

		private readonly ModuleIdentification _identification;
		/// <summary>
		/// Kept in a field so the delegate given to AttachCallback stays referenced while this
		/// object lives; a collected delegate could not be called back from native code.
		/// </summary>
		private readonly Progress _progress;

		protected CreatorBase(string printerName, ModuleIdentification identification)
			: this(printerName, identification, string.Empty)
		{
		}

		protected CreatorBase(string printerName, ModuleIdentification identification, string logFilePath)
		{
			// A fresh handle that CreateEngine may later replace.
			this.Handle = new CreatorHandle();

			this._logFilePath = logFilePath;

			this._printerName = printerName;
			this._identification = identification;

			this._progress += new Progress(this.OnProgress);
		}

		/// <summary>
		/// Manages native handle
		/// </summary>
		protected CreatorHandle Handle { get; set; }

		public ModuleIdentification Identification
		{
			get { return this._identification; }
		}

		/// <summary>
		/// Gets error description if error happened, otherwise returns empty string.
		/// </summary>
		public string LastErrorDescription
		{
			get { return this._lastErrorDescription; }
		}

		public string PrinterName
		{
			get { return this._printerName; }
		}

		/// <summary>
		/// Example: SetTargetPrinter returning BadData gives CreationResult.BadData and 'API:
		/// SetTargetPrinter() - invalid arguments.' and skips all later steps; after printing, the
		/// native creation result decides the outcome.
		/// </summary>
		public CreationResult Create(string fileName)
		{
			// Every return below passes oldLogFilePath back; an empty one makes that call write
			// nothing.
			string oldLogFilePath = this.EnableNativeLogging(this._logFilePath);

			EngineState state = CreatorAccessors.SetTargetPrinter(this.Identification, this._printerName);
			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "SetTargetPrinter");
				this.EnableNativeLogging(oldLogFilePath);
				return this._result;
			}

			// Properties cannot be passed by ref, so Handle goes through a local and is written
			// back even when creation fails.
			CreatorHandle output = this.Handle;
			state = this.CreateEngine(fileName, ref output);
			this.Handle = output;

			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "CreateEngine");
				this.EnableNativeLogging(oldLogFilePath);
				return this._result;
			}

			// Attached through the handle CreateEngine produced, so it must come after that call.
			state = this.Handle.AttachCallback(this._progress);
			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "AttachCallback");
				this.EnableNativeLogging(oldLogFilePath);
				return this._result;
			}

			// Virtual: OfficeCreatorBase adds bookmark and link options after the base ones.
			ProvideOptionsToEngine();

			state = CreatorAccessors.Print(this.Identification, this.Handle);

			int result = 0;
			state = CreatorAccessors.GetCreationResult(this.Identification, this.Handle, ref result);
			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "GetCreationResult");
			}
			else
			{
				// The raw int is cast and checked with Enum.IsDefined; an undeclared value throws
				// instead of mapping to a result.
				NativeCreationResult nativeCreationResult = Validator.CheckEnumValue((NativeCreationResult)result, this.Identification);
				this._result = nativeCreationResult.NativeToManaged();

				//raise success event
				if (CreationResult.Success == this._result)
					RaiseKissEventCreationSuccess();
			}

			this.EnableNativeLogging(oldLogFilePath);
			
			return this._result;
		}

		/// <summary>
		/// Same steps as Create(string), but the engine is built from an open document object.
		/// </summary>
		public CreationResult Create(object document)
		{
			string oldLogFilePath = this.EnableNativeLogging(this._logFilePath);

			EngineState state = CreatorAccessors.SetTargetPrinter(this.Identification, this._printerName);
			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "SetTargetPrinter");
				this.EnableNativeLogging(oldLogFilePath);
				return this._result;
			}

			state = this.CreateEngine(document);

			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "CreateEngine");
				this.EnableNativeLogging(oldLogFilePath);
				return this._result;
			}

			state = this.Handle.AttachCallback(this._progress);
			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "AttachCallback");
				this.EnableNativeLogging(oldLogFilePath);
				return this._result;
			}

			ProvideOptionsToEngine();

			state = CreatorAccessors.Print(this.Identification, this.Handle);

			int result = 0;
			state = CreatorAccessors.GetCreationResult(this.Identification, this.Handle, ref result);
			if (EngineState.Success != state)
			{
				this._result = this.CheckError(state, "GetCreationResult");
			}
			else
			{
				NativeCreationResult nativeCreationResult = Validator.CheckEnumValue((NativeCreationResult)result, this.Identification);
				this._result = nativeCreationResult.NativeToManaged();

				//raise success event
				if (CreationResult.Success == this._result)
					RaiseKissEventCreationSuccess();
			}

			this.EnableNativeLogging(oldLogFilePath);

			return this._result;
		}

		/// <summary>
		/// Disposes creator object handle.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Enables native logging and returns old path to log file if specified.
		/// </summary>
		/// <remarks>
		/// It just writes a registry key to enable native logging to the particular log file.
		/// </remarks>
		public string EnableNativeLogging(string pathToLogFile)
		{
			// Stays empty when pathToLogFile is null or empty, because the registry value is then
			// neither read nor replaced.
			string oldPathToLogFile = string.Empty;

			try
			{
				// create registry key
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\WELVITOR\\PRO"))
				{
					if (key != null)
					{
						if (!string.IsNullOrEmpty(pathToLogFile))
						{
							// as string yields null when PluginLog is absent or not a string, and
							// that null is returned.
							oldPathToLogFile = key.GetValue("PluginLog") as string;
							key.SetValue("PluginLog", pathToLogFile, RegistryValueKind.String);
						}

						key.Flush();
					}
				}
			}
			catch (Exception exception)
			{
				SafeInformer.LogException(this.Identification, exception);
				// Registry errors are logged and rethrown, so Create then ends with an exception
				// rather than a CreationResult.
				throw;
			}
			return oldPathToLogFile;
		}

		/// <summary>
		/// Passes the native state through unchanged and logs the handle, option name, value and
		/// state.
		/// </summary>
		public override EngineState SetOption(NativeConstant<string> name, object value)
		{
			EngineState state = CreatorAccessors.SetOption(this.Identification, this.Handle, name.Value, value);
			SafeInformer.LogVerboseMessage(this.Identification, "SetOption( {0}, {1}, {2}) = {3}", this.Handle, name.Value, value, state);
			return state;
		}

		public override EngineState PDFCreatorLoadOptionFile(string fileName)
		{
			EngineState state = CreatorAccessors.PDFCreatorLoadOptionFile(this.Identification, this.Handle, fileName);
			SafeInformer.LogVerboseMessage(this.Identification, "PDFCreatorLoadOptionFile( {0}, {1}) = {2}", this.Handle, fileName, state);
			return state;
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
		protected virtual void Dispose(bool disposing)
		{
			// Skips disposal when Handle is null or reports IsInvalid; the disposing flag is not
			// consulted.
			if (this.Handle != null && this.Handle.IsInvalid == false)
			{
				this.Handle.Dispose();
			}
		}

		/// <summary>
		/// Converts engine state to creation result and stores the error description.
		/// </summary>
		private CreationResult CheckError(EngineState state, string methodName)
		{
			CreationResult result;

			// Only Fail and BadData get their own message; e.g. IOError from 'CreateEngine' yields
			// CreationResult.Fail with 'API: CreateEngine() - unknown result.'
			switch (state)
			{
				case EngineState.Fail:
					result = CreationResult.Fail;
					this._lastErrorDescription = string.Format(CultureInfo.InvariantCulture, "API: {0}() - failed.", methodName);
					break;
				case EngineState.BadData:
					result = CreationResult.BadData;
					this._lastErrorDescription = string.Format(CultureInfo.InvariantCulture, "API: {0}() - invalid arguments.", methodName);
					break;
				default:
					result = CreationResult.Fail;
					this._lastErrorDescription = string.Format(CultureInfo.InvariantCulture, "API: {0}() - unknown result.", methodName);
					break;
			}

			return result;
		}

		/// <summary>
		/// With no subscriber it returns 1; otherwise handlers run synchronously on the calling
		/// thread with one shared ProgressEventArgs, and 0 is returned if StopProgress is true
		/// after they finish.
		/// </summary>
		private int OnProgress(int progress, int progressMax, int statusCode, string statusText)
		{
			if (this.ProgressChanged != null)
			{
				//call subscriber to progress event
				var args = new ProgressEventArgs(progress, progressMax, statusCode, statusText);
				this.ProgressChanged(this, args);

				//if subscriber says that we should stop conversion stop it
				return args.StopProgress ? 0 : 1;
			}

			//this means that subscriber don't know anything about callback so we should just continue
			return 1;
		} // OnProgress
	} // CreatorBase class
} // Welvitor.PdfCommon.Net.Interfaces.Creator namespace
