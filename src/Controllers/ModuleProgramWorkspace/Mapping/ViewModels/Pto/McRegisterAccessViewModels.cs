/*
 * View models for reading and writing a block parameter chosen by a PtoParameter number; the write
 * model also carries an int value. Both keep pending copies in fields. They push them to the block
 * in SaveCurrentViewModel only when IsValid holds, reload them in CleanCurrentViewModel, and
 * refresh them from OnModelPropertyChanged. The read model adds validation: its indexer checks the
 * chosen number against the current project's management level. Error folds that message into the
 * base error, and IsValid requires the result to be empty, which in turn gates saving.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    public class McReadParameterPtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// Pending parameter number; it stays at the enum default when the constructor receives
        /// null.
        /// </summary>
        private PtoParameter parameterNumber;

        public McReadParameterPtoViewModel(McReadParameterPto mcReadParameterPto)
            : base(mcReadParameterPto)
        {
            if (mcReadParameterPto != null)
            {
                this.parameterNumber = this.McReadParameterPto.ParameterNumber.Value;
            }
        }

        private McReadParameterPto McReadParameterPto
        {
            get
            {
                return this.AssociatedFunctionBlock as McReadParameterPto;
            }
        }

        public PtoParameter ParameterNumber
        {
            get
            {
                return this.parameterNumber;
            }
            set
            {
                this.parameterNumber = value;
                // The notification key is the block's ValuePropertyName, which is also the column
                // name the indexer validates. The change and its validation therefore share one
                // name.
                this.OnPropertyChanged(this.McReadParameterPto.ParameterNumber.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            McReadParameterPto mcReadParameterPto = base.VirtualizeCurrentFunctionBlock() as McReadParameterPto;
            // Sets the pending number on the block returned by the base, which must be a
            // McReadParameterPto for the as cast to succeed.
            mcReadParameterPto.ParameterNumber.Value = this.ParameterNumber;
            return mcReadParameterPto;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // Refreshes the field from the block when the block reports this parameter; other
            // names only reach the base handler.
            if (e.PropertyName == this.McReadParameterPto.ParameterNumber.ValuePropertyName)
            {
                this.ParameterNumber = this.McReadParameterPto.ParameterNumber.Value;
            }
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // IsValid here includes the management-level check, so a restricted number blocks the
            // save entirely.
            if (this.IsValid)
            {
                this.McReadParameterPto.ParameterNumber.Value = this.parameterNumber;
                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Reloads the number from the block, discarding any pending choice and raising a
            // notification.
            this.ParameterNumber = this.McReadParameterPto.ParameterNumber.Value;
            base.CleanCurrentViewModel();
        }

        /// <summary>
        /// Also requires Error to be null or empty. Error includes the indexer's message, so a
        /// restricted number makes this false even when the base is valid.
        /// </summary>
        public override bool IsValid
        {
            get { return base.IsValid && string.IsNullOrEmpty(this.Error); }
        }

        public override string Error
        {
            get
            {
                // Appends the parameter-number message to the base error. C# concatenation treats
                // a null operand as empty, so either part alone can make Error non-empty.
                return base.Error + this[this.McReadParameterPto.ParameterNumber.ValuePropertyName];
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // Only the parameter-number column is checked here; any other column name falls
                // through to the base indexer.
                if (columnName == this.McReadParameterPto.ParameterNumber.ValuePropertyName)
                {
                    // Resolves the context on each query to read the current project's management
                    // level.
                    var contextProvider = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                    
                    // The numbers below are rejected only when the project's management level
                    // fails SupportsEnableDirPosNegPto. With a supporting level, every number
                    // passes.
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsEnableDirPosNegPto(contextProvider.CurrentProject.ManagementLevel))
                    {
                        // Compares the pending field, not the block. Example: a number whose int
                        // value is 1004 on a non-supporting level returns the localized
                        // restriction message, so Error is non-empty and IsValid is false. A value
                        // of 1003 returns empty.
                        if ((int)this.parameterNumber == 1005 || (int)this.parameterNumber == 1004)
                        {
                            return LocalizationResources.ParNumberFunctionnalLevelRestrictionMessage;
                        }
                    }
                    return string.Empty;
                }
                return base[columnName];
            }
        }
    }

    public class McWriteParameterPtoViewModel : FbPtoViewModelBase
    {
        /// <summary>
        /// Pending number and value; both stay at their defaults when the block passed in is null.
        /// </summary>
        private PtoParameter parameterNumber;
        private int parameterValue;

        public McWriteParameterPtoViewModel(McWriteParameterPto mcWriteParameterPto)
            : base(mcWriteParameterPto)
        {
            if (mcWriteParameterPto != null)
            {
                this.parameterNumber = this.McWriteParameterPto.ParameterNumber.Value;
                this.parameterValue = this.McWriteParameterPto.ParameterValue.Value;
            }
        }

        /// <summary>
        /// Public typed accessor; returns null when the associated block is not a
        /// McWriteParameterPto.
        /// </summary>
        public McWriteParameterPto McWriteParameterPto
        {
            get
            {
                return this.AssociatedFunctionBlock as McWriteParameterPto;
            }
        }

        public PtoParameter ParameterNumber
        {
            get
            {
                return this.parameterNumber;
            }
            set
            {
                this.parameterNumber = value;
                this.OnPropertyChanged(this.McWriteParameterPto.ParameterNumber.ValuePropertyName);
            }
        }

        public int ParameterValue
        {
            get
            {
                return this.parameterValue;
            }
            set
            {
                this.parameterValue = value;
                this.OnPropertyChanged(this.McWriteParameterPto.ParameterValue.ValuePropertyName);
            }
        }

        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            McWriteParameterPto mcWriteParameterPto = base.VirtualizeCurrentFunctionBlock() as McWriteParameterPto;
            // The result carries both pending values, whether or not they have been saved. The
            // base must return a McWriteParameterPto for the cast to succeed.
            mcWriteParameterPto.ParameterNumber.Value = this.ParameterNumber;
            mcWriteParameterPto.ParameterValue.Value = this.ParameterValue;
            return mcWriteParameterPto;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // The two checks are independent, so one event refreshes only the matching property
            // before the base handler runs.
            if (e.PropertyName == this.McWriteParameterPto.ParameterNumber.ValuePropertyName)
            {
                this.ParameterNumber = this.McWriteParameterPto.ParameterNumber.Value;
            }
            if (e.PropertyName == this.McWriteParameterPto.ParameterValue.ValuePropertyName)
            {
                this.ParameterValue = this.McWriteParameterPto.ParameterValue.Value;
            }
            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            // This class overrides neither IsValid nor the indexer, so no management-level check
            // applies to the number here; only base validation gates the save.
            if (this.IsValid)
            {
                this.McWriteParameterPto.ParameterNumber.Value = this.parameterNumber;
                this.McWriteParameterPto.ParameterValue.Value = this.parameterValue;
                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            this.ParameterNumber = this.McWriteParameterPto.ParameterNumber.Value;
            // Reloads both values from the block, raising a notification for each.
            this.ParameterValue = this.McWriteParameterPto.ParameterValue.Value;
            base.CleanCurrentViewModel();
        }
    }
}
