// Stand-in for the Office program's side of a COM add-in: the host plays Word, Excel, PowerPoint or Outlook (the
// stand-in programs of stubs/NetOffice, OfficeModel.*), loads the add-in as Office loads a registered COM add-in (the
// class of Welvitor.OfficeAddin.Net.dll whose [ProgId] is the program's add-in ProgId), hands it the program object
// and an AddIn object through IDTExtensibility2, builds the ribbon from its XML and calls the callbacks the XML names
// when a control is clicked, shown or changed; it clicks classic command-bar buttons, raises the program's events and
// calls the add-in's automation object. Its own lines go to Out (standard output) prefixed with "host: ".
// This file is the program-independent part; Host.Programs.cs holds what each program adds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Extensibility;
using NetOffice.OfficeApi;

namespace OfficeHost
{
    /// <summary>
    /// The AddIn object Office hands to OnConnection: the add-in publishes its automation object in <see cref="Object"/>.
    /// </summary>
    public class AddIn
    {
        public AddIn(string progId) { ProgId = progId; }

        public string ProgId { get; }

        public object Object { get; set; }
    }

    /// <summary>
    /// The IRibbonUI handed to the ribbon's onLoad callback; it records every invalidation ("*" for Invalidate()).
    /// </summary>
    public class RibbonUI : IRibbonUI
    {
        public List<string> Invalidated { get; } = new List<string>();

        public void Invalidate() => Invalidated.Add("*");

        public void InvalidateControl(string ControlID) => Invalidated.Add(ControlID);
    }

    /// <summary>
    /// The IRibbonControl handed to the callbacks: the control's id and the window (or context-menu object) it is in.
    /// </summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context)
        {
            Id = id;
            Context = context;
        }

        public string Id { get; }

