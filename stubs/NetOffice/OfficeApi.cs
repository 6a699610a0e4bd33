// Stand-in for NetOffice.OfficeApi (the shared Office library: command bars, ribbon interfaces, document properties),
// and the command bars of the Office programs behind it (OfficeModel).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }

    public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }

    public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarPopup = 5 }

    /// <summary>
    /// These enums hold only a few members each, unlike Office's, which also have values such as
    /// msoCTrue (1) and msoTriStateMixed (-2) in MsoTriState, msoBarFloating (4) and msoBarMenuBar
    /// (6) in MsoBarPosition, and many more control types in MsoControlType.
    /// </summary>
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
}

namespace NetOffice.OfficeApi.Tools
{
    internal static class NamespaceMarker { }
}

namespace NetOffice.OfficeApi.Behind
{
    internal static class NamespaceMarker { }
}

namespace NetOffice.OfficeApi.Events
{
    internal static class NamespaceMarker { }
}

namespace NetOffice.OfficeApi
{
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public delegate void CommandBarButton_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : COMObject, IEnumerable<CommandBar>
    {
        public CommandBars(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.CommandBars Model => (OfficeModel.CommandBars)UnderlyingObject;

        public int Count => Model.Bars.Count;

        public CommandBar this[object index] => Wrap(index is int i ? Model.Bars[i - 1] : Model.Find((string)index));

        /// <summary>
        /// Position and MenuBar are ignored here, unlike Office, where they place the new bar and
        /// can make it a menu bar. A missing or non-string Name gives a bar named "", and Temporary
        /// counts only when it is the bool true.
        /// </summary>
        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            return Wrap(Model.Add(Name as string ?? "", Temporary is bool temporary && temporary));
        }

        private CommandBar Wrap(OfficeModel.CommandBar bar)
        {
            if (bar == null)
                throw new ArgumentException("No command bar of that name.");
            return new CommandBar(this, bar);
        }

        public IEnumerator<CommandBar> GetEnumerator() => Model.Bars.Select(b => new CommandBar(this, b)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommandBar : COMObject
    {
        public CommandBar(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.CommandBar Model => (OfficeModel.CommandBar)UnderlyingObject;

        public string Name => Model.Name;

        public bool Visible { get => Model.Visible; set => Model.Visible = value; }

        public CommandBarControls Controls => new CommandBarControls(this, Model.Controls);

        /// <summary>
        /// Only Tag is matched in this stub. Type, Id and Visible are ignored, unlike Office, where
        /// each given criterion narrows the search. A Tag that is not a string is compared as null,
        /// and Recursive counts only when it is the bool true.
        /// </summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            var found = Model.Controls.Find(c => Equals(c.Tag, Tag as string), Recursive is bool recursive && recursive);
            return found == null ? null : CommandBarControl.Wrap(this, found);
        }

        public void Delete() => Model.Delete();
    }

    public class CommandBarControls : COMObject, IEnumerable<CommandBarControl>
    {
        public CommandBarControls(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private OfficeModel.CommandBarControls Model => (OfficeModel.CommandBarControls)UnderlyingObject;

        public int Count => Model.Items.Count;

        /// <summary>
        /// By 1-based position or by caption; a missing control throws, as in Office.
        /// </summary>
        public CommandBarControl this[object index]
        {
            get
            {
                var control = index is int i ? Model.Items.ElementAtOrDefault(i - 1) : Model.Items.FirstOrDefault(c => c.Caption == (string)index);
                if (control == null)
                    throw new ArgumentException("No control " + index + " on this bar.");
                return CommandBarControl.Wrap(this, control);
            }
        }

        /// <summary>
        /// Id, Parameter and Temporary are ignored here, unlike Office, where an Id adds that
        /// built-in control. A Type that is not an MsoControlType gives a button, and Before counts
        /// only when it is an int.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            var type = Type is MsoControlType t ? t : MsoControlType.msoControlButton;
            return CommandBarControl.Wrap(this, Model.Add(type, Before is int before ? before : 0));
        }

        public IEnumerator<CommandBarControl> GetEnumerator() => Model.Items.Select(c => CommandBarControl.Wrap(this, c)).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CommandBarControl : COMObject
    {
        public CommandBarControl(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        protected OfficeModel.CommandBarControl Model => (OfficeModel.CommandBarControl)UnderlyingObject;

        internal static CommandBarControl Wrap(ICOMObject parent, OfficeModel.CommandBarControl control)
        {
            return control.Type == MsoControlType.msoControlPopup ? (CommandBarControl)new CommandBarPopup(parent, control) : new CommandBarButton(parent, control);
        }

        public MsoControlType Type => Model.Type;

        public string Caption { get => Model.Caption; set => Model.Caption = value; }

        public string Tag { get => Model.Tag; set => Model.Tag = value; }

        public string TooltipText { get => Model.TooltipText; set => Model.TooltipText = value; }

        public bool Visible { get => Model.Visible; set => Model.Visible = value; }

        public bool BeginGroup { get => Model.BeginGroup; set => Model.BeginGroup = value; }

        public void Delete() => Model.Delete();
    }

    public class _CommandBarButton : CommandBarControl
    {
        public _CommandBarButton(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public MsoButtonStyle Style { get => Model.Style; set => Model.Style = value; }

        public stdole.Picture Picture { get => Model.Picture as stdole.Picture; set => Model.Picture = value; }

        public stdole.Picture Mask { get => Model.Mask as stdole.Picture; set => Model.Mask = value; }
    }

    public class CommandBarButton : _CommandBarButton
    {
        public CommandBarButton(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public event CommandBarButton_ClickEventHandler ClickEvent
        {
            add
            {
                var model = Model;
                model.Click += value;
                BindEvent(() => model.Click -= value);
            }
            remove { Model.Click -= value; }
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarPopup(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public CommandBarControls Controls => new CommandBarControls(this, Model.Controls);
    }

    public class DocumentProperty : COMObject
    {
        public DocumentProperty(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private KeyValuePair<string, object> Model => (KeyValuePair<string, object>)UnderlyingObject;

        public string Name => Model.Key;

        public object Value => Model.Value;
    }

    /// <summary>
    /// The built-in properties of a document: wraps a name/value dictionary of the document.
    /// </summary>
    public class DocumentProperties : COMObject, IEnumerable
    {
        public DocumentProperties(ICOMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        private IDictionary<string, object> Model => (IDictionary<string, object>)UnderlyingObject;

        public int Count => Model.Count;

        public IEnumerator GetEnumerator() => Model.Select(p => new DocumentProperty(this, p)).ToList().GetEnumerator();
    }
}

namespace OfficeModel
{
    using NetOffice.OfficeApi;

    /// <summary>
    /// The command bars of a program window; the built-in bars named at creation always exist and are shown.
    /// </summary>
    public class CommandBars
    {
        public CommandBars(params string[] builtInBars)
        {
            foreach (var name in builtInBars)
                Bars.Add(new CommandBar(this, name, false) { Visible = true });
        }

        public List<CommandBar> Bars { get; } = new List<CommandBar>();

        public CommandBar Find(string name) => Bars.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));

        public CommandBar Add(string name, bool temporary)
        {
            if (Find(name) != null)
                throw new ArgumentException("A command bar named " + name + " exists already.");
            var bar = new CommandBar(this, name, temporary);
            Bars.Add(bar);
            return bar;
        }

        /// <summary>
        /// Every control of every bar, depth first, with its path ("Menu Bar/Welvitor/Create PDF").
        /// </summary>
        public IEnumerable<(string Path, CommandBarControl Control, bool Visible)> AllControls()
        {
            return Bars.SelectMany(b => b.Controls.Walk(b.Name, true));
        }
    }

    public class CommandBar
    {
        private readonly CommandBars owner;

        public CommandBar(CommandBars owner, string name, bool temporary)
        {
            this.owner = owner;
            Name = name;
            Temporary = temporary;
        }

        public string Name { get; }

        public bool Temporary { get; }

        public bool Visible { get; set; }

        public CommandBarControls Controls { get; } = new CommandBarControls();

        public void Delete() => owner.Bars.Remove(this);
    }

    public class CommandBarControls
    {
        public List<CommandBarControl> Items { get; } = new List<CommandBarControl>();

        /// <summary>
        /// Adds a control before the 1-based position <paramref name="before"/>, or at the end when it is 0.
        /// </summary>
        public CommandBarControl Add(MsoControlType type, int before)
        {
            var control = new CommandBarControl(this, type);
            Items.Insert(before >= 1 && before <= Items.Count ? before - 1 : Items.Count, control);
            return control;
        }

        public CommandBarControl Find(Func<CommandBarControl, bool> match, bool recursive)
        {
            foreach (var control in Items)
            {
                if (match(control))
                    return control;
                var inner = recursive && control.Controls != null ? control.Controls.Find(match, true) : null;
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>
        /// These controls and those of their popups, depth first, with their paths below <paramref name="path"/>; a control
        /// counts as visible when it and every popup above it are (<paramref name="visible"/> for the level above).
        /// </summary>
        public IEnumerable<(string Path, CommandBarControl Control, bool Visible)> Walk(string path, bool visible)
        {
            foreach (var control in Items.ToList())
            {
                string name = path + "/" + control.Text;
                yield return (name, control, visible && control.Visible);
                if (control.Controls != null)
                    foreach (var inner in control.Controls.Walk(name, visible && control.Visible))
                        yield return inner;
            }
        }
    }

    public class CommandBarControl
    {
        private readonly CommandBarControls owner;

        public CommandBarControl(CommandBarControls owner, MsoControlType type)
        {
            this.owner = owner;
            Type = type;
            Visible = true;
            Controls = type == MsoControlType.msoControlPopup ? new CommandBarControls() : null;
        }

        public MsoControlType Type { get; }
        public string Caption { get; set; }
        public string Tag { get; set; }
        public string TooltipText { get; set; }
        public bool Visible { get; set; }
        public bool BeginGroup { get; set; }
        public MsoButtonStyle Style { get; set; }
        public object Picture { get; set; }
        public object Mask { get; set; }

        /// <summary>The controls of a popup; null for a button.</summary>
        public CommandBarControls Controls { get; }

        /// <summary>What the user sees: the caption, or the tooltip of an icon-only toolbar button.</summary>
        public string Text => string.IsNullOrEmpty(Caption) ? TooltipText : Caption;

        public event CommandBarButton_ClickEventHandler Click;

        public void Delete() => owner.Items.Remove(this);

        /// <summary>
        /// A click by the user: raises the button's Click event.
        /// </summary>
        public void Execute()
        {
            bool cancelDefault = false;
            Click?.Invoke(new CommandBarButton(null, this), ref cancelDefault);
        }
    }
}
