// Stand-in for NetOffice.ExcelApi (the wrappers of Excel's objects the add-in uses) and for Excel itself (OfficeModel.Excel).
// A workbook is a text file (see OfficeModel.TextDocument in Clipboard.cs for the property header lines) holding sheets:
// a body line "#sheet: Name" starts a sheet of that name; text before the first such line is the sheet "Sheet1" (left out
// when it is blank and a "#sheet:" line follows); a file without "#sheet:" lines is the one sheet "Sheet1".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NetOffice.ExcelApi.Enums
{
    internal static class NamespaceMarker { }
}

namespace NetOffice.ExcelApi
{
    public class _Application : COMObject
    {
        public _Application(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Excel.Application Model => (OfficeModel.Excel.Application)UnderlyingObject;

        public string Version => Model.Version;

        /// <summary>Null when no workbook is open.</summary>
        public Workbook ActiveWorkbook => Model.ActiveWorkbook == null ? null : new Workbook(this, Model.ActiveWorkbook);

        public NetOffice.OfficeApi.CommandBars CommandBars => new NetOffice.OfficeApi.CommandBars(this, Model.CommandBars);
    }

    public class Application : _Application
    {
        /// <summary>
        /// Starts a new, hidden Excel.
        /// </summary>
        public Application() : base(null, new OfficeModel.Excel.Application("16.0") { Visible = false }) { }

        public Application(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
    }

    public class Workbook : COMObject
    {
        public Workbook(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.Excel.Workbook Model => (OfficeModel.Excel.Workbook)UnderlyingObject;

        public string Path => Model.Path;

        public bool Saved => Model.Saved;

        public string Name => Model.Name;

        public string FullName => Model.FullName;

        public void SaveAs(object Filename) => Model.SaveAs(Convert.ToString(Filename));

        public void Save() => Model.Save();

        public object BuiltInDocumentProperties => new NetOffice.OfficeApi.DocumentProperties(this, Model.BuiltInDocumentProperties);
    }
}

namespace OfficeModel.Excel
{
    /// <summary>
    /// Excel: its workbooks (the last opened, added or activated one is active) and command bars.
    /// </summary>
    public class Application
    {
        private int untitledCount;

        public Application(string version)
        {
            Version = version;
            Workbooks = new Workbooks(this);
        }

        public string Version { get; }

        public bool Visible { get; set; } = true;

        public Workbooks Workbooks { get; }

        public Workbook ActiveWorkbook { get; private set; }

        public CommandBars CommandBars { get; } = new CommandBars("Worksheet Menu Bar");

        /// <summary>Opens a text file as a workbook (host-facing; same as Workbooks.Open).</summary>
        public Workbook Open(string path) => Workbooks.Open(path);

        /// <summary>Makes an open workbook the active one.</summary>
        public void Activate(Workbook workbook)
        {
            if (!Workbooks.Items.Contains(workbook))
                throw new ArgumentException("The workbook is not open in this Excel.");
            ActiveWorkbook = workbook;
        }

        internal string NextUntitledName() => "Book" + ++untitledCount;
    }

    public class Workbooks
    {
        private readonly Application application;

        public Workbooks(Application application)
        {
            this.application = application;
        }

        public List<Workbook> Items { get; } = new List<Workbook>();

        /// <summary>A new workbook with one empty sheet, never saved.</summary>
        public Workbook Add() => new Workbook(application, null, "");

        /// <summary>Opens a text file; a file that is open already is only activated.</summary>
        public Workbook Open(string path)
        {
            var fullName = System.IO.Path.GetFullPath(path);
            var open = Items.FirstOrDefault(w => string.Equals(w.FullName, fullName, StringComparison.Ordinal));
            if (open != null)
            {
                application.Activate(open);
                return open;
            }
            return new Workbook(application, fullName, System.IO.File.ReadAllText(fullName));
        }
    }

    /// <summary>
    /// A workbook: its sheets, the active sheet and the selected sheets (the active one alone at first).
    /// </summary>
    public class Workbook : TextDocument
    {
        private static readonly Regex SheetLine = new Regex(@"^#\s*sheet\s*:\s*(.*?)\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// A workbook of the application, with the text of a file (header lines included); fullName is null for a
        /// workbook that was never saved. The workbook is added to the application's workbooks and becomes active.
        /// </summary>
        public Workbook(Application application, string fullName, string text)
            : base(fullName, fullName == null ? (application ?? throw new ArgumentNullException(nameof(application))).NextUntitledName() : null, text)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Sheets = ReadSheets(Body);
            SelectedSheets = new List<Worksheet> { ActiveSheet };
            application.Workbooks.Items.Add(this);
            application.Activate(this);
        }

        public Application Application { get; }

        public IReadOnlyList<Worksheet> Sheets { get; }

        /// <summary>0-based index of the active sheet in Sheets.</summary>
        public int ActiveSheetIndex { get; private set; }

        public Worksheet ActiveSheet => Sheets[ActiveSheetIndex];

        public IReadOnlyList<Worksheet> SelectedSheets { get; private set; }

        /// <summary>
        /// Selects the sheets of these names (host-facing); the first becomes the active sheet.
        /// </summary>
        public void SelectSheets(params string[] names)
        {
            if (names == null || names.Length == 0)
                throw new ArgumentException("Name at least one sheet.");
            var selected = names.Select(name => Sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("The workbook has no sheet " + name + ".")).Distinct().ToList();
            ActiveSheetIndex = Sheets.ToList().IndexOf(selected[0]);
            SelectedSheets = selected;
        }

        /// <summary>
        /// The sheets that what names (PDFC_OPTIONS_EXCEL_PRINT_SHEETS: 0 the active sheet, 1 every sheet, 2 the selected
        /// sheets), each headed by its name.
        /// </summary>
        protected override string PrintableText(int what)
        {
            var text = new StringBuilder();
            foreach (var sheet in Sheets.Where(s => what == 1 || (what == 2 ? SelectedSheets.Contains(s) : s == ActiveSheet)))
            {
                if (text.Length > 0)
                    text.Append('\n');
                text.Append(sheet.Name).Append('\n').Append(sheet.Text);
                if (sheet.Text.Length > 0 && !sheet.Text.EndsWith("\n"))
                    text.Append('\n');
            }
            return text.ToString();
        }

        private static List<Worksheet> ReadSheets(string body)
        {
            var sheets = new List<Worksheet>();
            string name = "Sheet1";
            var text = new StringBuilder();
            foreach (var line in Lines(body))
            {
                var match = SheetLine.Match(line.TrimEnd('\r', '\n'));
                if (!match.Success)
                {
                    text.Append(line);
                    continue;
                }
                if (sheets.Count > 0 || text.ToString().Trim().Length > 0)
                    sheets.Add(new Worksheet(name, text.ToString()));
                name = match.Groups[1].Value.Length > 0 ? match.Groups[1].Value : "Sheet" + (sheets.Count + 1);
                text.Clear();
            }
            sheets.Add(new Worksheet(name, text.ToString()));
            return sheets;
        }
    }

    public class Worksheet
    {
        public Worksheet(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; }
    }
}