        public object Context { get; }
    }

    /// <summary>What the host refuses to do (an unknown or disabled control, a missing menu item, ...).</summary>
    public class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }

    public partial class Host
    {
        public const string AddinAssemblyName = "Welvitor.OfficeAddin.Net";

        private static readonly Dictionary<string, string> ProgIds = new Dictionary<string, string>
        {
            ["word"] = "LanviTiaProfessional.MSWordAddin11",
            ["excel"] = "LanviTiaProfessional.MSExcelAddin11",
            ["powerpoint"] = "LanviTiaProfessional.MSPowerPointAddin11",
            ["outlook"] = "LanviTiaProfessional.MSOutlookAddin11",
        };

        private XDocument ribbon;

        /// <summary>What the host remembers of controls without a getter: checkBox states and picked dropDown items.</summary>
        private readonly Dictionary<string, object> shown = new Dictionary<string, object>();

        /// <param name="program">word, excel, powerpoint or outlook.</param>
        /// <param name="version">The Office version: "16" (or "16.0"), 14, 12; 11 = Office 2003, which has no ribbon.</param>
        public Host(string program, string version = "16")
        {
            Program = (program ?? "").ToLowerInvariant();
            if (!ProgIds.ContainsKey(Program))
                throw new HostException("unknown program '" + program + "': word, excel, powerpoint or outlook.");
            if (!int.TryParse((version ?? "").Split('.')[0], NumberStyles.None, CultureInfo.InvariantCulture, out int major))
                throw new HostException("the version is a number such as 16, 14, 12 or 11, not '" + version + "'");
            MajorVersion = major;
            Version = version.Contains(".") ? version : version + ".0";
            AddIn = new AddIn(ProgIds[Program]);
            Model = CreateModel();
        }

        public string Program { get; }

        /// <summary>The program's version string ("16.0").</summary>
        public string Version { get; }

        public int MajorVersion { get; }

        /// <summary>Office 2007 (12) and later have the ribbon; Office 2003 (11) has command bars only.</summary>
        public bool HasRibbon => MajorVersion >= 12;

        /// <summary>The program: OfficeModel.Word/Excel/PowerPoint/Outlook.Application.</summary>
        public object Model { get; }

        /// <summary>The add-in's Connect object, after Start().</summary>
        public object Connect { get; private set; }

        public AddIn AddIn { get; }

        /// <summary>The IRibbonUI handed to the add-in's onLoad (null before, and without a ribbon).</summary>
        public RibbonUI Ribbon { get; private set; }

        /// <summary>What GetCustomUI returned.</summary>
        public string RibbonXml { get; private set; }

        public TextWriter Out { get; set; } = Console.Out;

        public TextWriter Error { get; set; } = Console.Error;

        /// <summary>The exception of the last step that failed.</summary>
        public Exception LastError { get; private set; }

        private string RibbonId =>
            Program == "word" ? "Microsoft.Word.Document" : Program == "excel" ? "Microsoft.Excel.Workbook" :
            Program == "powerpoint" ? "Microsoft.PowerPoint.Presentation" : "Microsoft.Outlook.Explorer";

        #region Start and stop

        /// <summary>
        /// Loads the add-in as Office does at start-up: OnConnection, GetCustomUI, OnStartupComplete, the ribbon's onLoad,
        /// then draws the ribbon (no ribbon calls for Office 2003).
        /// </summary>
        public void Start()
        {
            Type type = FindAddinType(AddIn.ProgId);
            Connect = Activator.CreateInstance(type);
            var extensibility = (IDTExtensibility2)Connect;
            Array custom = new object[0];
            Say("{0} {1} loads {2} ({3})", Program, Version, AddIn.ProgId, type.FullName);
            extensibility.OnConnection(Model, ext_ConnectMode.ext_cm_Startup, AddIn, ref custom);
            if (HasRibbon && Connect is IRibbonExtensibility extensibleRibbon)
            {
                RibbonXml = extensibleRibbon.GetCustomUI(RibbonId);
                ribbon = string.IsNullOrWhiteSpace(RibbonXml) ? null : XDocument.Parse(RibbonXml);
                if (ribbon == null)
                    Say("the add-in has no ribbon");
            }
            extensibility.OnStartupComplete(ref custom);
            if (ribbon != null)
            {
                Ribbon = new RibbonUI();
                string onLoad = (string)ribbon.Root.Attribute("onLoad");
                if (onLoad != null)
                    Callback(onLoad, Ribbon);
                // Office draws the ribbon once at start-up: the get-callbacks of the tab and its controls.
                ShowRibbon(TextWriter.Null);
            }
        }

        /// <summary>Unloads the add-in as Office does when it closes: OnBeginShutdown, OnDisconnection(ext_dm_HostShutdown).</summary>
        public void Stop()
        {
            if (Connect == null)
                return;
            var extensibility = (IDTExtensibility2)Connect;
            Array custom = new object[0];
            extensibility.OnBeginShutdown(ref custom);
            extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            Connect = null;
            Say("{0} closed", Program);
        }

        /// <summary>
        /// The add-in class registered under the ProgId: the type with that [ProgId] in Welvitor.OfficeAddin.Net (loaded by
        /// name, or from beside the host).
        /// </summary>
        public static Type FindAddinType(string progId)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), AddinAssemblyName + ".dll");
            Assembly assembly;
            try { assembly = Assembly.Load(AddinAssemblyName); }
            catch (FileNotFoundException)
            {
                if (!File.Exists(path))
                    throw new HostException("the add-in is not installed: no " + path);
                assembly = Assembly.LoadFrom(path);
            }
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.FirstOrDefault(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == progId)
                ?? throw new HostException("no class with ProgId " + progId + " in " + assembly.Location);
        }

        #endregion

        #region Ribbon

        /// <summary>Clicks a ribbon control: a button's onAction; a checkBox or toggleButton changes its state.</summary>
        public bool Click(string id)
        {
            return Step("click " + id, () =>
            {
                var element = Clickable(id);
                if (element.Name.LocalName == "checkBox" || element.Name.LocalName == "toggleButton")
                    return Press(element, !Pressed(element));
                if (element.Name.LocalName != "button")
                    throw new HostException(id + " is a " + element.Name.LocalName + ", not a button");
                Say("click {0}", id);
                return Act(element, "onAction", Control(element));
            });
        }

        /// <summary>Sets a checkBox or toggleButton to the given state (its onAction with that state).</summary>
        public bool Check(string id, bool pressed)
        {
            return Step("check " + id, () => Press(Clickable(id), pressed));
        }

        /// <summary>Picks item <paramref name="index"/> (0-based) of a dropDown: its onAction with the item's id and index.</summary>
        public bool Pick(string id, int index)
        {
            return Step("pick " + id, () =>
            {
                var element = Clickable(id);
                if (element.Name.LocalName != "dropDown")
                    throw new HostException(id + " is a " + element.Name.LocalName + ", not a dropDown");
                var items = Items(element);
                if (index < 0 || index >= items.Count)
                    throw new HostException(id + " has " + items.Count + " items");
                Say("pick {0} item {1} '{2}'", id, index, items[index].Value);
                shown[id] = index;
                return Act(element, "onAction", Control(element), items[index].Key, index);
            });
        }

        public string Label(string id) => Label(Element(id));

        public bool Enabled(string id) => Enabled(Element(id));

        public bool Visible(string id) => Visible(Element(id));

        public bool Pressed(string id) => Pressed(Element(id));

        /// <summary>The label of the selected item of a dropDown (null when none).</summary>
        public string SelectedItem(string id) => SelectedItem(Element(id));

        /// <summary>The item labels of a dropDown.</summary>
        public IList<string> ItemLabels(string id) => Items(Element(id)).Select(i => i.Value).ToList();

        /// <summary>
        /// Prints the ribbon as the host shows it: each tab, group, control and context-menu entry with its label, its
        /// screentip and supertip, the state of checkBoxes and dropDowns, and enabled/visible when false.
        /// </summary>
        public void ShowRibbon(TextWriter writer)
        {
            if (ribbon == null)
            {
                writer.WriteLine("host: no ribbon");
                return;
            }
            foreach (var element in ribbon.Root.Descendants().Where(e => (e.Attribute("id") != null && e.Name.LocalName != "item") || e.Name.LocalName == "contextMenu"))
            {
                int depth = element.Ancestors().Count(a => a.Attribute("id") != null || a.Name.LocalName == "contextMenu");
                string line = new string(' ', 2 * depth) + element.Name.LocalName + " ";
                if (element.Name.LocalName == "contextMenu")
                {
                    writer.WriteLine("host: " + line + element.Attribute("idMso")?.Value);
                    continue;
                }
                line += element.Attribute("id").Value + " '" + Label(element) + "'";
                foreach (var tip in new[] { "Screentip", "Supertip" })
                    if (Convert.ToString(Get(element, "get" + tip, tip.ToLowerInvariant())) is string text && text.Length > 0)
                        line += " " + tip.ToLowerInvariant() + "='" + text + "'";
                string kind = element.Name.LocalName;
                if (kind == "checkBox" || kind == "toggleButton")
                    line += " pressed=" + Pressed(element).ToString().ToLowerInvariant();
                if (kind == "dropDown")
                    line += " selected='" + SelectedItem(element) + "' items=" + string.Join("|", Items(element).Select(i => i.Value));
                line += ImageText(element);
                if (!Enabled(element))
                    line += " enabled=false";
                if (!Visible(element))
                    line += " visible=false";
                writer.WriteLine("host: " + line);
            }
        }

        private XElement Element(string id)
        {
            if (ribbon == null)
                throw new HostException(HasRibbon ? "the add-in has no ribbon" : "Office " + Version + " has no ribbon");
            return ribbon.Root.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == id)
                ?? throw new HostException("no ribbon control " + id);
        }

        /// <summary>The control, if the user can reach it: it and every container are visible, and it is enabled.</summary>
        private XElement Clickable(string id)
        {
            var element = Element(id);
            var menu = element.Ancestors().FirstOrDefault(a => a.Name.LocalName == "contextMenu");
            if (menu == null && Outlook != null && WindowContext() == null)
                throw new HostException("Outlook has no window open");
            if (menu != null && !CanOpenContextMenu((string)menu.Attribute("idMso")))
                throw new HostException("the context menu " + (string)menu.Attribute("idMso") + " of " + id + " can't be opened now");
            var hidden = element.AncestorsAndSelf().FirstOrDefault(e => e.Attribute("id") != null && !Visible(e));
            if (hidden != null)
                throw new HostException(id + (hidden == element ? "" : " (in " + (string)hidden.Attribute("id") + ")") + " is not visible");
            if (element.AncestorsAndSelf().Any(e => e.Attribute("id") != null && !Enabled(e)))
                throw new HostException(id + " is disabled");
            return element;
        }

        private bool Press(XElement element, bool pressed)
        {
            string id = (string)element.Attribute("id");
            if (element.Name.LocalName != "checkBox" && element.Name.LocalName != "toggleButton")
                throw new HostException(id + " is a " + element.Name.LocalName + ", not a checkBox");
            Say("check {0} {1}", id, pressed ? "on" : "off");
            shown[id] = pressed;
            return Act(element, "onAction", Control(element), pressed);
        }

        /// <summary>Calls the action callback the element names; a control without one does nothing, as in Office.</summary>
        private bool Act(XElement element, string attribute, params object[] args)
        {
            string name = (string)element.Attribute(attribute);
            if (name == null)
                Say("{0} has no {1}", (string)element.Attribute("id"), attribute);
            else
                Callback(name, args);
            return true;
        }

        /// <summary>
        /// The control as the callbacks see it: in a context menu, the context is what the menu was opened on; elsewhere the
        /// active window.
        /// </summary>
        private IRibbonControl Control(XElement element)
        {
            var menu = element.Ancestors().FirstOrDefault(a => a.Name.LocalName == "contextMenu");
            object context = menu != null ? ContextMenuContext((string)menu.Attribute("idMso")) : WindowContext();
            return new RibbonControl((string)element.Attribute("id"), context);
        }

        /// <summary>The getter callback's answer, or the static attribute; null when the element has neither.</summary>
        private object Get(XElement element, string getter, string attribute, params object[] args)
        {
            string name = (string)element.Attribute(getter);
            if (name != null)
                return Callback(name, new object[] { Control(element) }.Concat(args).ToArray());
            return attribute == null ? null : (string)element.Attribute(attribute);
        }

        private string Label(XElement element) => Convert.ToString(Get(element, "getLabel", "label") ?? element.Attribute("id")?.Value);

        private bool Enabled(XElement element) => Flag(Get(element, "getEnabled", "enabled"));

        private bool Visible(XElement element) => Flag(Get(element, "getVisible", "visible"));

        private bool Pressed(XElement element) =>
            (element.Attribute("getPressed") != null ? Get(element, "getPressed", null) : shown.TryGetValue(element.Attribute("id").Value, out var state) ? state : null) is bool pressed && pressed;

        private static bool Flag(object value) => value == null || (value is bool b ? b : !"false".Equals(value as string, StringComparison.OrdinalIgnoreCase) && (string)value != "0");

        /// <summary>The items of a dropDown: id → label, from getItemCount/getItemID/getItemLabel or the item elements.</summary>
        private List<KeyValuePair<string, string>> Items(XElement element)
        {
            var items = element.Elements().Where(e => e.Name.LocalName == "item")
                .Select(e => new KeyValuePair<string, string>((string)e.Attribute("id"), (string)e.Attribute("label") ?? (string)e.Attribute("id"))).ToList();
            if (element.Attribute("getItemCount") == null)
                return items;
            int count = Convert.ToInt32(Get(element, "getItemCount", null), CultureInfo.InvariantCulture);
            return Enumerable.Range(0, count).Select(i => new KeyValuePair<string, string>(
                Convert.ToString(Get(element, "getItemID", null, i) ?? items.ElementAtOrDefault(i).Key ?? "item" + i),
                Convert.ToString(Get(element, "getItemLabel", null, i) ?? items.ElementAtOrDefault(i).Value ?? ""))).ToList();
        }

        private string SelectedItem(XElement element)
        {
            var items = Items(element);
            if (element.Attribute("getSelectedItemID") == null)
                return shown.TryGetValue(element.Attribute("id").Value, out var picked) ? items.ElementAtOrDefault((int)picked).Value : null;
            string id = Convert.ToString(Get(element, "getSelectedItemID", null));
            return items.FirstOrDefault(i => i.Key == id).Value;
        }

        /// <summary>What the host shows as the control's image: the Bitmap of getImage, or the picture loadImage gives for image="...".</summary>
        private string ImageText(XElement element)
        {
            if (element.Attribute("getImage") != null)
            {
                var image = Get(element, "getImage", null) as Image;
                return image == null ? " image=none" : " image=" + image.Width + "x" + image.Height;
            }
            string name = (string)element.Attribute("image");
            string loadImage = (string)ribbon.Root.Attribute("loadImage");
            if (name == null || loadImage == null)
                return "";
            return " image=" + name + (Callback(loadImage, name) == null ? " (none)" : "");
        }

        /// <summary>Calls the add-in's public method of that name (any case, as IDispatch finds it) with these arguments.</summary>
        private object Callback(string name, params object[] args)
        {
            var method = Connect.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length)
                ?? throw new HostException("the add-in has no callback " + name + " with " + args.Length + " parameters");
            return Invoke(method, Connect, args);
        }

        private static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        #endregion

        #region Command bars

        /// <summary>
        /// Clicks a command-bar button found by its caption (or the tooltip of an icon-only button; '&amp;' ignored) or by
        /// its path ("Menu Bar/Welvitor/Create PDF"), in the program's bars (Outlook: the explorer's, the open inspector's
        /// and the context menu shown last).
        /// </summary>
        public bool Menu(string caption)
        {
            return Step("menu " + caption, () =>
            {
                string wanted = Plain(caption);
                var found = BarControls().Where(c => Plain(c.Path) == wanted || Plain(c.Path.Substring(c.Path.LastIndexOf('/') + 1)) == wanted).ToList();
                if (found.Count == 0)
                    throw new HostException("no command-bar control '" + caption + "'");
                var control = found.FirstOrDefault(c => c.Visible && c.Control.Controls == null);
                if (control.Control == null)
                    throw new HostException("'" + caption + "' is " + (found.Any(c => c.Control.Controls == null) ? "not visible" : "a menu, not a button"));
                Say("menu {0}", control.Path);
                control.Control.Execute();
                return true;
            });
        }

        /// <summary>Prints every command bar and its controls (paths usable with Menu), marking hidden ones.</summary>
        public void ListBars(TextWriter writer)
        {
            string window = null;
            foreach (var (barWindow, bar) in Bars())
            {
                if (barWindow != window)
                    writer.WriteLine("host: window " + (window = barWindow));
                writer.WriteLine("host: bar '" + bar.Name + "'" + (bar.Visible ? "" : " hidden"));
                foreach (var c in bar.Controls.Walk(bar.Name, true))
                    writer.WriteLine("host:   " + c.Path + (c.Control.Controls != null ? " (menu)" : "") +
                                     (string.IsNullOrEmpty(c.Control.Tag) ? "" : " tag=" + c.Control.Tag) + (c.Control.Visible ? "" : " hidden"));
            }
        }

        private static string Plain(string text) => (text ?? "").Replace("&", "").Trim().ToLowerInvariant();

        private IEnumerable<(string Path, OfficeModel.CommandBarControl Control, bool Visible)> BarControls()
        {
            return Bars().SelectMany(w => w.Bar.Controls.Walk(w.Bar.Name, true));
        }

        #endregion

        #region Automation

        /// <summary>
        /// Calls a method of the object the add-in put into AddIn.Object, found by name and argument count; string arguments
        /// are converted to the parameter types (string[] from a comma-separated list, bool, numbers; object: a bool or
        /// number when the text is one).
        /// </summary>
        public object Call(string method, params object[] args)
        {
            object target = AddIn.Object ?? throw new HostException("the add-in published no automation object");
            var candidates = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => string.Equals(m.Name, method, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length).ToList();
            if (candidates.Count != 1)
                throw new HostException("the automation object has no method " + method + " with " + args.Length + " parameters");
            var parameters = candidates[0].GetParameters();
            var values = args.Select((a, i) => ConvertArgument(a, parameters[i].ParameterType)).ToArray();
            Say("call {0}({1})", candidates[0].Name, string.Join(", ", values.Select(Format)));
            object result = Invoke(candidates[0], target, values);
            if (candidates[0].ReturnType != typeof(void))
            {
                string text = Format(result);
                if (text.Contains("\n"))
                    Say("{0} returned:{1}", candidates[0].Name, string.Concat(text.TrimEnd('\n').Split('\n').Select(l => Environment.NewLine + "host:   " + l.TrimEnd('\r'))));
                else
                    Say("{0} returned {1}", candidates[0].Name, text);
            }
            return result;
        }

        public static object ConvertArgument(object value, Type type)
        {
            if (!(value is string text) || type == typeof(string))
                return value;
            if (type == typeof(string[]))
                return text.Length == 0 ? new string[0] : text.Split(',');
            if (type == typeof(bool))
                return ParseBool(text);
            if (type == typeof(object))
            {
                if (bool.TryParse(text, out bool flag))
                    return flag;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    return number;
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long big))
                    return big;
                return text;
            }
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        public static bool ParseBool(string text)
        {
            switch ((text ?? "").ToLowerInvariant())
            {
                case "true": case "on": case "yes": case "1": return true;
                case "false": case "off": case "no": case "0": return false;
                default: throw new HostException("'" + text + "' is not on/off (true/false)");
            }
        }

        private static string Format(object value)
        {
            if (value == null)
                return "null";
            if (value is string text)
                return text;
            if (value is IEnumerable list)
                return "{" + string.Join(", ", list.Cast<object>().Select(Format)) + "}";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion

        /// <summary>Runs one step: an exception (from the host or the add-in) is printed on Error and the step fails.</summary>
        private bool Step(string what, Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                LastError = e;
                Error.WriteLine("host: " + what + " failed: " + (e is HostException ? e.Message : e.ToString()));
                return false;
            }
        }

        private void Say(string format, params object[] args)
        {
            Out.WriteLine("host: " + string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
