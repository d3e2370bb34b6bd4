/*
 * Adds no fields of its own: editing this drive block covers only the axis held by
 * DriveFbViewModelBase.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Drive
{
    public class McReadMotionStateAtvViewModel: DriveFbViewModelBase
    {
        
        public McReadMotionStateAtvViewModel(DriveFunctionBlockBase driveFunctionBlock)
            : base(driveFunctionBlock)
        {
        }     

    }
 }
