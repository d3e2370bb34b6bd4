/*
 * Base for action view models in the display workspace. It adds an ActionBaseChanged event to the
 * display data object base. Subclasses must turn themselves into an IAction entity and report
 * their ActionType, and they call OnActionBaseChanged to notify subscribers.
 */
using System;

using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public abstract class ActionBaseViewModel : DisplayDataObjectViewModel
    {
        public delegate void ActionBaseChangedEventHandler(object                               sender,     EventArgs                               e);                                                          // Action base changed event handler

        // ----------
        // Attributes
        // ----------

        private ActionBaseChangedEventHandler   _actionBaseChangedEventHandler;

        // ------
        // Events
        // ------

        public event ActionBaseChangedEventHandler ActionBaseChanged
        {
            // Lock-free subscribe: take a snapshot of the delegate, combine the new handler into
            // it, and publish the result only if the field still holds the snapshot. If another
            // thread changed the field in between, CompareExchange returns the newer delegate and
            // the loop retries with it, so concurrent subscriptions are not lost.
            add
            {
                var handler = _actionBaseChangedEventHandler;
                ActionBaseChangedEventHandler tmp;
                do
                {
                    tmp = handler;
                    var newHandler  = (ActionBaseChangedEventHandler) Delegate.Combine(tmp, value);
                    handler         = System.Threading.Interlocked.CompareExchange(ref _actionBaseChangedEventHandler, newHandler, tmp);
                } 
                while (handler != tmp);
            }

            // Mirrors the add accessor using Delegate.Remove, with the same retry loop. Removing a
            // handler that was never subscribed leaves the invocation list as it was.
            remove
            {
                var handler = _actionBaseChangedEventHandler;
                ActionBaseChangedEventHandler tmp;
                do
                {
                    tmp         = handler;
                    var newObj  = (ActionBaseChangedEventHandler) Delegate.Remove(tmp, value);
                    handler     = System.Threading.Interlocked.CompareExchange(ref _actionBaseChangedEventHandler, newObj, tmp);
                } 
                while (handler != tmp);
            }
        }

        // -------
        // Methods
        // -------

        protected void OnActionBaseChanged()
        {
            // Handlers get this view model as sender and a null EventArgs, so they must not read
            // e. With no subscribers, nothing is raised.
            if (_actionBaseChangedEventHandler != null)
            {
                _actionBaseChangedEventHandler(this, null);
            }
        }

        // ----------
        // PROPERTIES
        // ----------

        public abstract IAction                 SaveActionModel();

        public abstract ActionType              TypeAction { get; }

    }
}
