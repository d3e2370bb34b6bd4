/*
 * Exposes an event action as a combo-box property whose value is an ActionType, and keeps a
 * matching navigation or function view model as its single sub-property. Changing the selection
 * builds a fresh, empty view model of that type. Assigning Action disposes the old view model and
 * rebuilds the sub-property list through ActionBaseChanged. SaveToModel turns the current view
 * model back into an IAction, and Dispose detaches and disposes it.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    public class ActionSelectorProperty : ComboBoxProperty
    {
        private ActionBaseViewModel _action;

        /// <summary>
        /// Selects Navigation without creating any action view model.
        /// </summary>
        public ActionSelectorProperty()
            : base("Action", ActionType.Navigation)
        {
        }

        /// <summary>
        /// The action's exact runtime type picks both the combo value and the view model, so
        /// subclasses of KP_Navigation or KP_Function throw, and a null action throws before the
        /// body runs.
        /// </summary>
        public ActionSelectorProperty(IAction action)
            : base("Action", typeof(KP_Navigation) == action.GetType() ? ActionType.Navigation : ActionType.Function)
        {
            if (typeof(KP_Navigation) == action.GetType())
            {
                this.Action = new NavigationViewModel((KP_Navigation) action);
            }
            else if (typeof(KP_Function) == action.GetType())
            {
                this.Action = new FunctionViewModel((KP_Function) action);
            }
            else
            {
                throw new SystemException("Unknown type of IAction");
            }

            if (Action != null)
            {
                this.ActionBaseChanged(this.Action, null);
                Action.ActionBaseChanged += ActionBaseChanged;
            }
        }

        /// <summary>
        /// The source must have a non-null Action, since GetCopy is called on it.
        /// </summary>
        public ActionSelectorProperty(ActionSelectorProperty actionSelector)
            : base(actionSelector)
        {
            // The copy gets its own copy of the source's action object.
            this.Action = (ActionBaseViewModel) actionSelector.Action.GetCopy();
            this.ActionBaseChanged(Action, null);
            Action.ActionBaseChanged += ActionBaseChanged;
        }

        /// <summary>
        /// Leaves validator owners unchanged; the action's owner is set in ActionBaseChanged
        /// instead.
        /// </summary>
        public override void SetValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {
        }

        public ActionType TypeAction
        {
            get { return (ActionType) this.Value; }
            set { this.Value = value; }
        }

        public ActionBaseViewModel Action
        {
            get { return this._action; }
            set
            {
                // Assigning the current instance again does nothing, so that instance is not
                // disposed.
                if (this._action != value)
                {
                    // Keeps the combo value matching the view model; for example, assigning a
                    // FunctionViewModel while Navigation is selected switches the combo to
                    // Function.
                    if (value != null && this.TypeAction != value.TypeAction)
                    {
                        this.TypeAction = value.TypeAction;
                    }

                    // Unsubscribing before Dispose stops the retired view model from rebuilding
                    // this property's sub-properties.
                    if (this._action != null)
                    {
                        this._action.ActionBaseChanged -= ActionBaseChanged;
                        this._action.Dispose();
                    }

                    this.ClearSubProperties();
                    this._action = value;
                    if (this._action != null)
                    {
                        // Sets the validator owner and sub-properties for the new view model at
                        // once, before listening to its events.
                        this.ActionBaseChanged(this._action, null);
                        this._action.ActionBaseChanged += ActionBaseChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the selection changes: any previous parameters are discarded and replaced by
        /// an empty view model of the selected type, or by null for any other ActionType.
        /// </summary>
        protected override void OnPropertyChanged()
        {
            if (Action != null)
            {
                this.Action.Dispose();
            }

            switch (TypeAction)
            {
                case ActionType.Navigation:
                    this.Action = new NavigationViewModel();
                    break;

                case ActionType.Function:
                    this.Action = new FunctionViewModel();
                    break;
                default:
                    this.Action = null;
                    break;
            }
            base.OnPropertyChanged();
        }

        private void ActionBaseChanged(object sender, EventArgs e)
        {
            // Ignores events from a view model that is no longer the current Action.
            if (sender != null && sender == this.Action)
            {
                this.Action.SetValidatorOwner(this.Page, this);
                this.ClearSubProperties();
                this.AddSubProperty(this.Action);
            }
        }

        /// <summary>
        /// Returns null when no action is selected.
        /// </summary>
        public IAction SaveToModel()
        {
            if (this.Action != null)
            {
                return this.Action.SaveActionModel();
            }

            return null;
        }

        public void SetCleanValidatorOwner(DisplayPage page, IDisplayValidator parent, Enum.ApplicationOwnerType applicationOwnerType)
        {
            // For a function, entries from index 1 onward are checked, and only
            // ParameterSelectorProperty entries with a DataObject get the owner; a null action
            // does nothing.
            if (this.Action is FunctionViewModel)
            {
                // for each parameters
                if (this.Action.Count > 1)
                {
                    for (int i = 1; i < this.Action.Count; i++)
                    {
                        var property = this.Action[i] as ParameterSelectorProperty;
                       
                        if (property != null && property.DataObject != null)
                        {
                            property.DataObject.SetCleanValidatorOwner(page, parent, applicationOwnerType);
                        }
                    }
                }

                return;
            }

            if (this.Action is NavigationViewModel)
            {
                this.Action.SetCleanValidatorOwner(page, parent, applicationOwnerType);
            }
        }

        /// <summary>
        /// Detaches the handler before disposing the action.
        /// </summary>
        public override void Dispose()
        {
            if (this._action != null)
            {
                this._action.ActionBaseChanged -= this.ActionBaseChanged;
                this._action.Dispose();
            }

            base.Dispose();
        }
    }
}
