/*
 * Ties add-in behaviour to one Outlook inspector window. The constructor hooks the inspector's COM
 * events and then calls the virtual Initialize, so subclass setup runs after the hooks exist.
 * Activate and deactivate are passed on through the Activated and DeActivated events. When the
 * inspector closes, the subclass Close runs first, every hook is removed, the inspector is
 * disposed and a collection is forced, and Closed then reports the wrapper's Id so its owner can
 * drop it. GetWrapper is the factory and only ever yields a MailItemWrapper.
 */
using System;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi;

namespace Welvitor.OfficeAddin.Net.Wrappers
{
    internal abstract class InspectorWrapper
    {
        public event InspectorWrapperClosedEventHandler Closed;
        public event InspectorWrapperActivatedEventHandler Activated;
        public event InspectorWrapperDeActivatedEventHandler DeActivated;

        public InspectorWrapper(Inspector inspector, bool isMailInspector)
        {
            // A new Guid for each wrapper is the key reported by Activated and Closed, so owners
            // can tell wrappers apart.
            Id               = Guid.NewGuid();
            Inspector        = inspector;
            IsMailInspector  = isMailInspector;

            Inspector.CloseEvent            += Inspector_Close;
            Inspector.ActivateEvent         += Activate;
            Inspector.DeactivateEvent       += Deactivate;
            Inspector.BeforeMaximizeEvent   += BeforeMaximize;
            Inspector.BeforeMinimizeEvent   += BeforeMinimize;
            Inspector.BeforeMoveEvent       += BeforeMove;
            Inspector.BeforeSizeEvent       += BeforeSize;
            Inspector.PageChangeEvent       += PageChange;

            // Initialize is virtual and runs inside the base constructor, before a derived
            // constructor's body, so fields that a subclass assigns there (such as
            // MailItemWrapper.RibbonUI) are still unset when it runs.
            Initialize();
        }

        #region PROPERTIES

        public Guid Id { get; private set; }

        public bool IsMailInspector{ get; private set; }

        public Inspector Inspector { get; private set; }

        #endregion

        #region EVENTS HANDLERS


        private void Inspector_Close()
        {
            // The subclass Close runs while Inspector is still set, since it is nulled further
            // down.
            Close();

            Inspector.CloseEvent            -= Inspector_Close;
            Inspector.ActivateEvent         -= Activate;
            Inspector.DeactivateEvent       -= Deactivate;
            Inspector.BeforeMaximizeEvent   -= BeforeMaximize;
            Inspector.BeforeMinimizeEvent   -= BeforeMinimize;
            Inspector.BeforeMoveEvent       -= BeforeMove;
            Inspector.BeforeSizeEvent       -= BeforeSize;
            Inspector.PageChangeEvent       -= PageChange;

            Inspector.Dispose();
            Inspector = null;

            // Forces a collection and waits for finalizers, so COM wrappers that are no longer
            // referenced are released before the owner is notified.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (Closed != null)
            {
                Closed.Invoke(Id, IsMailInspector);
            }
        }

        protected virtual void Initialize()
        {

        }

        protected virtual void PageChange(ref string ActivePageName)
        {

        }

        protected virtual void BeforeSize(ref bool Cancel)
        {

        }

        protected virtual void BeforeMove(ref bool Cancel)
        {

        }

        protected virtual void BeforeMinimize(ref bool Cancel)
        {

        }

        protected virtual void BeforeMaximize(ref bool Cancel)
        {

        }

        protected virtual void Deactivate()
        {
            if (DeActivated != null)
            {
                DeActivated.Invoke(Inspector);
            }
        }

        protected virtual void Activate()
        {
            if (Activated != null)
            {
                Activated.Invoke(Inspector, Id);
            }
        }

        protected virtual void Close()
        {

        }

        #endregion

        #region STATIC METHODS

        public static InspectorWrapper GetWrapper(Inspector inspector, NetOffice.OfficeApi.IRibbonUI ribbonUI, bool isMailInspector)
        {
            if (inspector != null && (inspector.CurrentItem != null))
            {
                return new MailItemWrapper(inspector, ribbonUI, isMailInspector);
            }

            return null;
        }

        #endregion

        #region IUI

        public virtual void SetupClassicGui(IUIClassicEventHandler eventHandler, bool bIsVisibleToolBar)
        {

        }

        #endregion
    }
}
