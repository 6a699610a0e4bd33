// Stand-in for starting an Office program with the add-in: the command line of the host (see Host.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OfficeHost
{
    public static class Program
    {
        public const string Usage =
@"Usage: OfficeHost <word|excel|powerpoint|outlook> [--version N] [files...] [steps...]

Plays the Office program (version N: 16 by default, 14, 12; 11 = Office 2003, without a ribbon), opens the files,
loads the add-in (the class of Welvitor.OfficeAddin.Net.dll, beside this program, whose ProgId is the program's
LanviTiaProfessional.MS<Program>Addin11): OnConnection, GetCustomUI, OnStartupComplete, the ribbon's onLoad; runs the
steps in order, then closes: OnBeginShutdown, OnDisconnection. Lines of the host start with 'host: '.

Files: Word, Excel, PowerPoint: documents (text files), the last one opened is the active one.
       Outlook: a folder (the current folder; its .eml, .vcf and .ics files are its items) and item files such as
       .eml (the selected items; a file that is not in the current folder is put into it, by default the Inbox).

Steps:
  --click ID              click a ribbon button (a checkBox or toggleButton changes its state)
  --check ID on|off       set a ribbon checkBox or toggleButton
  --pick ID INDEX         pick item INDEX (0-based) of a ribbon dropDown
  --show-ribbon           print the ribbon: labels, pressed checkBoxes, selected items, enabled/visible when false
  --menu CAPTION|PATH     click a command-bar button, by caption or path (""Menu Bar/Welvitor/Create PDF"")
  --list-bars             print the command bars and their controls
  --call METHOD [ARGS...] call the add-in's automation object (AddIn.Object) and print the result; the arguments run
                          to the next --step (string[]: comma-separated; bool: true/false)
  --new TEXT              Word, Excel, PowerPoint: a new, unsaved document holding TEXT (Document1, Book1,
                          Presentation1) becomes the active one
  --select-text TEXT      Word: select TEXT in the active document; Outlook: in the open inspector's editor
  --sheets A,B            Excel: select these sheets of the active workbook (the first is the active sheet)
  --select I,J            Outlook: select items I, J (1-based positions in the current folder)
  --select-attachments A,B
                          Outlook: select these attachments (file names; * = all but the inline ones) of the first
                          selected item, as in the reading pane
  --open I                Outlook: open item I in an inspector
  --event NAME            Outlook: raise SelectionChange, Activate, Deactivate, Close (explorer), InspectorActivate,
                          InspectorDeactivate, InspectorClose (the open inspector; the user closes it);
                          Word: WindowSelectionChange
  --context item|folder|attachments
                          Outlook: raise ItemContextMenuDisplay / FolderContextMenuDisplay /
                          AttachmentContextMenuDisplay with a new context menu (its buttons can then be clicked by --menu)
  --close-context         Outlook: raise ContextMenuClose
  --help                  print this text

Exit code: 0, or 1 when a step failed (unknown, hidden or disabled control, missing menu item, an exception).";

        private static readonly Dictionary<string, int> StepArgs = new Dictionary<string, int>
        {
            ["--click"] = 1, ["--check"] = 2, ["--pick"] = 2, ["--show-ribbon"] = 0, ["--menu"] = 1, ["--list-bars"] = 0,
            ["--call"] = -1, ["--new"] = 1, ["--select-text"] = 1, ["--sheets"] = 1, ["--select"] = 1, ["--select-attachments"] = 1,
            ["--open"] = 1, ["--event"] = 1, ["--context"] = 1, ["--close-context"] = 0,
        };

        [STAThread]
        public static int Main(string[] args)
        {
            int code = Run(args);
            Console.Out.Flush();
            Console.Error.Flush();
            // Office's process ends with whatever threads the add-in left running.
            Environment.Exit(code);
            return code;
        }

        public static int Run(string[] args)
        {
            if (args.Length == 0 || args.Contains("--help") || args.Contains("-h"))
            {
                Console.WriteLine(Usage);
                return args.Length == 0 ? 1 : 0;
            }
            string version = "16";
            var files = new List<string>();
            var steps = new List<string[]>();
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--version" && i + 1 < args.Length)
                    version = args[++i];
                else if (StepArgs.TryGetValue(args[i], out int count))
                {
                    if (count < 0)
                        count = Math.Max(1, args.Skip(i + 1).TakeWhile(a => !StepArgs.ContainsKey(a) && a != "--version").Count());
                    if (i + count >= args.Length)
                        return Fail(args[i] + " needs " + count + " argument(s); see --help");
                    steps.Add(args.Skip(i).Take(count + 1).ToArray());
                    i += count;
                }
                else if (args[i].StartsWith("--", StringComparison.Ordinal))
                    return Fail("unknown option " + args[i] + "; see --help");
                else
                    files.Add(args[i]);
            }

            Host host;
            try
            {
                host = new Host(args[0], version);
                host.Open(files.ToArray());
                host.Start();
            }
            catch (Exception e)
            {
                return Fail("start failed: " + (e is HostException ? e.Message : e.ToString()));
            }

            bool ok = true;
            foreach (var step in steps)
            {
                ok = RunStep(host, step);
                if (!ok)
                    break;
            }
            try
            {
                host.Stop();
            }
            catch (Exception e)
            {
                Fail("shutdown failed: " + e);
                ok = false;
            }
            return ok ? 0 : 1;
        }

        private static bool RunStep(Host host, string[] step)
        {
            try
            {
                switch (step[0])
                {
                    case "--click": return host.Click(step[1]);
                    case "--check": return host.Check(step[1], Host.ParseBool(step[2]));
                    case "--pick": return host.Pick(step[1], int.Parse(step[2], CultureInfo.InvariantCulture));
                    case "--show-ribbon": host.ShowRibbon(Console.Out); return true;
                    case "--menu": return host.Menu(step[1]);
                    case "--list-bars": host.ListBars(Console.Out); return true;
                    case "--call": host.Call(step[1], step.Skip(2).Cast<object>().ToArray()); return true;
                    case "--new": return host.New(step[1]);
                    case "--select-text": return host.SelectText(step[1]);
                    case "--sheets": return host.SelectSheets(step[1].Split(','));
                    case "--select": return host.Select(step[1].Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray());
                    case "--select-attachments": return host.SelectAttachments(step[1].Split(','));
                    case "--open": return host.OpenItem(int.Parse(step[1], CultureInfo.InvariantCulture));
                    case "--event": return host.Raise(step[1]);
                    case "--context": return host.ContextMenu(step[1]);
                    case "--close-context": return host.CloseContextMenu();
                }
                return false;
            }
            catch (Exception e)
            {
                Fail(string.Join(" ", step) + " failed: " + (e is HostException || e is FormatException ? e.Message : e.ToString()));
                return false;
            }
        }

        private static int Fail(string message)
        {
            Console.Error.WriteLine("host: " + message);
            return 1;
        }
    }
}
