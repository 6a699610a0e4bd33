// Stand-in for NetOffice.MSHTMLApi (the wrappers of the MSHTML document that Outlook's HTML editor shows) and for that
// document (OfficeModel.MSHTML): an HTML text with a selected range of its visible text. createRange() gives the selected
// text (tags removed, entities decoded) and the HTML source of the selection (tags balanced). The host selects text with
// Select/SelectText, which raise onselectionchange as a user's selection does.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace NetOffice.MSHTMLApi
{
    public delegate void HTMLDocument_onselectionchangeEventHandler();

    public class HTMLDocument : COMObject
    {
        public HTMLDocument(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.MSHTML.HTMLDocument Model => (OfficeModel.MSHTML.HTMLDocument)UnderlyingObject;

        public IHTMLSelectionObject selection => new IHTMLSelectionObject(this, new OfficeModel.MSHTML.HTMLSelectionObject(Model));

        public event HTMLDocument_onselectionchangeEventHandler onselectionchangeEvent
        {
            add
            {
                var model = Model;
                model.onselectionchangeEvent += value;
                BindEvent(() => model.onselectionchangeEvent -= value);
            }
            remove
            {
                var model = Model;
                if (model != null)
                    model.onselectionchangeEvent -= value;
            }
        }
    }

    public class IHTMLSelectionObject : COMObject
    {
        public IHTMLSelectionObject(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        /// <summary>A text range over the current selection (an IHTMLTxtRange).</summary>
        public object createRange() => new IHTMLTxtRange(this, ((OfficeModel.MSHTML.HTMLSelectionObject)UnderlyingObject).CreateRange());
    }

    public class IHTMLTxtRange : COMObject
    {
        public IHTMLTxtRange(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.MSHTML.HTMLTxtRange Model => (OfficeModel.MSHTML.HTMLTxtRange)UnderlyingObject;

        public string text => Model.Text;

        public string htmlText => Model.HtmlText;
    }
}

namespace OfficeModel.MSHTML
{
    /// <summary>
    /// An HTML document in an editor window: the HTML text and the selected characters SelectionStart..SelectionEnd of
    /// its visible text (the content of the body element as HtmlText.Render gives it).
    /// </summary>
    public class HTMLDocument
    {
        private readonly List<int> sourceStarts = new List<int>(), sourceEnds = new List<int>();

        public HTMLDocument(string html)
        {
            Html = html ?? "";
            var body = HtmlText.BodyRange(Html);
            Text = HtmlText.Render(Html, body.Key, body.Value, sourceStarts, sourceEnds);
        }

        public string Html { get; }

        /// <summary>The visible text of the body.</summary>
        public string Text { get; }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public event NetOffice.MSHTMLApi.HTMLDocument_onselectionchangeEventHandler onselectionchangeEvent;

        /// <summary>Selects the characters start..end of the visible text (kept inside it) and raises onselectionchange.</summary>
        public void Select(int start, int end)
        {
            SelectionStart = Math.Max(0, Math.Min(start, Text.Length));
            SelectionEnd = Math.Max(SelectionStart, Math.Min(end, Text.Length));
            RaiseSelectionChange();
        }

        /// <summary>Selects the first occurrence of the text in the visible text, as Select does; false when it does not occur.</summary>
        public bool SelectText(string text)
        {
            int index = string.IsNullOrEmpty(text) ? -1 : Text.IndexOf(text, StringComparison.Ordinal);
            if (index < 0)
                return false;
            Select(index, index + text.Length);
            return true;
        }

        public void RaiseSelectionChange()
        {
            onselectionchangeEvent?.Invoke();
        }

        /// <summary>The selection as a text range: its text, and its HTML source with the tags balanced.</summary>
        public HTMLTxtRange CreateRange()
        {
            if (SelectionEnd <= SelectionStart)
                return new HTMLTxtRange("", "");
            int from = sourceStarts[SelectionStart], to = sourceEnds[SelectionEnd - 1];
            return new HTMLTxtRange(Text.Substring(SelectionStart, SelectionEnd - SelectionStart), HtmlText.Balance(Html.Substring(from, to - from)));
        }
    }

    /// <summary>The selection of a document.</summary>
    public class HTMLSelectionObject
    {
        public HTMLSelectionObject(HTMLDocument document)
        {
            Document = document;
        }

        public HTMLDocument Document { get; }

        public HTMLTxtRange CreateRange() => Document.CreateRange();
    }

    /// <summary>A text range: what it showed when it was made.</summary>
    public class HTMLTxtRange
    {
        public HTMLTxtRange(string text, string htmlText)
        {
            Text = text;
            HtmlText = htmlText;
        }

        public string Text { get; }

        public string HtmlText { get; }
    }

    /// <summary>
    /// HTML to visible text, as a browser shows it: tags, comments and the content of head, script, style and title left
    /// out; entities decoded; runs of white space made one space (kept inside pre); line breaks for br, hr and the end of
    /// block elements; tabs between table cells. Also used by the Outlook model for the text of an HTML mail.
    /// </summary>
    public static class HtmlText
    {
        private static readonly Regex Tag = new Regex(@"\G<(/?)([A-Za-z][A-Za-z0-9]*)\b[^>]*>", RegexOptions.Compiled);
        private static readonly Regex AnyTag = new Regex(@"<(/?)([A-Za-z][A-Za-z0-9]*)\b[^>]*?(/?)>", RegexOptions.Compiled);
        private static readonly Regex Entity = new Regex(@"\G&(#[0-9]{1,7}|#[xX][0-9A-Fa-f]{1,6}|[A-Za-z][A-Za-z0-9]{1,31});", RegexOptions.Compiled);
        private static readonly HashSet<string> Hidden = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "head", "script", "style", "title" };
        private static readonly HashSet<string> Blocks = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "p", "div", "tr", "li", "ul", "ol", "table", "h1", "h2", "h3", "h4", "h5", "h6", "pre", "blockquote", "address", "dl", "dt", "dd" };
        private static readonly HashSet<string> Void = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "br", "hr", "img", "meta", "link", "input", "col", "area", "base", "wbr", "source", "param", "embed", "track" };

        /// <summary>The visible text of an HTML text (trimmed).</summary>
        public static string ToText(string html) => Render(html ?? "", 0, (html ?? "").Length, null, null).Trim();

        /// <summary>Text as HTML character data (markup characters escaped; other characters kept, for UTF-8 pages).</summary>
        public static string Escape(string text) => (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

        /// <summary>The span of the body element's content (the whole text when there is no body element).</summary>
        public static KeyValuePair<int, int> BodyRange(string html)
        {
            var open = Regex.Match(html, @"<body\b[^>]*>", RegexOptions.IgnoreCase);
            if (!open.Success)
                return new KeyValuePair<int, int>(0, html.Length);
            int start = open.Index + open.Length;
            var close = Regex.Match(html.Substring(start), @"</body\s*>", RegexOptions.IgnoreCase);
            return new KeyValuePair<int, int>(start, close.Success ? start + close.Index : html.Length);
        }

        /// <summary>
        /// The visible text of html[from..to]; when starts/ends are given, they receive for each character of the result
        /// the span of the source it comes from.
        /// </summary>
        public static string Render(string html, int from, int to, List<int> starts, List<int> ends)
        {
            var text = new StringBuilder();
            int pre = 0, i = from;
            void Emit(char c, int start, int end)
            {
                text.Append(c);
                starts?.Add(start);
                ends?.Add(end);
            }
            void Break(int start, int end)
            {
                while (text.Length > 0 && text[text.Length - 1] == ' ')
                    Unemit();
                int newlines = 0;
                for (int k = text.Length - 1; k >= 0 && text[k] == '\n'; k--)
                    newlines++;
                if (text.Length > 0 && newlines < 2)
                    Emit('\n', start, end);
            }
            void Unemit()
            {
                text.Length--;
                starts?.RemoveAt(starts.Count - 1);
                ends?.RemoveAt(ends.Count - 1);
            }
            while (i < to)
            {
                char c = html[i];
                if (c == '<')
                {
                    if (string.CompareOrdinal(html, i, "<!--", 0, 4) == 0)
                    {
                        int close = html.IndexOf("-->", i + 4, StringComparison.Ordinal);
                        i = close < 0 || close + 3 > to ? to : close + 3;
                        continue;
                    }
                    var tag = Tag.Match(html, i);
                    if (tag.Success && tag.Index + tag.Length <= to)
                    {
                        string name = tag.Groups[2].Value.ToLowerInvariant();
                        bool closing = tag.Groups[1].Length > 0;
                        int end = tag.Index + tag.Length;
                        if (!closing && Hidden.Contains(name))
                        {
                            var after = new Regex(@"</" + name + @"\s*>", RegexOptions.IgnoreCase).Match(html, end);
                            end = after.Success && after.Index + after.Length <= to ? after.Index + after.Length : to;
                        }
                        else if (name == "br" || name == "hr")
                        {
                            while (text.Length > 0 && text[text.Length - 1] == ' ')
                                Unemit();
                            Emit('\n', i, end);
                        }
                        else if (Blocks.Contains(name))
                        {
                            Break(i, end);
                            if (name == "pre")
                                pre = Math.Max(0, pre + (closing ? -1 : 1));
                        }
                        else if (closing && (name == "td" || name == "th"))
                        {
                            Emit('\t', i, end);
                        }
                        i = end;
                        continue;
                    }
                }
                if (c == '&')
                {
                    var entity = Entity.Match(html, i);
                    if (entity.Success && entity.Index + entity.Length <= to)
                    {
                        string decoded = WebUtility.HtmlDecode(entity.Value).Replace('\u00A0', ' ');
                        foreach (char d in decoded)
                            Emit(d, i, i + entity.Length);
                        i += entity.Length;
                        continue;
                    }
                }
                if (char.IsWhiteSpace(c) && pre == 0)
                {
                    int end = i;
                    while (end < to && char.IsWhiteSpace(html[end]))
                        end++;
                    if (text.Length > 0 && text[text.Length - 1] != ' ' && text[text.Length - 1] != '\n')
                        Emit(' ', i, end);
                    i = end;
                    continue;
                }
                if (c == '\r' && pre > 0)
                {
                    i++;
                    continue;
                }
                Emit(c, i, i + 1);
                i++;
            }
            return text.ToString();
        }

        /// <summary>
        /// An HTML fragment made well-formed: closing tags without their opening tag in the fragment are dropped, and
        /// the elements left open are closed at its end.
        /// </summary>
        public static string Balance(string fragment)
        {
            var open = new List<string>();
            var result = new StringBuilder();
            int last = 0;
            foreach (Match tag in AnyTag.Matches(fragment))
            {
                string name = tag.Groups[2].Value.ToLowerInvariant();
                bool keep = true;
                if (tag.Groups[1].Length > 0)
                {
                    int index = open.LastIndexOf(name);
                    if (index < 0)
                        keep = false;
                    else
                        open.RemoveRange(index, open.Count - index);
                }
                else if (tag.Groups[3].Length == 0 && !Void.Contains(name))
                {
                    open.Add(name);
                }
                result.Append(fragment, last, tag.Index - last);
                if (keep)
                    result.Append(tag.Value);
                last = tag.Index + tag.Length;
            }
            result.Append(fragment, last, fragment.Length - last);
            for (int k = open.Count - 1; k >= 0; k--)
                result.Append("</").Append(open[k]).Append('>');
            return result.ToString();
        }
    }
}
