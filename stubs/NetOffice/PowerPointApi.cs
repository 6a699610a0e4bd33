// Stand-in for NetOffice.PowerPointApi (the wrappers of PowerPoint's objects the add-in uses) and for PowerPoint itself
// (OfficeModel.PowerPoint). A presentation is a text file (see OfficeModel.TextDocument in Clipboard.cs for the property
// header lines) holding slides separated by lines "#slide" or "---"; blank text before the first separator is no slide.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.PowerPointApi.Enums
{
    internal static class NamespaceMarker { }
}

namespace NetOffice.PowerPointApi
{
    public class _Application : COMObject
    {
        public _Application(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.PowerPoint.Application Model => (OfficeModel.PowerPoint.Application)UnderlyingObject;

        public string Version => Model.Version;

        /// <summary>Null when no presentation is open.</summary>
        public Presentation ActivePresentation => Model.ActivePresentation == null ? null : new Presentation(this, Model.ActivePresentation);

        public NetOffice.OfficeApi.CommandBars CommandBars => new NetOffice.OfficeApi.CommandBars(this, Model.CommandBars);
    }

    public class Application : _Application
    {
        /// <summary>
        /// Starts a new, hidden PowerPoint.
        /// </summary>
        public Application() : base(null, new OfficeModel.PowerPoint.Application("16.0") { Visible = false }) { }

        public Application(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
    }

    public class Presentation : COMObject
    {
        public Presentation(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.PowerPoint.Presentation Model => (OfficeModel.PowerPoint.Presentation)UnderlyingObject;

        public string Path => Model.Path;

        public MsoTriState Saved => Model.Saved ? MsoTriState.msoTrue : MsoTriState.msoFalse;

        public string Name => Model.Name;

        public string FullName => Model.FullName;

        public void SaveAs(string FileName) => Model.SaveAs(FileName);

        public void Save() => Model.Save();

        public object BuiltInDocumentProperties => new NetOffice.OfficeApi.DocumentProperties(this, Model.BuiltInDocumentProperties);
    }
}

namespace OfficeModel.PowerPoint
{
    /// <summary>
    /// PowerPoint: its presentations (the last opened, added or activated one is active) and command bars.
    /// </summary>
    public class Application
    {
        private int untitledCount;

        public Application(string version)
        {
            Version = version;
            Presentations = new Presentations(this);
        }

        public string Version { get; }

        public bool Visible { get; set; } = true;

        public Presentations Presentations { get; }

        public Presentation ActivePresentation { get; private set; }

        public CommandBars CommandBars { get; } = new CommandBars("Menu Bar");

        /// <summary>Opens a text file as a presentation (host-facing; same as Presentations.Open).</summary>
        public Presentation Open(string path) => Presentations.Open(path);

        /// <summary>Makes an open presentation the active one.</summary>
        public void Activate(Presentation presentation)
        {
            if (!Presentations.Items.Contains(presentation))
                throw new ArgumentException("The presentation is not open in this PowerPoint.");
            ActivePresentation = presentation;
        }

        internal string NextUntitledName() => "Presentation" + ++untitledCount;
    }

    public class Presentations
    {
        private readonly Application application;

        public Presentations(Application application)
        {
            this.application = application;
        }

        public List<Presentation> Items { get; } = new List<Presentation>();

        /// <summary>A new presentation with one empty slide, never saved.</summary>
        public Presentation Add() => new Presentation(application, null, "");

        /// <summary>Opens a text file; a file that is open already is only activated.</summary>
        public Presentation Open(string path)
        {
            var fullName = System.IO.Path.GetFullPath(path);
            var open = Items.FirstOrDefault(p => string.Equals(p.FullName, fullName, StringComparison.Ordinal));
            if (open != null)
            {
                application.Activate(open);
                return open;
            }
            return new Presentation(application, fullName, System.IO.File.ReadAllText(fullName));
        }
    }

    /// <summary>
    /// A presentation: the texts of its slides.
    /// </summary>
    public class Presentation : TextDocument
    {
        private static readonly Regex Separator = new Regex(@"^\s*(#slide|---)\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// A presentation of the application, with the text of a file (header lines included); fullName is null for a
        /// presentation that was never saved. The presentation is added to the application's presentations and becomes active.
        /// </summary>
        public Presentation(Application application, string fullName, string text)
            : base(fullName, fullName == null ? (application ?? throw new ArgumentNullException(nameof(application))).NextUntitledName() : null, text)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Slides = ReadSlides(Body);
            application.Presentations.Items.Add(this);
            application.Activate(this);
        }

        public Application Application { get; }

        /// <summary>The text of each slide, in order.</summary>
        public IReadOnlyList<string> Slides { get; }

        /// <summary>
        /// Every slide, each headed "Slide n", laid out as what (PDFC_OPTIONS_PPT_LAYOUT) says: 0 one slide a page, 1 two,
        /// 2 six, 3 notes pages (one slide a page; the slides carry no notes). A form feed starts each page.
        /// </summary>
        protected override string PrintableText(int what)
        {
            var text = new StringBuilder();
            int perPage = what == 1 ? 2 : what == 2 ? 6 : 1;
            for (int i = 0; i < Slides.Count; i++)
            {
                if (i > 0)
                    text.Append(i % perPage == 0 ? '\f' : '\n');
                text.Append("Slide ").Append(i + 1).Append('\n').Append(Slides[i]);
                if (Slides[i].Length > 0 && !Slides[i].EndsWith("\n"))
                    text.Append('\n');
            }
            return text.ToString();
        }

        private static List<string> ReadSlides(string body)
        {
            var slides = new List<string>();
            var text = new StringBuilder();
            foreach (var line in Lines(body))
            {
                if (!Separator.IsMatch(line.TrimEnd('\r', '\n')))
                {
                    text.Append(line);
                    continue;
                }
                if (slides.Count > 0 || text.ToString().Trim().Length > 0)
                    slides.Add(text.ToString());
                text.Clear();
            }
            slides.Add(text.ToString());
            return slides;
        }
    }
}
