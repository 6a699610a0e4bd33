// Stand-in for NetOffice.WordApi (the wrappers of Word's objects the add-in uses) and for Word itself (OfficeModel.Word).
// A Word document is a text file (see OfficeModel.TextDocument in Clipboard.cs for the property header lines). Word adds
// page setups: a header line "#page: <spec>" gives the page of the first section, and every body line "#page: <spec>"
// starts a new section (a section break) with that page. <spec> is "A3", "A4", "A5", "Letter", "Legal" or
// "<width>x<height>[mm|cm|in|pt]" (mm when no unit; a custom size), optionally followed by "portrait" or "landscape".
// A line whose spec does not read is plain text. Without a "#page:" header the first section is A4 portrait.
// A print starts each section on a page of its own size (section-break lines are not printed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi.Enums
{
    public enum WdAlertLevel { wdAlertsAll = -1, wdAlertsMessageBox = -2, wdAlertsNone = 0 }

    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatText = 2, wdFormatDocumentDefault = 16 }

    public enum WdPaperSize { wdPaperLetter = 2, wdPaperLegal = 4, wdPaperA3 = 6, wdPaperA4 = 7, wdPaperA5 = 9, wdPaperCustom = 41 }

    public enum WdOrientation { wdOrientPortrait = 0, wdOrientLandscape = 1 }
}

namespace NetOffice.WordApi.Events
{
    internal static class NamespaceMarker { }
}

namespace NetOffice.WordApi.Tools
{
    internal static class NamespaceMarker { }
}

namespace NetOffice.WordApi
{
    public delegate void Application_WindowSelectionChangeEventHandler(Selection Sel);

    public class Application : COMObject
    {
        /// <summary>
        /// Starts a new, hidden Word.
        /// </summary>
        public Application() : base(null, new OfficeModel.Word.Application("16.0") { Visible = false }) { }

        public Application(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.Application Model => (OfficeModel.Word.Application)UnderlyingObject;

        public string Version => Model.Version;

        /// <summary>Null when no document is open.</summary>
        public Document ActiveDocument => Model.ActiveDocument == null ? null : new Document(this, Model.ActiveDocument);

        public Documents Documents => new Documents(this, Model.Documents);

        /// <summary>The selection of the active document; null when no document is open.</summary>
        public Selection Selection => Model.Selection == null ? null : new Selection(this, Model.Selection);

        public WdAlertLevel DisplayAlerts { get => Model.DisplayAlerts; set => Model.DisplayAlerts = value; }

        public bool Visible { get => Model.Visible; set => Model.Visible = value; }

        public Template NormalTemplate => new Template(this, Model.NormalTemplate);

        public Templates Templates => new Templates(this, Model.Templates);

        public object CustomizationContext { set => Model.CustomizationContext = value is COMObject wrapper ? wrapper.UnderlyingObject : value; }

        public NetOffice.OfficeApi.CommandBars CommandBars => new NetOffice.OfficeApi.CommandBars(this, Model.CommandBars);

        public void Quit(object SaveChanges) => Model.Quit(SaveOption.IsSave(SaveChanges));

        public float PointsToInches(float Points) => Model.PointsToInches(Points);

        public float PointsToMillimeters(float Points) => Model.PointsToMillimeters(Points);

        public event Application_WindowSelectionChangeEventHandler WindowSelectionChangeEvent
        {
            add
            {
                var model = Model;
                model.WindowSelectionChange += value;
                BindEvent(() => model.WindowSelectionChange -= value);
            }
            remove { Model.WindowSelectionChange -= value; }
        }
    }

    public class Documents : COMObject
    {
        public Documents(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.Documents Model => (OfficeModel.Word.Documents)UnderlyingObject;

        public Document Add() => new Document(this, Model.Add());

        public Document OpenNoRepairDialog(object FileName) => new Document(this, Model.Open(Convert.ToString(FileName)));
    }

    public class _Document : COMObject
    {
        public _Document(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public Application Application => new Application(this, ((OfficeModel.Word.Document)UnderlyingObject).Application);
    }

