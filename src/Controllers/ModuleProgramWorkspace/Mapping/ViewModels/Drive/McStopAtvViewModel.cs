/*
 * Defines only a constructor: the axis managed by DriveFbViewModelBase is the whole editable state
 * for this drive block.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McStopAtvViewModel: DriveFbViewModelBase
    {
        
        public McStopAtvViewModel(DriveFunctionBlockBase driveFunctionBlock)
            : base(driveFunctionBlock)
        {
        }     

    }
 }
