using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using OfficeHost;
using UglyToad.PdfPig;

namespace Welvitor.Tests
{
    /// <summary>
    /// One run of an Office program with the add-in loaded through the host, in a folder of its own: the settings
    /// folder points there, and the add-in's INI file starts with the given settings (by default no Save-As prompt, no
    /// PDF opened afterwards, PDFs beside the source). Dialogs the add-in shows are answered by the queued answers (a
    /// button text, or a file path for a Save/Open dialog) and recorded; an unexpected one is cancelled. EngineLog
    /// turns on the engine's log of the options it receives (registry value PluginLog).
    /// </summary>
    public sealed class OfficeSession : IDisposable
    {
        public static string PdfText(string path)
        {
            using (var pdf = PdfDocument.Open(path))
                return string.Join("\n", pdf.GetPages().Select(p => p.Text));
        }

        private static readonly string[] NoDialogs = { "PromptForFilename=False", "OpenPDFFileAfterCreation=False", "TargetFolderType=OriginalFileFolder" };
        private readonly Queue<object> answers = new Queue<object>();
        private readonly Timer timer = new Timer { Interval = 50 };
        private const string ProductKey = @"Software\WELVITOR\PRO";
        private static readonly string Outbox = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".local/share/MailClient/Outbox");
        private readonly string[] oldMail = Directory.Exists(Outbox) ? Directory.GetDirectories(Outbox) : new string[0];
        private string engineLog;

        public OfficeSession(string program, string version = "16", params string[] settings)
        {
            Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wts_" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, ".config"));
            Directory.CreateDirectory(SettingsFolder);
            string ini = char.ToUpper(program[0]) + program.Substring(1).Replace("point", "Point");
            File.WriteAllLines(Path.Combine(SettingsFolder, "Welvitor" + ini + "Addin.ini"), new[] { "[Settings]" }.Concat(NoDialogs).Concat(settings));
            timer.Tick += (sender, e) => AnswerDialogs();
            timer.Start();
            Host = new Host(program, version) { Out = new StringWriter(), Error = new StringWriter() };
        }

        public Host Host { get; }

        public string Dir { get; }

        public string SettingsFolder => Path.Combine(Dir, ".config", "Welvitor");

        /// <summary>Each dialog shown: its title, then the texts of its controls.</summary>
        public List<string> Dialogs { get; } = new List<string>();

        public string Write(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Opens the files and starts the program with the add-in.</summary>
        public OfficeSession Start(params string[] files)
        {
            Host.Open(files);
            Host.Start();
            return this;
        }

        /// <summary>What the engine has logged since the first read (SetOption and Print lines).</summary>
        public string EngineLog
        {
            get
            {
                if (engineLog == null)
                {
                    engineLog = Path.Combine(Dir, "engine.log");
                    File.WriteAllText(engineLog, "");
                    using (var key = Registry.CurrentUser.CreateSubKey(ProductKey))
                        key.SetValue("PluginLog", engineLog);
                }
                return File.ReadAllText(engineLog);
            }
        }

        /// <summary>The messages the mail client stand-in received during this session (its outbox folders), oldest first.</summary>
        public List<string> SentMail => Directory.Exists(Outbox) ? Directory.GetDirectories(Outbox).Except(oldMail).OrderBy(d => d).ToList() : new List<string>();

        /// <summary>Queues answers: a button text, a file path, or a function that works in the dialog and returns the button.</summary>
        public void Answer(params object[] answersInOrder)
        {
            foreach (var answer in answersInOrder)
                answers.Enqueue(answer);
        }

        /// <summary>The controls of a dialog, all levels down.</summary>
        public static IEnumerable<Control> Walk(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var inner in Walk(child))
                    yield return inner;
            }
        }

        private void AnswerDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                var controls = Walk(form).ToList();
                // a message box draws its text itself (Mono keeps it in msgbox_text)
                var message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                Dialogs.Add(form.Text + ": " + string.Join(" | ", new[] { message }.Concat(controls.Select(c => c.Text)).Where(t => !string.IsNullOrEmpty(t as string))));
                object next = answers.Count > 0 ? answers.Dequeue() : "Cancel";
                string answer = next is Func<Form, string> work ? work(form) : (string)next;
                if (answer.Contains("/"))
                {
                    // a file dialog: type the path into its file name box and save/open
                    var nameBox = controls.OfType<ComboBox>().Where(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Cast<Control>()
                        .Concat(controls.OfType<TextBox>()).First(c => c.Visible && c.Enabled);
                    nameBox.Text = answer;
                    answer = controls.OfType<Button>().Any(b => b.Text == "Save") ? "Save" : "Open";
                }
                var button = controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer)
                             ?? controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Cancel");
                if (button != null)
                    button.PerformClick();
                else
                    form.Close();
            }
        }

        public void Dispose()
        {
            try
            {
                if (Host.Connect != null)
                    Host.Stop();
            }
            finally
            {
                timer.Dispose();
                SentMail.ForEach(d => Directory.Delete(d, true));
                if (engineLog != null)
                    using (var key = Registry.CurrentUser.CreateSubKey(ProductKey))
                        key.DeleteValue("PluginLog", false);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                Directory.Delete(Dir, true);
            }
        }
    }
}