    public class Document : _Document
    {
        public Document(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.Document Model => (OfficeModel.Word.Document)UnderlyingObject;

        public string Path => Model.Path;

        public bool Saved => Model.Saved;

        public string Name => Model.Name;

        public string FullName => Model.FullName;

        public void SaveAs(object FileName) => Model.SaveAs(Convert.ToString(FileName));

        /// <summary>The file is the document's text whatever the format asked for.</summary>
        public void SaveAs(object FileName, object FileFormat) => Model.SaveAs(Convert.ToString(FileName));

        public void Select() => Model.Select();

        public void Close(object SaveChanges) => Model.Close(SaveOption.IsSave(SaveChanges));

        public Sections Sections => new Sections(this, Model.Sections);

        public object BuiltInDocumentProperties => new NetOffice.OfficeApi.DocumentProperties(this, Model.BuiltInDocumentProperties);
    }

    public class Selection : COMObject
    {
        public Selection(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.Selection Model => (OfficeModel.Word.Selection)UnderlyingObject;

        public int Start => Model.Start;

        public int End => Model.End;

        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this, Model.ParagraphFormat);

        public void Copy() => Model.Copy();

        public void Paste() => Model.Paste();
    }

    public class ParagraphFormat : COMObject
    {
        public ParagraphFormat(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.ParagraphFormat Model => (OfficeModel.Word.ParagraphFormat)UnderlyingObject;

        public float LineSpacing { get => Model.LineSpacing; set => Model.LineSpacing = value; }

        public float LineUnitBefore { get => Model.LineUnitBefore; set => Model.LineUnitBefore = value; }

        public float LineUnitAfter { get => Model.LineUnitAfter; set => Model.LineUnitAfter = value; }
    }

    public class Sections : COMObject
    {
        public Sections(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.Sections Model => (OfficeModel.Word.Sections)UnderlyingObject;

        public int Count => Model.Items.Count;

        /// <summary>1-based.</summary>
        public Section this[int index] => new Section(this, Model.Items[index - 1]);
    }

    public class Section : COMObject
    {
        public Section(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public PageSetup PageSetup => new PageSetup(this, ((OfficeModel.Word.Section)UnderlyingObject).PageSetup);
    }

    public class PageSetup : COMObject
    {
        public PageSetup(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.PageSetup Model => (OfficeModel.Word.PageSetup)UnderlyingObject;

        public WdPaperSize PaperSize => Model.PaperSize;

        public WdOrientation Orientation => Model.Orientation;

        public float PageWidth => Model.PageWidth;

        public float PageHeight => Model.PageHeight;
    }

    public class Template : COMObject
    {
        public Template(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Word.Template Model => (OfficeModel.Word.Template)UnderlyingObject;

        public string Name => Model.Name;

        public bool Saved { get => Model.Saved; set => Model.Saved = value; }
    }

