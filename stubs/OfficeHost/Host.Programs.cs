// Stand-in for the Office programs' side of an add-in (see Host.cs): what each program adds to the host — creating the
// program, opening files, the window a ribbon control is in, the command bars, selections and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OfficeHost
{
    public partial class Host
    {
        public OfficeModel.Word.Application Word => Model as OfficeModel.Word.Application;

        public OfficeModel.Excel.Application Excel => Model as OfficeModel.Excel.Application;

        public OfficeModel.PowerPoint.Application PowerPoint => Model as OfficeModel.PowerPoint.Application;

        /// <summary>The program.</summary>
        private object CreateModel()
        {
            switch (Program)
            {
                case "word":
                    return new OfficeModel.Word.Application(Version);
                case "excel":
                    return new OfficeModel.Excel.Application(Version);
                case "powerpoint":
                    return new OfficeModel.PowerPoint.Application(Version);
                default:
                    return new OfficeModel.Outlook.Application(Version);
            }
        }

        /// <summary>
        /// Opens the files as the program does when started with them: documents (the last is active); Outlook: see
        /// OpenOutlook.
        /// </summary>
        public void Open(params string[] paths)
        {
            if (paths.Length == 0)
                return;
            if (Outlook != null)
            {
                OpenOutlook(paths);
                return;
            }
            foreach (var path in paths)
            {
                if (!File.Exists(path))
                    throw new HostException("no file " + path);
                Say("open {0}", path);
                if (Word != null)
                    Word.Open(path);
                else if (Excel != null)
                    Excel.Open(path);
                else
                    PowerPoint.Open(path);
            }
        }

        /// <summary>The active window's object a ribbon control is in (the active document; Outlook: inspector or explorer).</summary>
        private object WindowContext()
        {
            if (Word != null)
                return Word.ActiveDocument;
            if (Excel != null)
                return Excel.ActiveWorkbook;
            if (PowerPoint != null)
                return PowerPoint.ActivePresentation;
            return OutlookWindow();
        }

        /// <summary>The object a context menu of the ribbon XML is opened on.</summary>
        private object ContextMenuContext(string idMso)
        {
            return Outlook != null ? OutlookContextMenuContext(idMso) : WindowContext();
        }

        /// <summary>Whether the user can open that context menu of the ribbon XML now.</summary>
        private bool CanOpenContextMenu(string idMso) => Outlook == null || CanOpenOutlookContextMenu(idMso);

        /// <summary>
        /// Every command bar the user sees, with the window it is in (Outlook: the context menu shown, the focused
        /// window's bars, then the other windows').
        /// </summary>
        private IEnumerable<(string Window, OfficeModel.CommandBar Bar)> Bars()
        {
            if (Word != null)
                return Word.CommandBars.Bars.Select(b => ("Word", b));
            if (Excel != null)
                return Excel.CommandBars.Bars.Select(b => ("Excel", b));
            if (PowerPoint != null)
                return PowerPoint.CommandBars.Bars.Select(b => ("PowerPoint", b));
            return OutlookBars();
        }

        /// <summary>
        /// Word: selects the first occurrence of the text in the active document (WindowSelectionChange is raised);
        /// Outlook: in the editor of the open inspector.
        /// </summary>
        public bool SelectText(string text)
        {
            return Step("select text", () =>
            {
                if (Outlook != null)
                    return SelectOutlookText(text);
                if (Word == null)
                    throw new HostException("select text: Word or Outlook only");
                var document = Word.ActiveDocument ?? throw new HostException("no document is open");
                if (!Word.SelectText(document, text))
                    throw new HostException("'" + text + "' is not in " + document.Name);
                Say("selected '{0}' in {1}", text, document.Name);
                return true;
            });
        }

        /// <summary>
        /// Word, Excel, PowerPoint: a new document holding the text, never saved and named as the program names one
        /// (Document1, Book1, Presentation1), becomes the active one.
        /// </summary>
        public bool New(string text)
        {
            return Step("new document", () =>
            {
                OfficeModel.TextDocument document = Word != null ? new OfficeModel.Word.Document(Word, null, text)
                    : Excel != null ? new OfficeModel.Excel.Workbook(Excel, null, text)
                    : PowerPoint != null ? (OfficeModel.TextDocument)new OfficeModel.PowerPoint.Presentation(PowerPoint, null, text)
                    : throw new HostException("new: Word, Excel or PowerPoint only");
                Say("new {0}", document.Name);
                return true;
            });
        }

        /// <summary>Excel: selects these sheets of the active workbook; the first becomes the active sheet.</summary>
        public bool SelectSheets(params string[] names)
        {
            return Step("select sheets", () =>
            {
                var workbook = Excel?.ActiveWorkbook ?? throw new HostException("select sheets: no Excel workbook is open");
                try { workbook.SelectSheets(names); }
                catch (ArgumentException e) { throw new HostException(e.Message); }
                Say("selected sheets {0} of {1}", string.Join(", ", names), workbook.Name);
                return true;
            });
        }
    }
}
