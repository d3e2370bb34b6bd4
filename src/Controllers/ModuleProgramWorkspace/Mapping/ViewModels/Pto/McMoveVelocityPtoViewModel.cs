/*
 * Edits the parameters of a velocity-move PTO function block. The constructor copies velocity,
 * acceleration, deceleration, jerk ratio, direction and buffer mode into private fields, and the
 * setters change only those fields, announcing each change under the model's property name.
 * SaveCurrentViewModel writes the fields back when IsValid holds. OnModelPropertyChanged mirrors
 * block changes into the fields, CleanCurrentViewModel reloads them to drop edits, and
 * VirtualizeCurrentFunctionBlock returns the base's block filled with the unsaved values.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McMoveVelocityPtoViewModel : FbPtoViewModelBase
    {
        #region Fields

        /// <summary>
        /// Edit buffer for the block's values. These keep their defaults when the constructor
        /// receives a null block, and reach the block only through SaveCurrentViewModel.
        /// </summary>
        private int velocity;
        private int  acceleration;
        private int  deceleration;
        private int  jerkRatio;
        private Direction direction;        
        private BufferMode  bufferMode;

        #endregion

        public McMoveVelocityPtoViewModel(McMoveVelocityPto mcMoveVelPto)
            : base(mcMoveVelPto)
        {
            if (mcMoveVelPto != null)
            {
                velocity = McMoveVelocityPto.Velocity.Value;
                acceleration = McMoveVelocityPto.Acceleration.Value;
                deceleration = McMoveVelocityPto.Deceleration.Value;
                jerkRatio = McMoveVelocityPto.JerkRatio.Value;
                direction = McMoveVelocityPto.Direction.Value;
                bufferMode = McMoveVelocityPto.BufferMode.Value;
            }
        }

        /// <summary>
        /// Typed view of the base's associated block. It yields null when that block is not a
        /// McMoveVelocityPto, and every setter and override below dereferences it.
        /// </summary>
        private McMoveVelocityPto McMoveVelocityPto
        {
            get { return AssociatedFunctionBlock as McMoveVelocityPto; }
        }

        #region Properties
      
        public int Velocity
        {
            get
            {
                return velocity;
            }
            // Stores the value locally and raises the notice under the model's property name, the
            // name OnModelPropertyChanged compares against.
            set
            {
                velocity = value;
                OnPropertyChanged(McMoveVelocityPto.Velocity.ValuePropertyName);
            }
        }

        public int Acceleration
        {
            get
            {
                return acceleration;
            }
            set
            {
                acceleration = value;
                OnPropertyChanged(McMoveVelocityPto.Acceleration.ValuePropertyName);
            }
        }

        public int Deceleration
        {
            get
            {
                return deceleration;
            }
            set
            {
                deceleration = value;
                OnPropertyChanged(McMoveVelocityPto.Deceleration.ValuePropertyName);
            }
        }

        public int JerkRatio
        {
            get
            {
                return jerkRatio;
            }
            set
            {
                jerkRatio = value;
                OnPropertyChanged(McMoveVelocityPto.JerkRatio.ValuePropertyName);
            }
        }

        public Direction Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
                OnPropertyChanged(McMoveVelocityPto.Direction.ValuePropertyName);
            }
        }

        public BufferMode BufferMode
        {
            get
            {
                return bufferMode;
            }
            set
            {
                bufferMode = value;
                OnPropertyChanged(McMoveVelocityPto.BufferMode.ValuePropertyName);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Fills the block returned by the base with the current edits without consulting IsValid.
        /// The assignment order has no effect, since each value goes to its own property.
        /// </summary>
        public override JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            var mcMoveVelPto = base.VirtualizeCurrentFunctionBlock() as McMoveVelocityPto;
            mcMoveVelPto.Acceleration.Value = Acceleration;
            mcMoveVelPto.BufferMode.Value = BufferMode;
            mcMoveVelPto.Deceleration.Value = Deceleration;
            mcMoveVelPto.Direction.Value = Direction;
            mcMoveVelPto.JerkRatio.Value = JerkRatio;
            mcMoveVelPto.Velocity.Value = Velocity;
            return mcMoveVelPto;
        }

        /// <summary>
        /// Each branch mirrors one changed model value through its setter, which raises the
        /// view-model notice too. The base handler runs afterwards. A null argument returns early
        /// and skips the base handler.
        /// </summary>
        protected override void OnModelPropertyChanged(object theSender, System.ComponentModel.PropertyChangedEventArgs theEventArgs)
        {
            if (theEventArgs == null) return;

            if (theEventArgs.PropertyName == McMoveVelocityPto.Velocity.ValuePropertyName)
                Velocity = McMoveVelocityPto.Velocity.Value;

            if (theEventArgs.PropertyName == McMoveVelocityPto.Acceleration.ValuePropertyName)
                Acceleration = McMoveVelocityPto.Acceleration.Value;

            if (theEventArgs.PropertyName == McMoveVelocityPto.Deceleration.ValuePropertyName)
                Deceleration = McMoveVelocityPto.Deceleration.Value;

            if (theEventArgs.PropertyName == McMoveVelocityPto.JerkRatio.ValuePropertyName)
                JerkRatio = McMoveVelocityPto.JerkRatio.Value;

            if (theEventArgs.PropertyName == McMoveVelocityPto.Direction.ValuePropertyName)
                Direction = McMoveVelocityPto.Direction.Value;

            if (theEventArgs.PropertyName == McMoveVelocityPto.BufferMode.ValuePropertyName)
                BufferMode = McMoveVelocityPto.BufferMode.Value;

            base.OnModelPropertyChanged(theSender, theEventArgs);
        }

        /// <summary>
        /// When IsValid is false, neither the fields nor the base save are applied and the edits
        /// stay pending. When it is true, all six values are written before the base save.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                McMoveVelocityPto.Velocity.Value = velocity;
                McMoveVelocityPto.Acceleration.Value = acceleration;
                McMoveVelocityPto.Deceleration.Value = deceleration;
                McMoveVelocityPto.JerkRatio.Value = jerkRatio;
                McMoveVelocityPto.Direction.Value = direction;
                McMoveVelocityPto.BufferMode.Value = bufferMode;
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Reloads all values from the block through the setters, which discards edits and raises a
        /// notice per property, then calls the base.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Velocity = McMoveVelocityPto.Velocity.Value;
            Acceleration = McMoveVelocityPto.Acceleration.Value;
            Deceleration = McMoveVelocityPto.Deceleration.Value;
            JerkRatio = McMoveVelocityPto.JerkRatio.Value;
            Direction = McMoveVelocityPto.Direction.Value;
            BufferMode = McMoveVelocityPto.BufferMode.Value;
            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
