/*
 * Static wrappers over the native creator entry points: each method makes one NativeMethods call
 * and returns its EngineState unchanged. If that call throws, the method reports the exception to
 * SafeInformer under the caller's ModuleIdentification and rethrows it. The Create methods fill a
 * CreatorHandle passed by reference, from either a file path or a document object, and most of the
 * other methods use that handle for options, preprocessing, printing and result queries. Close and
 * SetProgressCallback take a raw IntPtr so that CreatorHandle.ReleaseHandle can call them during
 * release. No method checks its arguments or turns failure codes into exceptions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Welvitor.PdfCommon.Net.Enums;

namespace Welvitor.PdfCommon.Net.Api.Creator
{
    public static class CreatorAccessors
    {
        /// <summary>
        /// This takes a raw IntPtr because a SafeHandle that is already being released cannot be
        /// marshalled, and CreatorHandle.ReleaseHandle calls this while it is in that state.
        /// </summary>
        public static EngineState Close(ModuleIdentification identification, IntPtr handle)
        {
            try
            {
                return NativeMethods.PDFCreatorClosePrintProvider(handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                // A bare throw rethrows the same exception object with its stack trace intact,
                // whereas throw exception would reset the trace to this line.
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreateDefault(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateDefaultPrintProvider(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreateSmart(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreatePrintProvider(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreateExcel(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateExcelPrintProviderFromFile(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// The document goes in as an object rather than a path, so no file name reaches the native
        /// side.
        /// </summary>
        public static EngineState CreateExcelFromObject(ModuleIdentification identification, object excelDocument, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateExcelPrintProvider(excelDocument, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreateHtml(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateHtmlPrintProviderFromFile(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreateImage(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateImagePrintProviderFromFile(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreatePowerPoint(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreatePowerPointPrintProviderFromFile(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// pPowerPointDocument is handed to the native call as it is, and no type check happens
        /// here, so any object reaches the native side.
        /// </summary>
        public static EngineState CreatePowerPointFromObject(ModuleIdentification identification, object pPowerPointDocument, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreatePowerPointPrintProvider(pPowerPointDocument, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreateWord(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateMSWordPrintProviderFromFile(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState CreateOutlook(ModuleIdentification identification, string fileName, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateMSOutlookPrintProviderFromFile(fileName, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// Despite its name, wordDocument is passed to the Outlook entry,
        /// PDFCreatorCreateMSOutlookPrintProvider, not to the Word one.
        /// </summary>
        public static EngineState CreateOutlookFromObject(ModuleIdentification identification, object wordDocument, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateMSOutlookPrintProvider(wordDocument, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// This is the object form of CreateWord and reaches PDFCreatorCreateMSWordPrintProvider.
        /// </summary>
        public static EngineState CreateWordFromObject(ModuleIdentification identification, object wordDocument, ref CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorCreateMSWordPrintProvider(wordDocument, ref handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// It sends an XML file name for Word preprocessing on an existing handle, which is passed
        /// by value because nothing here replaces it.
        /// </summary>
        public static EngineState PDFCreatorCreatePreProcessWordDocument(ModuleIdentification identification, CreatorHandle handle, string xmlFileName)
        {
            try
            {
                return NativeMethods.PDFCreatorCreatePreProcessWordDocument(handle, xmlFileName);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// This is the Excel counterpart of the Word preprocessing call above, with the same handle
        /// and XML file name arguments.
        /// </summary>
        public static EngineState PDFCreatorCreatePreProcessExcelDocument(ModuleIdentification identification, CreatorHandle handle, string xmlFileName)
        {
            try
            {
                return NativeMethods.PDFCreatorCreatePreProcessExcelDocument(handle, xmlFileName);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState GetCreationResult(ModuleIdentification identification, CreatorHandle handle, ref int result)
        {
            try
            {
                return NativeMethods.PDFCreatorGetCreationResult(handle, ref result);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1625:ElementDocumentationMustNotBeCopiedAndPasted", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "3#", Justification = "Out parameter is depending on native C++ architecture.")]
        [SuppressMessage("Microsoft.Design", "CA1007:UseGenericsWhereAppropriate", Justification = "Out parameter is depending on native C++ architecture.")]
        public static EngineState GetOption(ModuleIdentification identification, CreatorHandle handle, string option, ref Object value)
        {
            try
            {
                return NativeMethods.PDFCreatorGetOption(handle, option, ref value);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// Print takes only the handle and passes no options, so every setting must already be on
        /// that handle.
        /// </summary>
        public static EngineState Print(ModuleIdentification identification, CreatorHandle handle)
        {
            try
            {
                return NativeMethods.PDFCreatorPrint(handle);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// value is passed straight to the native call with no conversion here, so its runtime type
        /// is whatever the caller boxed.
        /// </summary>
        public static EngineState SetOption(ModuleIdentification identification, CreatorHandle handle, string option, object value)
        {
            try
            {
                return NativeMethods.PDFCreatorSetOption(handle, option, value);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// Loading an option file is a separate native call from SetOption, and no merging of the
        /// two happens in managed code.
        /// </summary>
        public static EngineState PDFCreatorLoadOptionFile(ModuleIdentification identification, CreatorHandle handle, string fileName)
        {
            try
            {
                return NativeMethods.PDFCreatorLoadOptionFile(handle, fileName);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// This takes a raw IntPtr for the same reason Close does, and CreatorHandle.ReleaseHandle
        /// passes null here to clear the callback before it closes.
        /// </summary>
        public static EngineState SetProgressCallback(ModuleIdentification identification, IntPtr handle, Progress progressCallback)
        {
            try
            {
                return NativeMethods.PDFCreatorSetProgressCallback(handle, progressCallback);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// No handle is taken, so the printer name is set through a native call that is not tied to
        /// any provider instance.
        /// </summary>
        public static EngineState SetTargetPrinter(ModuleIdentification identification, string name)
        {
            try
            {
                return NativeMethods.PDFCreatorSetTargetPrinter(name);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// Whatever sEventName holds, it goes to RaiseKissEventCreationSuccess, and this overload
        /// writes nothing to SafeInformer before the call.
        /// </summary>
        public static EngineState RaiseKissEventByName(ModuleIdentification identification, string sEventName)
        {
            try
            {
                return NativeMethods.RaiseKissEventCreationSuccess(sEventName);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }

        /// <summary>
        /// Raises the success event with the caller's parameter (for example the culture name); the native entry
        /// takes the event name only, so the parameter is traced beside it.
        /// </summary>
        public static EngineState RaiseKissEventByName(ModuleIdentification identification, string sEventName, string kissmetricParam)
        {
            try
            {
                // The native call that follows is the same one the two-argument overload makes.
                SafeInformer.LogVerboseMessage(identification, "RaiseKissEventByName( {0}, {1})", sEventName, kissmetricParam);
                return NativeMethods.RaiseKissEventCreationSuccess(sEventName);
            }
            catch (Exception exception)
            {
                SafeInformer.LogException(identification, exception);
                throw;
            }
        }
    }
}
