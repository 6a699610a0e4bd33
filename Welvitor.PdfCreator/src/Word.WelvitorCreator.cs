/*
 * Creates PDFs from Word documents on top of OfficeCreatorBase: the engine comes from a file name
 * or an open document, and options go out as base options, then common Office options, then up to
 * nine bookmark level styles. The object overload keeps the engine handle in Handle, which
 * PDFCreatorCreatePreProcessWordDocument passes on with Identification to write the pre-process
 * XML.
 */
using Welvitor.PdfCommon.Net.Api.Creator;
using Welvitor.PdfCommon.Net.Constants.Creator.Preprocessing;
using Welvitor.PdfCommon.Net.Enums;
using Welvitor.PdfCommon.Net.Interfaces.Creator;

namespace Welvitor.PdfCreator.Word
{
    public class LanviTiaWordCreator : OfficeCreatorBase, IWordSettings
    {
        public LanviTiaWordCreator(string logFilePath = null) : base(logFilePath)
        {
        }

        /// <summary>
        /// Nine levels, each a reference that may stay null; the Style of a level reaches the
        /// engine only when that level is non-null.
        /// </summary>
        public BookmarkLevel BookmarkLevel1 { get; set; }
        public BookmarkLevel BookmarkLevel2 { get; set; }
        public BookmarkLevel BookmarkLevel3 { get; set; }
        public BookmarkLevel BookmarkLevel4 { get; set; }
        public BookmarkLevel BookmarkLevel5 { get; set; }
        public BookmarkLevel BookmarkLevel6 { get; set; }
        public BookmarkLevel BookmarkLevel7 { get; set; }
        public BookmarkLevel BookmarkLevel8 { get; set; }
        public BookmarkLevel BookmarkLevel9 { get; set; }

        public override void ProvideOptionsToEngine()
        {
            base.ProvideOptionsToEngine();

            // Common office options follow the base options.
            ProvideCommonOfficeOptions();
            ProvideWordOptions();
        }

        /// <summary>
        /// Sends the style of each bookmark level that is set; unset levels keep the engine's default.
        /// </summary>
        public void ProvideWordOptions()
        {
            // levels and names are parallel arrays: index i holds BookmarkLevel(i+1) and its
            // WordOptions key, so both must keep the same order and length. For example, with only
            // BookmarkLevel2 set, i = 1 is the one pass that calls ProvideOptionToEngine, with
            // WordOptions.BookmarkLevel2 and BookmarkLevel2.Style.
            BookmarkLevel[] levels = { BookmarkLevel1, BookmarkLevel2, BookmarkLevel3, BookmarkLevel4, BookmarkLevel5, BookmarkLevel6, BookmarkLevel7, BookmarkLevel8, BookmarkLevel9 };
            var names = new[] { WordOptions.BookmarkLevel1, WordOptions.BookmarkLevel2, WordOptions.BookmarkLevel3, WordOptions.BookmarkLevel4, WordOptions.BookmarkLevel5, WordOptions.BookmarkLevel6, WordOptions.BookmarkLevel7, WordOptions.BookmarkLevel8, WordOptions.BookmarkLevel9 };
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i] != null)
                    ProvideOptionToEngine(names[i], levels[i].Style);
            }
        }

        /// <summary>
        /// Writes the pre-process XML of the document this creator was made for.
        /// </summary>
        public EngineState PDFCreatorCreatePreProcessWordDocument(string xmlFileName)
        {
            return CreatorAccessors.PDFCreatorCreatePreProcessWordDocument(Identification, Handle, xmlFileName);
        }

        protected override EngineState CreateEngine(string fileName, ref CreatorHandle handle)
        {
            return CreatorAccessors.CreateWord(Identification, fileName, ref handle);
        }

        protected override EngineState RaiseKissEventCreationSuccess()
        {
            return CreatorAccessors.RaiseKissEventByName(Identification, "ProWordAddinPDFCreated", KissmetricParam);
        }

        /// <summary>
        /// Creates the engine for an open Word document and keeps its handle.
        /// </summary>
        public override EngineState CreateEngine(object wordDocument)
        {
            // Handle goes through a local because a property cannot be a ref argument; the value
            // written back by CreateWordFromObject replaces Handle whatever state is returned.
            var handle = Handle;
            var state = CreatorAccessors.CreateWordFromObject(Identification, wordDocument, ref handle);
            Handle = handle;
            return state;
        }
    }
}
