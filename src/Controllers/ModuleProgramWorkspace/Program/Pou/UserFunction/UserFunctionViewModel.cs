/*
 * Adapts the shared POU view model to user functions and user function blocks. The constructor
 * used picks the POU type, and name editing depends on the configuration-edit permission.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction
{
    public class UserFunctionViewModel : PouViewModel
    {
        /// <summary>
        /// Hides the base property rather than overriding it, so names are upper-cased only when
        /// set through this type; a null value throws here.
        /// </summary>
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value.ToUpper();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this view model can edit pous name
        /// </summary>
        public override bool CanEditPouName
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext.CanEditConfiguration;
            }
        }
        public UserFunctionViewModel(UserFunctionPou pou)
            : this(pou, PouType.Function)
        {
        }

        /// <summary>
        /// Tags a block as FunctionBlock and hands it to the private constructor as a
        /// UserFunctionPou.
        /// </summary>
        protected UserFunctionViewModel(UserFunctionBlockPou pou)
            : this(pou, PouType.FunctionBlock)
        {
        }

        private UserFunctionViewModel(UserFunctionPou pou, PouType pouType)
            : base(pou, pouType)
        {
        }
    }
}
