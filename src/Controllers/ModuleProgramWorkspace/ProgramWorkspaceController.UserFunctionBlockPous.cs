using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        #region Methods - User Function Block Pou

        /// <summary>
        /// Prepare to add user defined function blocs to given index
        /// change the index of the existing UDFBs of the Cpu
        /// </summary>
        /// <param name="insertionIndex">index of where to add udfbs</param>
        /// <param name="udfCount">count of udfbs to add</param>
        public void PrepareUserFunctionBlockPouAdding(int insertionIndex, int udfCount)
        {
            // When inserting more than one udfb, deactivate rebuild all for instructions using udfb
            if (udfCount > 1)
            {
                // Multi-block changes suppress the full rebuild until the matching Finalize call
                // reactivates it. Every Prepare with udfCount > 1 must be paired with its
                // Finalize.
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
            }

            // add new udfb at last udfb instance 
            if (insertionIndex < 0)
            {
                // A negative insertionIndex means the new blocks go at the end, so every instance
                // only moves by udfCount.
                for (int i = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; i >= 0; i--)
                {
                    CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex + udfCount);
                }
            }
            // add new udfbs by changing the udfb index of the equally or higher udfbs
            // depending on udfbs count
            else
            {
                for (int j = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; j >= 0; j--)
                {
                    // Instances are treated as laid out in blocks of UdfbInstanceMax per POU.
                    // Positions from insertionIndex * UdfbInstanceMax onward belong to POUs at or
                    // after the insertion point. Example: insertionIndex 2 and UdfbInstanceMax 10
                    // means j >= 20.
                    if (j >= (insertionIndex * ((DeviceObject)CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.UdfbInstanceMax))
                    {
                        // Instances after the insertion point shift by one full block per new POU
                        // plus udfCount. Example: UdfbInstanceMax 10 and udfCount 2 give +22,
                        // while instances before it get only +2.
                        CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[j].UpdateUdfbIndex(CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[j].UdfbIndex + (((DeviceObject)CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.UdfbInstanceMax * udfCount) + udfCount);
                    }
                    else
                    {
                        CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[j].UpdateUdfbIndex(CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[j].UdfbIndex + udfCount);
                    }
                }

                // update the udfb-pou index
                for (int j = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count - 1; j >= 0; j--)
                {
                    // POUs at or after the insertion point shift both their PouIndex and
                    // UdfbPouIndex by udfCount. Earlier POUs keep theirs.
                    if (j >= insertionIndex)
                    {
                        CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[j].UpdatePouIndex(CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[j].PouIndex + udfCount);

                        CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[j].UpdateUdfbPouIndex(CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[j].UdfbPouIndex + udfCount);
                    }
                }
            }
        }

        /// <summary>
        /// Complete adding user defined function blocks
        /// reactivate the rebuild for instruction using udfbs if more than one user defined function block was added
        /// </summary>
        /// <param name="insertionIndex">index of where to add udfbs</param>
        /// <param name="udfCount">count of udfbs to add</param>
        public void FinalizeUserFunctionBlockPouAdding(int insertionIndex, int udfCount)
        {
            // When inserting more than one udfb, reactivate rebuild all for instructions using udfb
            if (udfCount > 1)
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
            }
        }

        /// <summary>
        /// Prepare to add user defined function blocs to given index
        /// change the index of the existing UDFBs of the Cpu
        /// </summary>
        /// <param name="insertionIndexes">indexes of where to add udfbs</param>
        public void PrepareUserFunctionBlockPouAdding(List<int> insertionIndexes)
        {
            int udfCount = insertionIndexes.Count;

            if (udfCount > 1)
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
            }

            // Snapshot of each block POU's PouIndex, keyed by Id, taken before any change, so the
            // shifted positions can be computed without touching the live objects.
            var udfbOldPouPosition = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Select(udf => new KeyValuePair<Guid, int>(udf.Id, udf.PouIndex)).ToDictionary(p => p.Key, p => p.Value);

            // Each insertion index pushes every POU whose old position is at or after index + 1
            // one slot further. Example: positions {1, 2, 3} with insertion indexes [0, 1] give {1
            // -> 2 -> 3, 2 -> 3 -> 4, 3 -> 4 -> 5}.
            foreach (int insertionIndex in insertionIndexes)
            {
                foreach (Guid udfbId in udfbOldPouPosition.Keys.ToList())
                {
                    if (udfbOldPouPosition[udfbId] >= insertionIndex + 1)
                    {
                        udfbOldPouPosition[udfbId]++;
                    }
                }
            }

            // update the instances index
            for (int i = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; i >= 0; i--)
            {
                UserDefineFunctionBlock udfPou = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i];

                // Offset is how many slots this instance's owning POU moves, found by comparing
                // the shifted position with the current PouIndex. Single throws if no POU, or more
                // than one POU, has this Id, and the dictionary lookup throws for an unknown Id.
                int offset = udfbOldPouPosition[udfPou.UserDefineFunctionPouId] - CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Single(u => u.Id == udfPou.UserDefineFunctionPouId).PouIndex;

                // An instance moves by UdfbInstanceMax for each slot its POU moves, plus udfCount.
                // Example: UdfbInstanceMax 10, offset 2, udfCount 2 gives +22.
                udfPou.UpdateUdfbIndex(udfPou.UdfbIndex + (((DeviceObject)CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.UdfbInstanceMax * offset) + udfCount);
            }

            // update the udfb pous index
            for (int i = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count - 1; i >= 0; i--)
            {
                UserFunctionBlockPou udfb = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i];
                // Computed from the snapshot taken before the loop, so it must run after the
                // instance loop, which reads the current PouIndex to get the same offset.
                int offset = udfbOldPouPosition[udfb.Id] - udfb.PouIndex;

                udfb.UpdatePouIndex(udfb.PouIndex + offset);
                udfb.UpdateUdfbPouIndex(udfb.UdfbPouIndex + offset);
            }
        }

        /// <summary>
        /// Complete adding user defined function blocks
        /// reactivate the rebuild for instruction using udfbs if more than one user defined function block was added
        /// </summary>
        /// <param name="insertionIndexes">indexes of where to add udfbs</param>
        public void FinalizeUserFunctionBlockPouAdding(List<int> insertionIndexes)
        {
            int udfCount = insertionIndexes.Count;

            // When inserting more than one udfb, reactivate rebuild all for instructions using udfb
            if (udfCount > 1)
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
            }
        }

        /// <summary>
        /// Prepare to remove user defined function blocs to given index
        /// change the index of the existing UDFBs of the Cpu
        /// </summary>
        /// <param name="deletionIndex">index of where to delete udfb</param>
        /// <param name="udfCount">count of udfbs to delete</param>
        public void PrepareUserFunctionBlockRemoving(int deletionIndex, int udfCount)
        {
            // Removal does no renumbering here. Renumbering waits for Finalize so it runs only
            // after the blocks have been removed.
            if (udfCount > 1)
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
            }
        }

        /// <summary>
        /// Complete removing user defined function blocks
        /// reactivate the rebuild for instruction using udfbs if more than one user defined function block has been removed
        /// </summary>
        /// <param name="deletionIndex">index of where to delete udfbs</param>
        /// <param name="udfCount">count of udfbs to delete</param>
        public void FinalizeUserFunctionBlockRemoving(int deletionIndex, int udfCount)
        {
            // remove the udfb and change all the udfb index behind that udfb. 
            // if the removed udfb type had more than one instance,
            // we need to change the index for all udfb with an equal or higher index
            for (int i = 0; i <= CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count - 1; i++)
            {
                if (i >= deletionIndex)
                {
                    CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdatePouIndex(CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].PouIndex - udfCount);

                    CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdateUdfbPouIndex(CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex - udfCount);
                }
            }

            // update the udfb index
            for (int i = 0; i <= CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; i++)
            {
                // Mirrors the adding path. Instances before deletionIndex * UdfbInstanceMax move
                // back by udfCount. Later ones also move back one full UdfbInstanceMax block per
                // removed POU.
                if (i < (deletionIndex * ((DeviceObject)CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.UdfbInstanceMax))
                {
                    CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex - udfCount);
                }
                else
                {
                    CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex - (((DeviceObject)CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.UdfbInstanceMax * udfCount) - udfCount);
                }
            }

            // When removing more than one udfb, reactivate rebuild all for instructions using udfb
            if (udfCount > 1)
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
            }
        }

        /// <summary>
        /// Prepare to remove user defined function blocs to given index
        /// change the index of the existing UDFBs of the Cpu
        /// </summary>
        /// <param name="deletionIndexes">indexes of where to delete udfb</param>
        public void PrepareUserFunctionBlockRemoving(List<int> deletionIndexes)
        {
            int udfCount = deletionIndexes.Count;

            if (udfCount > 1)
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().DeactivateRebuildAll();
            }
        }

        public void FinalizeUserFunctionBlockRemoving(List<int> deletionIndexes)
        {
            int udfCount = deletionIndexes.Count;
            // Min throws on an empty list, so at least one deletion index is required.
            int firstUdfToRemovePosition = deletionIndexes.Min();
            Dictionary<Guid, int> newToRemoveIndexOffsetPerUdf = new Dictionary<Guid, int>();

            // remove the udfb and change all the udfb index behind that udfb. 
            // if the removed udfb type had more than one instance,
            // we need to change the index for all udfb with an equal or higher index
            for (int i = 0; i <= CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count - 1; i++)
            {
                // Counts how many deletion indexes are at or before this POU's UdfbPouIndex.
                // Example: deletion indexes [2, 5] and UdfbPouIndex 6 give 2, and UdfbPouIndex 3
                // gives 1.
                int udfbIndex = deletionIndexes.Count(p => p <= CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex);

                CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdateUdfbPouIndex(CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UdfbPouIndex - udfbIndex);

                CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].UpdatePouIndex(CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].PouIndex - udfbIndex);

                // Add throws on a duplicate Id. The shift is stored per POU so the instance loop
                // can move each instance by its owner's block count.
                newToRemoveIndexOffsetPerUdf.Add(CurrentProject.SoftwareConfiguration.UserFunctionBlockPous[i].Id, udfbIndex);
            }

            // update the udfb instance
            for (int i = 0; i <= CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Count - 1; i++)
            {
                Guid userDefineFunctionPouId = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UserDefineFunctionPouId;
                // The dictionary lookup throws if an instance belongs to a POU that is no longer
                // in the collection. The shift is UdfbInstanceMax times the owner's count, plus
                // udfCount.
                CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UpdateUdfbIndex(CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks[i].UdfbIndex - (((DeviceObject)CurrentProject.HardwareConfiguration.Plc.Cpu).TechnicalConfiguration.UdfbInstanceMax * newToRemoveIndexOffsetPerUdf[userDefineFunctionPouId]) - udfCount);
            }

            // When removing more than one udfb, reactivate rebuild all for instructions using udfb
            if (udfCount > 1)
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ActivateRebuildAll();
            }
        }

        /// <summary>
        /// Add a user function block
        /// Build a default context if none are given
        /// </summary>
        /// <param name="userFunctionBlockPou">Pou to add, or null to build a new one</param>
        /// <param name="language">Language of the pou</param>
        /// <param name="index">Index of the pou</param>
        /// <returns>Pou instance</returns>
        public UserFunctionBlockPou AddUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou, LanguageType language, int index = -1)
        {
            return AddUserFunctionBlockPou(userFunctionBlockPou, language, new List<string>(), index);
        }

        /// <summary>
        /// Add a user function block
        /// Build a default context if none are given
        /// </summary>
        /// <param name="userFunctionBlockPou">Pou to add, or null to build a new one</param>
        /// <param name="language">Language of the pou</param>
        /// <param name="udfsToBeCreated">Names of the user functions to be created</param>
        /// <param name="index">Index of the pou</param>
        /// <returns>Pou instance</returns>
        public UserFunctionBlockPou AddUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou, LanguageType language, IEnumerable<string> udfsToBeCreated, int index)
        {
            bool isPouNull = userFunctionBlockPou == null;

            // A given index is treated as zero-based for the list but stored one-based in
            // PouIndex. Example: index 0 gives PouIndex 1.
            int newPouIndex = (index < 0) ? CurrentProject.SoftwareConfiguration.GetNextUserFunctionBlockPouIndex() : index + 1;

            // Build and Initialize pou if needed
            if (userFunctionBlockPou == null)
            {
                string pouName = GetNextUserFunctionBlockDefaultName();

                userFunctionBlockPou = new UserFunctionBlockPou(pouName, CurrentProject.ManagementLevel) 
                { 
                    PouIndex = -1, // temporary pou position for builing the program
                    LanguageType = language, 
                    ColumnCount = UserDataHelper.RetrieveLadderColumnCount() 
                };

                // Add a default input function block
                userFunctionBlockPou.Inputs.Add(new UserDefineFunctionBlockInput { Index = 0, Name = "I_0", UserFunctionObject = (UserFunctionObject)userFunctionBlockPou.InputObjects[0] });
            }

            ProgramTreeControllerChanges.BeginAddUserFunctionBlock();
            // The previous state is saved so that nested or outer callers that already disabled
            // validation keep it disabled afterwards.
            bool previousValidationState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

            // check if rebuild is needed for instructions using udf blocks
            var instructionNames = userFunctionBlockPou.RungEntities.SelectMany(rung => rung.LadderElements.Where(ladderElt => ladderElt.ElementType == ProgramElementTypes.FunctionBlock).Select(l => l.ElementName));

            if (instructionNames.Any())
            {
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().CheckIfRebuildIsNeeded(instructionNames);
            }

            //Check udfs that must be created
            int numberOfExistingUdfs = udfsToBeCreated.Count(newUdfName => CurrentProject.SoftwareConfiguration.UserFunctionPous.All(udf => udf.Name != newUdfName));

            // Add pou at the end of the collection if no index is given
            if (index < 0)
            {
                userFunctionBlockPou.UpdatePouIndex(newPouIndex);
                // Block POUs are numbered after all user functions, including the ones still to be
                // created. The leading 1 makes the numbering one-based.
                userFunctionBlockPou.UpdateUdfbPouIndex(1 + CurrentProject.SoftwareConfiguration.UserFunctionPous.Count + numberOfExistingUdfs + CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Count);
                CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Add(userFunctionBlockPou);
            }
            else
            {
                userFunctionBlockPou.UpdatePouIndex(newPouIndex);
                // For an inserted POU, its position index + 1 replaces the count of existing block
                // POUs.
                userFunctionBlockPou.UpdateUdfbPouIndex(index + 1 + CurrentProject.SoftwareConfiguration.UserFunctionPous.Count + numberOfExistingUdfs);

                // Insert the UDFB prior to the requested index
                CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Insert(index, userFunctionBlockPou);
            }

            // Alert programTree controller
            ProgramTreeControllerChanges.AddUserFunctionBlock(userFunctionBlockPou, index); 

            // Force display comments and symbols to work since the catalog file is now set defaultly
            UserFunctionBlockPouController controller = GetPouController(userFunctionBlockPou);
            controller.DisplaySymbols = true;
            controller.DisplayComments = true;

            // Add the rung after the unit has been set
            if (isPouNull)
            {
                var validation = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                AddRung(userFunctionBlockPou.Id);
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validation;
            }

            // Update the position of the rungs
            foreach (RungController rungControler in controller.Rungs)
            {
                rungControler.UpdatePositionInPou();
            }

            // Add the template as last action and disable undo/redo on this action
            bool transactionValue = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
            // Template initialization is kept out of undo/redo history. The previous IsEnable
            // value is restored rather than forced to true.
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
            ManageTempateFunctionBlockInitialization();
            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = transactionValue;

            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = previousValidationState;
            
            // Validation is restored before EndAddUserFunctionBlock, so the end notification runs
            // with the caller's validation state.
            ProgramTreeControllerChanges.EndAddUserFunctionBlock();

            // External callers should add a transaction for this action
            return userFunctionBlockPou;
        }

        /// <summary>
        /// Delete a given user function block
        /// </summary>
        /// <param name="userFunctionBlockPou">Pou to delete</param>
        public void DeleteUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou)
        {
            UserFunctionBlockPouController controller = this.GetPouController(userFunctionBlockPou);

            // A POU without a controller is ignored entirely. It is neither removed from the
            // project nor from the tree.
            if (controller != null)
            {
                ProgramTreeControllerChanges.RemoveUserFunctionBlock(userFunctionBlockPou);
                var transactionManager = ServiceLocator.Current.GetInstance<ITransactionManager>();
                bool validationValue = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                bool previousValue = transactionManager.IsEnable;
                transactionManager.IsEnable = false;

                // Rungs are deleted while tracking is off and before the POU leaves the
                // collection, so the deletions never enter undo history.
                controller.DeleteAllRungs(false);

                transactionManager.IsEnable = previousValue;

                CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Remove(userFunctionBlockPou);

                // Re-apply template initialization of the context
                transactionManager.IsEnable = false;
                ManageTempateFunctionBlockInitialization();
                transactionManager.IsEnable = previousValue;

                ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validationValue;
            }
        }

        #endregion       
    }
}
