// Stand-in for Outlook's side of an add-in (see Host.cs): the folder and items the user looks at, which window has the
// focus (the explorer or the inspector opened last), selections, inspectors, context menus and the window events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeModel.Outlook;

namespace OfficeHost
{
    public partial class Host
    {
        /// <summary>True while the inspector opened (or activated) last has the focus rather than the explorer.</summary>
        private bool inspectorFocused;

        /// <summary>The active inspector when the host last looked: one the program opened or activated since has the focus.</summary>
        private Inspector seenInspector;

        public OfficeModel.Outlook.Application Outlook => Model as OfficeModel.Outlook.Application;

        private Explorer Explorer => (Outlook ?? throw new HostException("Outlook only")).ActiveExplorer ?? throw new HostException("the explorer is closed");

        private Inspector OpenInspector => Outlook.ActiveInspector != null && Outlook.ActiveInspector.IsOpen ? Outlook.ActiveInspector : null;

        /// <summary>Whether an open inspector has the focus (given by the host, or by the program opening or activating one).</summary>
        private bool InspectorHasFocus
        {
            get
            {
                var active = OpenInspector;
                if (active != null && active != seenInspector)
                    inspectorFocused = true;
                seenInspector = active;
                return inspectorFocused && active != null;
            }
        }

        /// <summary>
        /// A folder becomes the explorer's current folder (its item files are its items); the item files given are selected
        /// (a file that is not in the current folder is put into it; without a folder that is the Inbox).
        /// </summary>
        private void OpenOutlook(string[] paths)
        {
            foreach (var directory in paths.Where(Directory.Exists))
            {
                var folder = Outlook.OpenFolder(directory);
                Say("folder {0}: {1} items", folder.Name, folder.Items.List.Count);
            }
            var selected = new List<object>();
            foreach (var file in paths.Where(p => !Directory.Exists(p)))
            {
                if (!File.Exists(file))
                    throw new HostException("no file or folder " + file);
                var folder = Explorer.CurrentFolder;
                var item = folder.Find(file);
                if (item == null)
                {
                    item = Outlook.LoadItem(file);
                    folder.Add(item);
                }
                selected.Add(item);
            }
            if (selected.Count > 0)
            {
                Explorer.Select(selected.ToArray());
                Say("selected {0} of {1} items in {2}", selected.Count, Explorer.CurrentFolder.Items.List.Count, Explorer.CurrentFolder.Name);
            }
        }

        /// <summary>The window a ribbon control is in: the open inspector that has the focus, else the explorer.</summary>
        private object OutlookWindow()
        {
            return InspectorHasFocus ? (object)OpenInspector : Outlook.ActiveExplorer;
        }

        /// <summary>What a context menu of the ribbon XML is opened on.</summary>
        private object OutlookContextMenuContext(string idMso)
        {
            switch (idMso)
            {
                case "ContextMenuAttachments":
                    return Explorer.AttachmentSelection;
                case "ContextMenuMailItem":
                case "ContextMenuMultipleItems":
                    return new Selection(Explorer.Selection);
                case "ContextMenuFolder":
                    return Explorer.CurrentFolder;
                case "ContextMenuText":
                    return OpenInspector;
                default:
                    return OutlookWindow();
            }
        }

        /// <summary>Whether the user can open that context menu now (on attachments: selects them when none are).</summary>
        private bool CanOpenOutlookContextMenu(string idMso)
        {
            switch (idMso)
            {
                case "ContextMenuAttachments": return AttachmentsForMenu().Items.Count > 0;
                case "ContextMenuMailItem": return Explorer.Selection.Count == 1;
                case "ContextMenuMultipleItems": return Explorer.Selection.Count > 1;
                case "ContextMenuText": return OpenInspector != null;
                default: return true;
            }
        }

