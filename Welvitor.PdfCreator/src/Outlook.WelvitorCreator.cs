/*
 * Builds the Outlook variant of the office creator: it passes base, common office and Outlook
 * options to the engine, tries to start Outlook through COM, then creates the Outlook engine
 * through CreatorAccessors and raises a named event on success.
 */
using System;
using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.PdfCreator.Outlook
{
    public class LanviTiaOutlookCreator : OfficeCreatorBase
    {
        public LanviTiaOutlookCreator(string logFilePath = null) : base(logFilePath)
        {
        }

        public override void ProvideOptionsToEngine()
        {
            base.ProvideOptionsToEngine();

            ProvideCommonOfficeOptions();
            ProvideOutlookOptions();
        }

        public void ProvideOutlookOptions()
        {
        }

        protected override EngineState CreateEngine(string fileName, ref CreatorHandle handle)
        {
            try
            {
                // Passing false makes GetTypeFromProgID return null instead of throwing when the
                // ProgID is not registered.
                var officeType = Type.GetTypeFromProgID("Outlook.Application", false);
                // The instance is not kept, and any exception is swallowed, so engine creation
                // below runs whether or not Outlook started.
                if (officeType != null)
                    Activator.CreateInstance(officeType);
            }
            catch (Exception)
            {
            }

            // The accessor fills handle, which is passed by ref.
            return CreatorAccessors.CreateOutlook(Identification, fileName, ref handle);
        }

        protected override EngineState RaiseKissEventCreationSuccess()
        {
            return CreatorAccessors.RaiseKissEventByName(Identification, "ProOutlookAddinPDFCreated", KissmetricParam);
        }

        /// <summary>
        /// The object overload is never supported here: it clears Handle and reports
        /// BadData (one of the passed arguments was bad).
        /// </summary>
        public override EngineState CreateEngine(object wordDocument)
        {
            Handle = null;
            return EngineState.BadData;
        }
    }
}
