using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    /// <summary>
    /// Pto view models for pto FBs
    /// </summary>
    public class McMoveRelativePtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// These fields hold the edited values; the function block itself is only written by
        /// SaveCurrentViewModel, so the fields are the pending, unsaved state.
        /// </summary>
        private int distance;
        private int velocity;
        private int acceleration;
        private int deceleration;
        private int jerkRatio;
        private BufferMode bufferMode;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mcMoveRelPto">Mc Move relative pto</param>
        public McMoveRelativePtoViewModel(McMoveRelativePto mcMoveRelPto)
            : base(mcMoveRelPto)
        {
            // A null block leaves every field at its default; the property accessors below would
            // still dereference the missing block, so such a view model cannot raise change
            // notifications.
            if (mcMoveRelPto != null)
            {
                // The private McMoveRelativePto property is used rather than the parameter, so
                // this relies on the base constructor having stored the block as
                // AssociatedFunctionBlock.
                distance = McMoveRelativePto.Distance.Value;
                velocity = McMoveRelativePto.Velocity.Value;
                acceleration = McMoveRelativePto.Acceleration.Value;
                deceleration = McMoveRelativePto.Deceleration.Value;
                jerkRatio = McMoveRelativePto.JerkRatio.Value;
                bufferMode = McMoveRelativePto.BufferMode.Value;
            }
        }

        /// <summary>
        /// Resolves to null if the associated block is not an McMoveRelativePto, and every member
        /// that uses it would then throw.
        /// </summary>
        private McMoveRelativePto McMoveRelativePto
        {
            get { return AssociatedFunctionBlock as McMoveRelativePto; }
        }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <value>The distance.</value>
        public int Distance
        {
            get
            {
                return distance;
            }
            set
            {
                distance = value;
                // The notification uses the model's own value property name rather than
                // "Distance", so bindings and OnModelPropertyChanged share one naming scheme.
                OnPropertyChanged(McMoveRelativePto.Distance.ValuePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the velocity.
        /// </summary>
        /// <value>The velocity.</value>
        public int Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                velocity = value;
                OnPropertyChanged(McMoveRelativePto.Velocity.ValuePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the acceleration.
        /// </summary>
        /// <value>The acceleration.</value>
        public int Acceleration
        {
            get
            {
                return acceleration;
            }
            set
            {
                acceleration = value;
                OnPropertyChanged(McMoveRelativePto.Acceleration.ValuePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the deceleration.
        /// </summary>
        /// <value>The deceleration.</value>
        public int Deceleration
        {
            get
            {
                return deceleration;
            }
            set
            {
                deceleration = value;
                OnPropertyChanged(McMoveRelativePto.Deceleration.ValuePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the jerk ratio.
        /// </summary>
        /// <value>The jerk ratio.</value>
        public int JerkRatio
        {
            get
            {
                return jerkRatio;
            }
            set
            {
                jerkRatio = value;
                OnPropertyChanged(McMoveRelativePto.JerkRatio.ValuePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the buffer mode.
        /// </summary>
        /// <value>The bufferMode.</value>
        public BufferMode BufferMode
        {
            get
            {
                return bufferMode;
            }
            set
            {
                bufferMode = value;
                OnPropertyChanged(McMoveRelativePto.BufferMode.ValuePropertyName);
            }
        }

        #region Method Overrides

        /// <summary>
        /// Virtualizes the currently edited function block.
        /// </summary>
        /// <returns>The virtualized FB</returns>
        public override Entities.PLCObjects.FunctionBlocks.IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // Values are copied from the view model into the virtual copy returned by the base
            // class, so the live block stays untouched until the edit is saved.
            var mcMoveRelPto = base.VirtualizeCurrentFunctionBlock() as McMoveRelativePto;
            mcMoveRelPto.Distance.Value = Distance;
            mcMoveRelPto.Velocity.Value = Velocity;
            mcMoveRelPto.Acceleration.Value = Acceleration;
            mcMoveRelPto.Deceleration.Value = Deceleration;
            mcMoveRelPto.JerkRatio.Value = JerkRatio;
            mcMoveRelPto.BufferMode.Value = BufferMode;

            return mcMoveRelPto;
        }

        /// <summary>
        /// This is invoked when when an associated IFunction Model value changes.
        /// The view model can report whether it is still valid, and its IFunction block property should be updated accordingly.
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event args of the change</param>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // Each branch copies one model value back through its setter, which raises the same
            // property name again for the view.
            if (e.PropertyName == McMoveRelativePto.Distance.ValuePropertyName)
            {
                Distance = McMoveRelativePto.Distance.Value;
            }

            if (e.PropertyName == McMoveRelativePto.Velocity.ValuePropertyName)
            {
                Velocity = McMoveRelativePto.Velocity.Value;
            }

            if (e.PropertyName == McMoveRelativePto.Acceleration.ValuePropertyName)
            {
                Acceleration = McMoveRelativePto.Acceleration.Value;
            }

            if (e.PropertyName == McMoveRelativePto.Deceleration.ValuePropertyName)
            {
                Deceleration = McMoveRelativePto.Deceleration.Value;
            }

            if (e.PropertyName == McMoveRelativePto.JerkRatio.ValuePropertyName)
            {
                JerkRatio = McMoveRelativePto.JerkRatio.Value;
            }

            if (e.PropertyName == McMoveRelativePto.BufferMode.ValuePropertyName)
            {
                BufferMode = McMoveRelativePto.BufferMode.Value;
            }

            // The base handler runs last, after the local fields already reflect the model change.
            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Saves the values from the view model into the underlying IFunctionBlock
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // Invalid edits are never written; the fields keep the unsaved values until they are
            // cleaned or corrected.
            if (IsValid)
            {
                McMoveRelativePto.Distance.Value = distance;
                McMoveRelativePto.Velocity.Value = velocity;
                McMoveRelativePto.Acceleration.Value = acceleration;
                McMoveRelativePto.Deceleration.Value = deceleration;
                McMoveRelativePto.JerkRatio.Value = jerkRatio;
                McMoveRelativePto.BufferMode.Value = bufferMode;
                // Called only on the valid path, so the base save is skipped as well when
                // validation fails.
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Clean the current view model
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Reloads every field from the block and discards pending edits; each setter also
            // raises a change notification.
            Distance = McMoveRelativePto.Distance.Value;
            Velocity = McMoveRelativePto.Velocity.Value;
            Acceleration = McMoveRelativePto.Acceleration.Value;
            Deceleration = McMoveRelativePto.Deceleration.Value;
            JerkRatio = McMoveRelativePto.JerkRatio.Value;
            BufferMode = McMoveRelativePto.BufferMode.Value;

            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