        /// <summary>The attachments a context menu is opened on: those selected, else every attachment of the first selected item.</summary>
        private AttachmentSelection AttachmentsForMenu()
        {
            if (Explorer.AttachmentSelection.Items.Count == 0 && Explorer.Selection.Count > 0)
                Explorer.SelectAttachments();
            return Explorer.AttachmentSelection;
        }

        /// <summary>The context menu shown now, the bars of the focused window, then those of the other windows.</summary>
        private IEnumerable<(string Window, OfficeModel.CommandBar Bar)> OutlookBars()
        {
            bool inspectorHasFocus = InspectorHasFocus;
            var windows = new List<(string, OfficeModel.CommandBars)>();
            if (Outlook.ActiveExplorer != null)
                windows.Add(("Explorer", Outlook.ActiveExplorer.CommandBars));
            foreach (var inspector in Outlook.Inspectors.Items.OrderByDescending(i => i == OpenInspector))
                windows.Insert(inspectorHasFocus && inspector == OpenInspector ? 0 : windows.Count, ("Inspector '" + Describe(inspector.CurrentItem) + "'", inspector.CommandBars));
            var bars = windows.SelectMany(w => w.Item2.Bars.Select(b => (w.Item1, b)));
            return Outlook.ContextMenu == null ? bars : new[] { ("Context menu", Outlook.ContextMenu) }.Concat(bars);
        }

        private bool SelectOutlookText(string text)
        {
            var inspector = OpenInspector ?? throw new HostException("no inspector is open");
            if (!inspector.SelectText(text))
                throw new HostException("'" + text + "' is not in the text of '" + Describe(inspector.CurrentItem) + "'");
            Say("selected '{0}' in '{1}'", text, Describe(inspector.CurrentItem));
            return true;
        }

        /// <summary>Outlook: selects the items at these 1-based positions of the current folder (the explorer gets the focus).</summary>
        public bool Select(params int[] positions)
        {
            return Step("select", () =>
            {
                var items = positions.Select(Item).ToArray();
                FocusExplorer();
                Explorer.Select(items);
                Say("selected {0}", string.Join(", ", positions.Select(p => p + " '" + Describe(Item(p)) + "'")));
                return true;
            });
        }

        /// <summary>Outlook: selects attachments of the first selected item (by file name; none or "*": every attachment that is not inline).</summary>
        public bool SelectAttachments(params string[] fileNames)
        {
            return Step("select attachments", () =>
            {
                try { Explorer.SelectAttachments(fileNames.Where(n => n != "*").ToArray()); }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException) { throw new HostException(e.Message); }
                Say("selected attachments {0}", string.Join(", ", Explorer.AttachmentSelection.Items.Select(a => a.FileName)));
                return true;
            });
        }

        /// <summary>
        /// Outlook: opens the item at this 1-based position of the current folder in an inspector, as a double click on it
        /// in the explorer does (it becomes the selected item; the item's Open event, NewInspector, the inspector's
        /// Activate), which takes the focus from the explorer (Deactivate).
        /// </summary>
        public bool OpenItem(int position)
        {
            return Step("open item", () =>
            {
                var item = Item(position);
                if (!Explorer.Selection.Contains(item))
                    Explorer.Select(item);
                bool fromExplorer = !InspectorHasFocus;
                var inspector = Outlook.OpenInspector(item);
                if (inspector == null)
                {
                    Say("opening '{0}' was cancelled", Describe(item));
                    return true;
                }
                inspectorFocused = true;
                seenInspector = inspector;
                if (fromExplorer)
                    Outlook.ActiveExplorer?.RaiseDeactivate();
                Say("opened {0} '{1}' in an inspector ({2})", position, Describe(item), inspector.EditorType);
                return true;
            });
        }

