/*
 * Edits the parameters of an absolute-move PTO function block. The constructor copies position,
 * velocity, acceleration, deceleration, jerk ratio and buffer mode into private fields, and the
 * setters change only those fields, announcing each change under the model's property name.
 * SaveCurrentViewModel writes the fields back when IsValid holds. OnModelPropertyChanged mirrors
 * block changes into the fields, CleanCurrentViewModel reloads them to drop edits, and
 * VirtualizeCurrentFunctionBlock returns the base's block filled with the unsaved values.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McMoveAbsolutePtoViewModel : FbPtoViewModelBase
    {
        #region Fields

        /// <summary>
        /// Edit buffer for the block's values. These keep their defaults when the constructor
        /// receives a null block, and reach the block only through SaveCurrentViewModel.
        /// </summary>
        private int position;    
        private int velocity;   
        private int acceleration;    
        private int deceleration;   
        private int jerkRatio;    
        private BufferMode bufferMode;    

        #endregion

        public McMoveAbsolutePtoViewModel(McMoveAbsolutePto mcMoveAbsPto)
            : base(mcMoveAbsPto)
        {
            if (mcMoveAbsPto != null)
            {
                position = McMoveAbsolutePto.Position.Value;
                velocity = McMoveAbsolutePto.Velocity.Value;
                acceleration = McMoveAbsolutePto.Acceleration.Value;
                deceleration = McMoveAbsolutePto.Deceleration.Value;
                jerkRatio = McMoveAbsolutePto.JerkRatio.Value;
                bufferMode = McMoveAbsolutePto.BufferMode.Value;
            }
        }

        /// <summary>
        /// Typed view of the base's associated block. It yields null when that block is not a
        /// McMoveAbsolutePto, and every setter and override below dereferences it.
        /// </summary>
        private McMoveAbsolutePto McMoveAbsolutePto
        {
            get { return AssociatedFunctionBlock as McMoveAbsolutePto; } 
        }

        #region Properties
       
        public int Position
        {
            get
            {
                return position;
            }
            // Stores the value locally and raises the notice under the model's property name, the
            // name OnModelPropertyChanged compares against.
            set
            {
                position = value;
                OnPropertyChanged(McMoveAbsolutePto.Position.ValuePropertyName);
            }
        }

        public int Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                velocity = value;
                OnPropertyChanged(McMoveAbsolutePto.Velocity.ValuePropertyName);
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
                OnPropertyChanged(McMoveAbsolutePto.Acceleration.ValuePropertyName);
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
                OnPropertyChanged(McMoveAbsolutePto.Deceleration.ValuePropertyName);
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
                OnPropertyChanged(McMoveAbsolutePto.JerkRatio.ValuePropertyName);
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
                OnPropertyChanged(McMoveAbsolutePto.BufferMode.ValuePropertyName);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Fills the block returned by the base with the current edits without consulting IsValid,
        /// so it may hold values that would not pass validation.
        /// </summary>
        public override JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            var mcMoveAbsPto = base.VirtualizeCurrentFunctionBlock() as McMoveAbsolutePto;
            mcMoveAbsPto.Position.Value = Position;
            mcMoveAbsPto.Velocity.Value = Velocity;
            mcMoveAbsPto.Acceleration.Value = Acceleration;
            mcMoveAbsPto.Deceleration.Value = Deceleration;
            mcMoveAbsPto.JerkRatio.Value = JerkRatio;
            mcMoveAbsPto.BufferMode.Value = BufferMode;
            return mcMoveAbsPto;
        }

        /// <summary>
        /// Each branch mirrors one changed model value through its setter, which raises the
        /// view-model notice too. The base handler runs afterwards. A null argument returns early
        /// and skips the base handler.
        /// </summary>
        protected override void OnModelPropertyChanged(object theSender, System.ComponentModel.PropertyChangedEventArgs theEventArgs)
        {
            if (theEventArgs == null) return;

            if (theEventArgs.PropertyName == McMoveAbsolutePto.Position.ValuePropertyName)
                Position = McMoveAbsolutePto.Position.Value;

            if (theEventArgs.PropertyName == McMoveAbsolutePto.Velocity.ValuePropertyName)
                Velocity = McMoveAbsolutePto.Velocity.Value;

            if (theEventArgs.PropertyName == McMoveAbsolutePto.Acceleration.ValuePropertyName)
                Acceleration = McMoveAbsolutePto.Acceleration.Value;

            if (theEventArgs.PropertyName == McMoveAbsolutePto.Deceleration.ValuePropertyName)
                Deceleration = McMoveAbsolutePto.Deceleration.Value;

            if (theEventArgs.PropertyName == McMoveAbsolutePto.JerkRatio.ValuePropertyName)
                JerkRatio = McMoveAbsolutePto.JerkRatio.Value;

            if (theEventArgs.PropertyName == McMoveAbsolutePto.BufferMode.ValuePropertyName)
                BufferMode = McMoveAbsolutePto.BufferMode.Value;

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
                McMoveAbsolutePto.Position.Value = position;
                McMoveAbsolutePto.Velocity.Value = velocity;
                McMoveAbsolutePto.Acceleration.Value = acceleration;
                McMoveAbsolutePto.Deceleration.Value = deceleration;
                McMoveAbsolutePto.JerkRatio.Value = jerkRatio;
                McMoveAbsolutePto.BufferMode.Value = bufferMode;

                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Reloads all values from the block through the setters, which discards edits and raises a
        /// notice per property, then calls the base.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Position = McMoveAbsolutePto.Position.Value;
            Velocity = McMoveAbsolutePto.Velocity.Value;
            Acceleration = McMoveAbsolutePto.Acceleration.Value;
            Deceleration = McMoveAbsolutePto.Deceleration.Value;
            JerkRatio = McMoveAbsolutePto.JerkRatio.Value;
            BufferMode = McMoveAbsolutePto.BufferMode.Value;
            base.CleanCurrentViewModel();
        }

        #endregion
    }
}
