using Welvitor.PdfCommon.Net.Constants;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Enums.Converter;
using System;

namespace Welvitor.PdfCommon.Net.Interfaces.Converter
{
    /// <summary>
    /// Describes the methods to subscribe to conversion events.
    /// </summary>
    /// <typeparam name="T">Event argument.</typeparam>
    public interface IConversionProgressEvents<T> where T : EventArgs
    {
        /// <summary>
        /// Occures when the conversion progress changes.
        /// </summary>
        event EventHandler<T> ProgressChanged;
    }

    public interface IConversionSettings
    {
        #region Public properties

        string CMapDataDir { get; set; }

        bool DetectTables { get; set; }

        TargetFormat DocumentFormat { get; set; }

        DocumentLayout DocumentLayout { get; set; }

        string DocumentPassword { get; set; }

        uint EndPage { get; set; }

        HeaderAndFooter HeaderAndFooterRecovery { get; set; }

        ImagesProcessing ImagesRecovery { get; set; }

        bool KeepCharacterSpacing { get; set; }

        LaunchViewer LaunchViewer { get; set; }

        int OcrLanguage { get; set; }

        bool PageAutorotation { get; set; }

        PageRange PageRange { get; set; }

        ProgressAppearance ProgressAppearance { get; set; }

        PromptForPassword PromptForPassword { get; set; }

        UseOcrForNseOption RecoverNse { get; set; }

        RemoveSpoolFile RemoveSpoolFile { get; set; }

        ReplaceAction ReplaceAction { get; set; }

        uint StartPage { get; set; }

        string TargetPath { get; set; }

        UseTextRecovery UseTextRecovery { get; set; }

        #endregion

        /// <summary>
        /// Sets the option directly through the native engine.
        /// </summary>
        /// <param name="name">Option to provide.</param>
        /// <param name="value">Value of the option.</param>
        void ProvideOptionToEngine(NativeConstant<string> name, object value);


        /// <summary>
        /// Sets options from properties.
        /// </summary>
        void ProvideOptionsToEngine();

        /// <summary>
        /// Resets the settings three the engine default.
        /// </summary>
        /// <returns>OK if reting is succeed.</returns>
        EngineState ResetOptions();

        /// <summary>
        /// Sets option for processing through the engine.
        /// </summary>
        /// <param name="name">The name of the option.</param>
        /// <param name="value">Option's value.</param>
        /// <returns>OK if setting is succeed.</returns>
        EngineState SetOption(NativeConstant<string> name, object value);
    }

    /// <summary>
    /// Describes methods necessary for subscription to the warning event.
    /// </summary>
    /// <typeparam name="T">Event argument.</typeparam>
    public interface IConversionWarningEvents<T> where T : EventArgs
    {
        /// <summary>
        /// Occures when warning is thrown by the engine.
        /// </summary>
        event EventHandler<T> WarningThrown;
    }
}