        /// <summary>
        /// Raises an event as the user's action would: explorer SelectionChange, Activate, Deactivate, Close; the open
        /// inspector's InspectorActivate, InspectorDeactivate, InspectorClose (the user closes it); Word's WindowSelectionChange.
        /// </summary>
        public bool Raise(string name)
        {
            return Step("event " + name, () =>
            {
                Say("event {0}", name);
                if (Word != null && name == "WindowSelectionChange")
                {
                    Word.RaiseWindowSelectionChange();
                    return true;
                }
                if (Outlook == null)
                    throw new HostException("event " + name + ": Outlook only (Word: WindowSelectionChange)");
                switch (name)
                {
                    case "SelectionChange": Explorer.RaiseSelectionChange(); break;
                    case "Activate": FocusExplorer(true); break;
                    case "Deactivate": Explorer.RaiseDeactivate(); break;
                    case "Close": Explorer.RaiseClose(); break;
                    case "InspectorActivate":
                        var inspector = OpenInspector ?? throw new HostException("no inspector is open");
                        if (!InspectorHasFocus)
                            Outlook.ActiveExplorer?.RaiseDeactivate();
                        inspectorFocused = true;
                        inspector.Activate();
                        break;
                    case "InspectorDeactivate": (OpenInspector ?? throw new HostException("no inspector is open")).RaiseDeactivate(); break;
                    case "InspectorClose":
                        var closing = OpenInspector ?? throw new HostException("no inspector is open");
                        bool focused = InspectorHasFocus;
                        closing.Close();
                        if (closing.IsOpen || !focused)
                            break;
                        inspectorFocused = false;
                        seenInspector = OpenInspector;
                        Outlook.ActiveExplorer?.RaiseActivate();
                        break;
                    default: throw new HostException("unknown event " + name);
                }
                return true;
            });
        }

        /// <summary>
        /// Outlook: shows a new context menu and raises ItemContextMenuDisplay (item), FolderContextMenuDisplay (folder) or
        /// AttachmentContextMenuDisplay (attachments); Menu can then click the buttons the add-in put on it.
        /// </summary>
        public bool ContextMenu(string kind)
        {
            return Step("context menu " + kind, () =>
            {
                if (Outlook == null)
                    throw new HostException("context menus: Outlook only");
                Say("context menu {0}", kind);
                switch (kind)
                {
                    case "item": Outlook.RaiseItemContextMenuDisplay(); break;
                    case "folder": Outlook.RaiseFolderContextMenuDisplay(); break;
                    case "attachments":
                        if (AttachmentsForMenu().Items.Count == 0)
                            throw new HostException("no attachment is selected or in the selected item");
                        Outlook.RaiseAttachmentContextMenuDisplay();
                        break;
                    default: throw new HostException("context menu: item, folder or attachments");
                }
                Outlook.ContextMenu.Visible = true;
                return true;
            });
        }

        /// <summary>Outlook: closes the context menu shown (ContextMenuClose).</summary>
        public bool CloseContextMenu()
        {
            return Step("close context menu", () =>
            {
                if (Outlook?.ContextMenu == null)
                    throw new HostException("no context menu is shown");
                Say("close context menu");
                Outlook.RaiseContextMenuClose();
                return true;
            });
        }

        /// <summary>
        /// The explorer gets the focus: the focused inspector is deactivated, the explorer activated (always when the user
        /// activates it, else only when it did not have the focus).
        /// </summary>
        private void FocusExplorer(bool always = false)
        {
            bool had = !InspectorHasFocus;
            if (!had)
                OpenInspector.RaiseDeactivate();
            inspectorFocused = false;
            seenInspector = OpenInspector;
            if (always || !had)
                Explorer.RaiseActivate();
        }

        private OutlookItem Item(int position)
        {
            var items = Explorer.CurrentFolder.Items.List;
            if (position < 1 || position > items.Count)
                throw new HostException("no item " + position + " in " + Explorer.CurrentFolder.Name + " (" + items.Count + " items)");
            return items[position - 1];
        }

        private static string Describe(OutlookItem item) => item == null ? "" : item.Subject;
    }
}
