// Stand-in for the NetOffice library (the managed wrappers of the Office programs' COM objects) and for the
// Office programs behind it, written from the add-in's calls. Two layers:
// - NetOffice.* : the wrapper classes the add-in uses. A wrapper holds the "COM object" it wraps in UnderlyingObject
//   and forwards to it; wrapping the same object twice gives two views of one thing, as with real COM proxies.
// - OfficeModel.* : the programs themselves (documents are plain text files, mails are .eml files), which the host
//   program (stubs/OfficeHost) creates and drives. A model class is named after the Office coclass it plays, so the
//   name of its COM class interface is "_" + that name (e.g. "_Document"), as .NET names class interfaces.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NetOffice
{
    /// <summary>
    /// A wrapped COM object.
    /// </summary>
    public interface ICOMObject : IDisposable
    {
        object UnderlyingObject { get; }
    }

    /// <summary>
    /// Base of every wrapper: holds the wrapped object until it is disposed, and the event handlers the wrapper
    /// attached to it, which Dispose(true) detaches as NetOffice's event bindings do.
    /// </summary>
    public class COMObject : ICOMObject
    {
        private readonly List<Action> eventBindings = new List<Action>();

        public COMObject(ICOMObject parentObject, object comProxy)
        {
            ParentObject = parentObject;
            UnderlyingObject = comProxy is COMObject wrapper ? wrapper.UnderlyingObject : comProxy;
        }

        public ICOMObject ParentObject { get; }

        public object UnderlyingObject { get; private set; }

        /// <summary>
        /// Records how to detach a handler that this wrapper attached to the wrapped object.
        /// </summary>
        protected void BindEvent(Action detach)
        {
            eventBindings.Add(detach);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool disposeEventBinding)
        {
            if (disposeEventBinding)
            {
                eventBindings.ForEach(detach => detach());
                eventBindings.Clear();
            }
            UnderlyingObject = null;
        }

        public override string ToString()
        {
            return GetType().FullName + (UnderlyingObject == null ? " (disposed)" : "");
        }
    }
}

namespace NetOffice.Tools
{
    internal static class NamespaceMarker { }
}

namespace OfficeModel
{
    /// <summary>
    /// What the native engine stand-in (stubs/Framework10) calls on a document object handed to it: the object writes
    /// its printable text, UTF-8, to the given file; what is the engine's choice of what to print (Excel: the sheets,
    /// PowerPoint: the layout; see the documents' PrintableText).
    /// </summary>
    [ComVisible(true), Guid("5B7D2E1A-4C3F-4E8B-9D61-2A7F0C9E3B14"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPrintableDocument
    {
        void PrintTo([MarshalAs(UnmanagedType.LPWStr)] string path, int what);
    }
}
