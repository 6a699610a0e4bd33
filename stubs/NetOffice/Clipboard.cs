// Stand-in for the Windows clipboard as Office's Copy and Paste use it (one text, kept in this process), and the text-file
// document that the Word, Excel and PowerPoint models share (OfficeModel.TextDocument): a document, workbook or presentation
// is a plain UTF-8 text file whose leading "#key: value" lines hold its built-in properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace OfficeModel
{
    /// <summary>
    /// The clipboard: Copy puts a text on it, Paste reads it. Null when nothing was copied.
    /// </summary>
    public static class Clipboard
    {
        private static readonly object sync = new object();
        private static string text;

        public static string Text
        {
            get { lock (sync) return text; }
            set { lock (sync) text = value; }
        }

        public static bool ContainsText => !string.IsNullOrEmpty(Text);

        public static void Clear() => Text = null;
    }

    /// <summary>
    /// A document kept as a text file. The file is a header and a body. The header is the run of leading lines of the form
    /// "#key: value" whose key is a built-in property ("#title:", "#subject:", "#author:", "#keywords:", "#comments:",
    /// "#hyperlink base:", any case) or a key the program knows (Word: "#page:"); the first other line starts the body.
    /// SaveAs writes the header back (non-empty properties, then the program's lines) followed by the body.
    /// </summary>
    public abstract class TextDocument : IPrintableDocument
    {
        private static readonly string[] PropertyNames = { "Title", "Subject", "Author", "Keywords", "Comments", "Hyperlink base" };
        private static readonly Regex HeaderLine = new Regex(@"^#\s*([A-Za-z][A-Za-z ]*?)\s*:[ \t]*(.*?)\s*$");
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        /// <param name="fullName">The file the text came from; null for a new document, which is then called untitledName.</param>
        protected TextDocument(string fullName, string untitledName, string text)
        {
            foreach (var name in PropertyNames)
                BuiltInDocumentProperties[name] = "";
            Body = ReadHeader(text ?? "");
            SetFileName(fullName, untitledName);
            Saved = true;
        }

        public string Name { get; private set; }

        /// <summary>The full path of the file; the name alone while the document was never saved.</summary>
        public string FullName { get; private set; }

        /// <summary>The folder of the file; "" while the document was never saved.</summary>
        public string Path { get; private set; }

        public bool Saved { get; set; }

        /// <summary>Title, Subject, Author, Keywords, Comments and "Hyperlink base" (strings, "" when not set).</summary>
        public IDictionary<string, object> BuiltInDocumentProperties { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The text after the header lines.</summary>
        protected string Body { get; set; }

        public void SaveAs(string fileName)
        {
            var header = PropertyNames.Select(n => Convert.ToString(BuiltInDocumentProperties[n]))
                .Select((value, i) => string.IsNullOrEmpty(value) ? null : "#" + PropertyNames[i].ToLowerInvariant() + ": " + value)
                .Where(line => line != null).Concat(ProgramHeaderLines());
            File.WriteAllText(fileName, string.Concat(header.Select(line => line + Environment.NewLine)) + Body, Utf8);
            SetFileName(fileName, null);
            Saved = true;
        }

        /// <summary>Saves to the file the document came from; a document that was never saved has none.</summary>
        public void Save()
        {
            if (Path.Length == 0)
                throw new InvalidOperationException(Name + " was never saved: use SaveAs.");
            SaveAs(FullName);
        }

        /// <summary>Writes the printable text, UTF-8, into the file (called by the PDF engine).</summary>
        public void PrintTo(string path, int what)
        {
            File.WriteAllText(path, PrintableText(what), Utf8);
        }

        /// <summary>What a print of the document shows; what is the engine's choice of what to print.</summary>
        protected abstract string PrintableText(int what);

        /// <summary>Takes a header key that is not a property; false leaves the line (and the rest) to the body.</summary>
        protected virtual bool ReadProgramHeader(string key, string value) => false;

        /// <summary>The header lines of the program's own keys, as SaveAs writes them.</summary>
        protected virtual IEnumerable<string> ProgramHeaderLines() => Enumerable.Empty<string>();

        /// <summary>Splits text into lines; each line keeps its end ("\n" or "\r\n"), so joining them gives the text back.</summary>
        internal static IEnumerable<string> Lines(string text)
        {
            int start = 0;
            while (start < text.Length)
            {
                int end = text.IndexOf('\n', start);
                end = end < 0 ? text.Length : end + 1;
                yield return text.Substring(start, end - start);
                start = end;
            }
        }

        private string ReadHeader(string text)
        {
            int bodyStart = 0;
            foreach (var line in Lines(text))
            {
                var match = HeaderLine.Match(line.TrimEnd('\r', '\n'));
                if (!match.Success)
                    break;
                string key = match.Groups[1].Value, value = match.Groups[2].Value;
                var property = PropertyNames.FirstOrDefault(n => n.Equals(key, StringComparison.OrdinalIgnoreCase));
                if (property != null)
                    BuiltInDocumentProperties[property] = value;
                else if (!ReadProgramHeader(key.ToLowerInvariant(), value))
                    break;
                bodyStart += line.Length;
            }
            return text.Substring(bodyStart);
        }

        private void SetFileName(string fullName, string untitledName)
        {
            FullName = fullName == null ? untitledName : System.IO.Path.GetFullPath(fullName);
            Name = fullName == null ? untitledName : System.IO.Path.GetFileName(FullName);
            Path = fullName == null ? "" : System.IO.Path.GetDirectoryName(FullName);
        }
    }
}
