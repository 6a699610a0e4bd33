/*
 * Picks a PDF creator from the add-in manager's runtime type: Word, Excel, PowerPoint and Outlook
 * managers each get their own creator, and any other manager gets the general one.
 */
using Welvitor.PdfCommon.Net.Interfaces.Creator;
using Welvitor.PdfCreator.Excel;
using Welvitor.PdfCreator.Outlook;
using Welvitor.PdfCreator.PowerPoint;
using Welvitor.PdfCreator.Smart;
using Welvitor.PdfCreator.Word;
using Welvitor.OfficeAddin.Net.AddinManager;

namespace Welvitor.OfficeAddin.Net.Utils
{
    public class PDFCreatorFactory
    {
        /// <summary>
        /// Checks run in order and the first match wins. A subclass matches its base manager's
        /// branch, and a null manager matches none, so it gets the general creator.
        /// </summary>
        public static OfficeCreatorBase MakePDFCreator(AddinManagerBase addinManager)
        {
            if (addinManager is AddinManagerWord)
            {
                return new LanviTiaWordCreator();
            }
            else if (addinManager is AddinManagerExcel)
            {
                return new LanviTiaExcelCreator();
            }
            else if (addinManager is AddinManagerPowerPoint)
            {
                return new LanviTiaPowerPointCreator();
            }
            else if (addinManager is AddinManagerOutlook)
            {
                return new LanviTiaOutlookCreator();
            }
            else return new LanviTiaSmartCreator();
        }
    }
}
