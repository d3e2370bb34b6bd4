/*
 * Provides the shared base for function block configuration view models by adding parameter
 * validation on top of the symbol, comment and usage editing inherited from
 * DataConfigurationViewModelBase. The constructor keeps the block and creates a validator bound to
 * this instance. The indexer and IsValid then consult that validator, and derived classes supply
 * VirtualizeCurrentFunctionBlock so that checks run against a copy holding pending edits instead
 * of the saved block. Project and application context are read from the SoMachineBasicContext
 * singleton on every access and are not cached.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public abstract class FbConfigurationViewModelBase :
        DataConfigurationViewModelBase,
        IFbConfigurationViewModel
    {
        #region Constructor(s)
        /// <summary>
        /// Constructor for the given function block
        /// </summary>
        public FbConfigurationViewModelBase(IFunctionBlock functionBlock)
            : base(functionBlock as BasePlcObject)
        {
            // With a null block neither AssociatedFunctionBlock nor Validator is set, so the
            // members that use them require a non-null block.
            if (functionBlock != null)
            {
                AssociatedFunctionBlock = functionBlock;
                Validator = new FbConfigurationViewModelValidatorBase(this);
            }
        }

        #endregion

        #region Method(s)

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]  // Silent FX-Cop
        [SuppressMessage("Microsoft.Design", "CA1062:AvoidCallingOverridableMethodsInConstructors")]  // Silent FX-Cop
        public override bool IsValid
        {
            get
            {
                List<FbConfigurationValidationError> parameterValidationError;
                // The validator runs first and && short-circuits, so the base symbol check is
                // evaluated only when every parameter passes.
                return Validator.IsConfigurationValid(out parameterValidationError) && base.IsValid;
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // Column names that are not the value property of any parameter skip parameter
                // validation and fall through to the base symbol validation.
                var parameter = AssociatedFunctionBlock.GetParameterByValuePropertyName(columnName);
                List<FbConfigurationValidationError> parameterValidationError;
                if (parameter != null)
                {
                    // Validation runs on the virtualized copy, so the message reflects edited
                    // values that are not yet saved; only the description of the first reported
                    // error is shown.
                    if (Validator.IsParameterValid(VirtualizeCurrentFunctionBlock(), columnName, out parameterValidationError) == false)
                    {
                        return parameterValidationError[0].Description;
                    }
                }

                return base[columnName];
            }
        }

        public abstract IFunctionBlock VirtualizeCurrentFunctionBlock();
        #endregion

        #region Property(ies)

        protected ProjectDescriptor CurrentProject
        {
            get { return SoMachineBasicContext.Instance.CurrentProject; }
        }

        protected IApplicationContext ApplicationContext
        {
            get { return SoMachineBasicContext.Instance.ApplicationContext; }
        }
        public IFunctionBlock AssociatedFunctionBlock { get; protected set; }
        public IFbConfigurationViewModelValidator Validator { get; protected set; }

        #endregion
    }
}