    public class Templates : COMObject, IEnumerable<Template>
    {
        public Templates(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private List<OfficeModel.Word.Template> Model => (List<OfficeModel.Word.Template>)UnderlyingObject;

        public int Count => Model.Count;

        public IEnumerator<Template> GetEnumerator() => Model.Select(t => new Template(this, t)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal static class SaveOption
    {
        /// <summary>
        /// A SaveChanges argument: true or wdSaveChanges (-1) saves; false, wdDoNotSaveChanges (0), a prompt (-2, no one to
        /// ask) or a missing argument do not.
        /// </summary>
        internal static bool IsSave(object saveChanges)
        {
            if (saveChanges is bool save)
                return save;
            return saveChanges is IConvertible && !(saveChanges is string) && Convert.ToInt32(saveChanges) == -1;
        }
    }
}

namespace OfficeModel.Word
{
    /// <summary>
    /// Word: its documents (the last opened, added or activated one is active), templates and command bars.
    /// </summary>
    public class Application
    {
        private int untitledCount;

        public Application(string version)
        {
            Version = version;
            Documents = new Documents(this);
            int major;
            int.TryParse(version.Split('.')[0], out major);
            NormalTemplate = new Template(major > 0 && major < 12 ? "Normal.dot" : "Normal.dotm");
            Templates.Add(NormalTemplate);
        }

        public string Version { get; }

        public bool Visible { get; set; } = true;

        public NetOffice.WordApi.Enums.WdAlertLevel DisplayAlerts { get; set; } = NetOffice.WordApi.Enums.WdAlertLevel.wdAlertsAll;

        public Documents Documents { get; }

        public Document ActiveDocument { get; private set; }

        /// <summary>The selection in the active document; null when no document is open.</summary>
        public Selection Selection => ActiveDocument?.Selection;

        public Template NormalTemplate { get; }

        public List<Template> Templates { get; } = new List<Template>();

        /// <summary>Where command bar changes are kept (a template or a document).</summary>
        public object CustomizationContext { get; set; }

        public CommandBars CommandBars { get; } = new CommandBars("Menu Bar", "Text");

        /// <summary>False once Quit was called.</summary>
        public bool Running { get; private set; } = true;

        public event NetOffice.WordApi.Application_WindowSelectionChangeEventHandler WindowSelectionChange;

        /// <summary>Opens a text file as a document (host-facing; same as Documents.Open).</summary>
        public Document Open(string path) => Documents.Open(path);

        /// <summary>Makes an open document the active one.</summary>
        public void Activate(Document document)
        {
            if (!Documents.Items.Contains(document))
                throw new ArgumentException("The document is not open in this Word.");
            ActiveDocument = document;
        }

        /// <summary>Activates the document, selects the characters start..end of its text and raises WindowSelectionChange.</summary>
        public void Select(Document document, int start, int end)
        {
            Activate(document);
            document.Selection.SetRange(start, end);
            RaiseWindowSelectionChange();
        }

        /// <summary>Selects the first occurrence of the text in the document, as Select does; false when it does not occur.</summary>
        public bool SelectText(Document document, string text)
        {
            int index = string.IsNullOrEmpty(text) ? -1 : document.Text.IndexOf(text, StringComparison.Ordinal);
            if (index < 0)
                return false;
            Select(document, index, index + text.Length);
            return true;
        }

        /// <summary>Raises WindowSelectionChange with the active document's selection (nothing when no document is open).</summary>
        public void RaiseWindowSelectionChange()
        {
            if (ActiveDocument != null)
                WindowSelectionChange?.Invoke(new NetOffice.WordApi.Selection(null, ActiveDocument.Selection));
        }

        /// <summary>Closes every document (saving those that have a file when saveChanges is set) and ends Word.</summary>
        public void Quit(bool saveChanges)
        {
            foreach (var document in Documents.Items.ToList())
                document.Close(saveChanges && document.Path.Length > 0);
            Running = false;
        }

        public float PointsToInches(float points) => points / 72f;

        public float PointsToMillimeters(float points) => points * 25.4f / 72f;

        internal string NextUntitledName() => "Document" + ++untitledCount;

        internal void Closed(Document document)
        {
            Documents.Items.Remove(document);
            if (ActiveDocument == document)
                ActiveDocument = Documents.Items.LastOrDefault();
        }

        internal void CheckRunning()
        {
            if (!Running)
                throw new InvalidOperationException("Word has quit.");
        }
    }

    public class Documents
    {
        private readonly Application application;

        public Documents(Application application)
        {
            this.application = application;
        }

        public List<Document> Items { get; } = new List<Document>();

        /// <summary>A new, empty document that was never saved.</summary>
        public Document Add()
        {
            application.CheckRunning();
            return new Document(application, null, "");
        }

        /// <summary>Opens a text file; a file that is open already is only activated.</summary>
        public Document Open(string path)
        {
            application.CheckRunning();
            var fullName = System.IO.Path.GetFullPath(path);
            var open = Items.FirstOrDefault(d => string.Equals(d.FullName, fullName, StringComparison.Ordinal));
            if (open != null)
            {
                application.Activate(open);
                return open;
            }
            return new Document(application, fullName, System.IO.File.ReadAllText(fullName));
        }
    }

    /// <summary>
    /// A Word document: the text of its file (without the header lines), its selection and paragraph format, and its
    /// sections as the "#page:" lines give them.
    /// </summary>
    public class Document : TextDocument
    {
        private string pageHeader;

        /// <summary>
        /// A document of the application, with the text of a file (header lines included); fullName is null for a
        /// document that was never saved. The document is added to the application's documents and becomes active.
        /// </summary>
        public Document(Application application, string fullName, string text)
            : base(fullName, fullName == null ? (application ?? throw new ArgumentNullException(nameof(application))).NextUntitledName() : null, text)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Selection = new Selection(this);
            application.Documents.Items.Add(this);
            application.Activate(this);
        }

        public Application Application { get; }

        /// <summary>The text after the header lines.</summary>
        public string Text => Body;

        public Selection Selection { get; }

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        /// <summary>The sections as the text gives them now.</summary>
        public Sections Sections
        {
            get
            {
                var sections = new Sections();
                sections.Items.Add(new Section(pageHeader == null ? PageSetup.Default : PageSetup.Parse(pageHeader)));
                foreach (var line in Lines(Body))
                {
                    var page = PageSetup.FromLine(line);
                    if (page != null)
                        sections.Items.Add(new Section(page));
                }
                return sections;
            }
        }

        /// <summary>Selects the whole text (and activates the document).</summary>
        public void Select() => Application.Select(this, 0, Body.Length);

        /// <summary>Closes the document, saving it first when saveChanges is set.</summary>
        public void Close(bool saveChanges)
        {
            if (saveChanges)
                Save();
            Application.Closed(this);
        }

        /// <summary>Replaces the characters start..end of the text.</summary>
        internal void Replace(int start, int end, string text)
        {
            Body = Body.Substring(0, start) + text + Body.Substring(end);
            Saved = false;
        }

        protected override bool ReadProgramHeader(string key, string value)
        {
            if (key != "page" || PageSetup.Parse(value) == null)
                return false;
            pageHeader = value;
            return true;
        }

        protected override IEnumerable<string> ProgramHeaderLines()
        {
            if (pageHeader != null)
                yield return "#page: " + pageHeader;
        }

        /// <summary>
        /// The text, each section headed by the printer command "ESC page W H" (its paper size in whole points) in place of
        /// its section-break line.
        /// </summary>
        protected override string PrintableText(int what) =>
            PageCommand(Sections.Items[0].PageSetup) + string.Concat(Lines(Body).Select(line => PageSetup.FromLine(line) is PageSetup page ? PageCommand(page) : line));

        private static string PageCommand(PageSetup page) => string.Format(CultureInfo.InvariantCulture, "\x1bpage {0:0} {1:0}\n", page.PageWidth, page.PageHeight);
    }

    /// <summary>
    /// The selected characters Start..End of a document's text.
    /// </summary>
    public class Selection
    {
        public Selection(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public int Start { get; private set; }

        public int End { get; private set; }

        public string Text => Document.Text.Substring(Start, End - Start);

        public ParagraphFormat ParagraphFormat => Document.ParagraphFormat;

        /// <summary>Selects start..end, kept inside the text.</summary>
        public void SetRange(int start, int end)
        {
            int length = Document.Text.Length;
            Start = Math.Max(0, Math.Min(start, length));
            End = Math.Max(Start, Math.Min(end, length));
        }

        /// <summary>Puts the selected text on the clipboard; there must be some.</summary>
        public void Copy()
        {
            if (Start == End)
                throw new InvalidOperationException("This method or property is not available because no text is selected.");
            Clipboard.Text = Text;
        }

        /// <summary>Replaces the selection by the clipboard's text and places the insertion point after it.</summary>
        public void Paste()
        {
            var text = Clipboard.Text;
            if (text == null)
                throw new InvalidOperationException("The clipboard is empty.");
            Document.Replace(Start, End, text);
            Start = End = Start + text.Length;
        }
    }

    /// <summary>
    /// The paragraph format of a document's text (one for the whole text; not kept in the file).
    /// </summary>
    public class ParagraphFormat
    {
        public float LineSpacing { get; set; } = 12f;
        public float LineUnitBefore { get; set; }
        public float LineUnitAfter { get; set; }
    }

    public class Sections
    {
        public List<Section> Items { get; } = new List<Section>();
    }

    public class Section
    {
        public Section(PageSetup pageSetup)
        {
            PageSetup = pageSetup;
        }

        public PageSetup PageSetup { get; }
    }

    /// <summary>
    /// A page: paper, orientation and the size in points as laid out (PageWidth is the width in that orientation).
    /// </summary>
    public class PageSetup
    {
        private static readonly Regex Spec = new Regex(
            @"^\s*(?:(?<name>A3|A4|A5|Letter|Legal)|(?<w>\d+(?:\.\d+)?)\s*x\s*(?<h>\d+(?:\.\d+)?)\s*(?<unit>mm|cm|in|pt)?)\s*(?<orientation>portrait|landscape)?\s*$",
            RegexOptions.IgnoreCase);
        private static readonly Regex PageLine = new Regex(@"^#\s*page\s*:(.*)$", RegexOptions.IgnoreCase);

        public PageSetup(NetOffice.WordApi.Enums.WdPaperSize paperSize, NetOffice.WordApi.Enums.WdOrientation orientation, float pageWidth, float pageHeight)
        {
            PaperSize = paperSize;
            Orientation = orientation;
            PageWidth = pageWidth;
            PageHeight = pageHeight;
        }

        public static PageSetup Default => Parse("A4");

        public NetOffice.WordApi.Enums.WdPaperSize PaperSize { get; }
        public NetOffice.WordApi.Enums.WdOrientation Orientation { get; }
        public float PageWidth { get; }
        public float PageHeight { get; }

        /// <summary>Reads a page spec ("A4", "Letter landscape", "200x300mm", "8.5x14in portrait"); null when it does not read.</summary>
        public static PageSetup Parse(string spec)
        {
            var match = Spec.Match(spec ?? "");
            if (!match.Success)
                return null;
            NetOffice.WordApi.Enums.WdPaperSize paper;
            float width, height;
            if (match.Groups["name"].Success)
            {
                switch (match.Groups["name"].Value.ToUpperInvariant())
                {
                    case "A3": paper = NetOffice.WordApi.Enums.WdPaperSize.wdPaperA3; width = Millimeters(297); height = Millimeters(420); break;
                    case "A5": paper = NetOffice.WordApi.Enums.WdPaperSize.wdPaperA5; width = Millimeters(148); height = Millimeters(210); break;
                    case "LETTER": paper = NetOffice.WordApi.Enums.WdPaperSize.wdPaperLetter; width = 612; height = 792; break;
                    case "LEGAL": paper = NetOffice.WordApi.Enums.WdPaperSize.wdPaperLegal; width = 612; height = 1008; break;
                    default: paper = NetOffice.WordApi.Enums.WdPaperSize.wdPaperA4; width = Millimeters(210); height = Millimeters(297); break;
                }
            }
            else
            {
                float factor;
                switch (match.Groups["unit"].Value.ToLowerInvariant())
                {
                    case "cm": factor = 720f / 25.4f; break;
                    case "in": factor = 72f; break;
                    case "pt": factor = 1f; break;
                    default: factor = 72f / 25.4f; break;
                }
                paper = NetOffice.WordApi.Enums.WdPaperSize.wdPaperCustom;
                width = float.Parse(match.Groups["w"].Value, CultureInfo.InvariantCulture) * factor;
                height = float.Parse(match.Groups["h"].Value, CultureInfo.InvariantCulture) * factor;
                if (width <= 0 || height <= 0)
                    return null;
            }
            var orientationWord = match.Groups["orientation"].Value.ToLowerInvariant();
            bool landscape = orientationWord.Length > 0 ? orientationWord == "landscape" : width > height;
            float shortSide = Math.Min(width, height), longSide = Math.Max(width, height);
            if (orientationWord.Length > 0 || match.Groups["name"].Success)
            {
                width = landscape ? longSide : shortSide;
                height = landscape ? shortSide : longSide;
            }
            return new PageSetup(paper, landscape ? NetOffice.WordApi.Enums.WdOrientation.wdOrientLandscape : NetOffice.WordApi.Enums.WdOrientation.wdOrientPortrait, width, height);
        }

        /// <summary>The page of a body line "#page: spec" (a section break); null for any other line.</summary>
        public static PageSetup FromLine(string line)
        {
            var match = PageLine.Match(line.TrimEnd('\r', '\n'));
            return match.Success ? Parse(match.Groups[1].Value) : null;
        }

        private static float Millimeters(float mm) => mm * 72f / 25.4f;
    }

    public class Template
    {
        public Template(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Saved { get; set; } = true;
    }
}
