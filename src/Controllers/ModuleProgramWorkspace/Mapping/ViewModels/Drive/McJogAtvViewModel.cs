/*
 * Adds a velocity, edited as text, to the drive axis handled by the base view model. The text is
 * parsed to a short when saving or when building a virtual copy. The indexer reports a range
 * message for text that is not a short, Error joins that message to the base error, and IsValid
 * requires Error to be empty. As a result, SaveCurrentViewModel writes nothing while the text is
 * bad. Every cast to McJogAtv expects the block type its factory passes in.
 */
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McJogAtvViewModel: DriveFbViewModelBase
    {
        #region Vel
        private string _vel;
        public string Vel
        {
            get { return _vel; }
            set
            {
                _vel = value;
                OnPropertyChanged(((McJogAtv)BaseDrive).Vel.ValuePropertyName);

            }
        }
        #endregion


        public McJogAtvViewModel(DriveFunctionBlockBase driveFunctionBlock)
            : base(driveFunctionBlock)
        {
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            
            var localGtvMove = (McJogAtv)base.VirtualizeCurrentFunctionBlock();
            short velocity;
            // TryParse fails for null, empty, non-numeric or out-of-range text such as "40000". In
            // that case the clone keeps the velocity it copied from the block.
            if(short.TryParse(_vel, out velocity))
                localGtvMove.Vel.Value = velocity;
            return localGtvMove;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null) return;
            if (e.PropertyName == ((McJogAtv)BaseDrive).Vel.ValuePropertyName)
                Vel = ((McJogAtv)BaseDrive).Vel.Value.ToString();

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Selected if user control is valid
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if(!IsValid) return;
            short velocity;
            if (short.TryParse(_vel, out velocity))
                ((McJogAtv)BaseDrive).Vel.Value = velocity;

            base.SaveCurrentViewModel();
        }

        public override void CleanCurrentViewModel()
        {
            Vel = ((McJogAtv)BaseDrive).Vel.Value.ToString();
            base.CleanCurrentViewModel();
        }

        #region Implementation of IDataErrorInfo
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Vel":
                        {
                            short velocity;
                            // Produces the message for null or empty text and for text that is not
                            // a short, such as "1.5" or "32768". The message is formatted with
                            // -32768 and 32767.
                            if (string.IsNullOrEmpty(_vel) || !short.TryParse(_vel, out velocity) || velocity < short.MinValue || velocity > short.MaxValue)
                                return String.Format(LocalizationResources.IntegerRangeErrorMsg, short.MinValue, short.MaxValue);
                            break;
                        }
                    default:
                        return base[columnName];
                }
                return string.Empty;

            }
        }
        public override bool IsValid
        {
            get { return (string.IsNullOrEmpty(Error) && base.IsValid); }
        }
        public override string Error
        {
            get
            {
                // Empty only when both the base error and the Vel message are empty.
                return base.Error + this["Vel"];
            }
        }
        #endregion
    }
 }
