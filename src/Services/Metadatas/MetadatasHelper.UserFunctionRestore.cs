/*
 * Rebuilds project objects from saved metadata records. It copies channel comments and symbols
 * onto the bus coupler module extensions already present in the destination project, and builds
 * new user function POUs, user function block POUs, user-defined function block instances,
 * loop/condition label relations and temp memory relations. Each Get...FromMetadata method loops
 * over its records, creates a fresh entity, hands field copying to a matching Restore method and
 * returns the new list without attaching it to dest. Block instances resolve their POU by name
 * against dest.SoftwareConfiguration.UserFunctionBlockPous, so those POUs must be in dest before
 * the instances are restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas
{
    public partial class MetadatasHelper
    {
        /// <summary>
        /// Restores the buscoupler module extension.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="dest">the destination.</param>
        public static void RestoreBuscouplerModuleExtension(List<BuscouplerModuleExtensionMetadata> metadata, ProjectDescriptor dest, IManagementLevelService managementLevelService, Version projectVersion)
        {
            // A null or empty list returns at once, before the IO scanner lookup, so dest is left
            // untouched.
            if (metadata == null || metadata.Count == 0)
            {
                return;
            }
            int addressBc;
            // The lookup returns the IO scanner entity and, through the out parameter, the bus
            // coupler address that every record is checked against below.
            var ioScannerEntity = IoScannerHelper.GetIoScannerEntity(dest, out addressBc, false);

            foreach (var tempMetadata in metadata)
            {
                // Every record must name the same bus coupler address found in dest. On a mismatch
                // the method throws partway through, and records applied earlier in the loop stay
                // applied.
                if (tempMetadata.AddressBC != addressBc)
                {
                    throw new Exception("Project is corrupted");
                }

                // AddressDevice and AddressModuleExtension are cast to int and used directly as
                // positions in Devices and ModulesExtensionObject. No range check is made here.
                var moduleExtensionObject =
                    ioScannerEntity.Devices[(int)tempMetadata.AddressDevice].ModulesExtensionObject[
                        (int)tempMetadata.AddressModuleExtension];

                // Entry picks which channel collection AddressField indexes into. Only Comment and
                // Symbol are written, and the rest of each channel keeps its current state.
                switch (tempMetadata.Entry)
                {
                    case BuscouplerModuleExtensionMetadata.EntryType.DigitalInput:
                        moduleExtensionObject.DigitalInputs[(int)tempMetadata.AddressField].Comment =
                            tempMetadata.Comment;
                        moduleExtensionObject.DigitalInputs[(int)tempMetadata.AddressField].Symbol =
                            tempMetadata.Symbol;
                        break;
                    case BuscouplerModuleExtensionMetadata.EntryType.DigitalOutput:
                        moduleExtensionObject.DigitalOutputs[(int)tempMetadata.AddressField].Comment =
                            tempMetadata.Comment;
                        moduleExtensionObject.DigitalOutputs[(int)tempMetadata.AddressField].Symbol =
                            tempMetadata.Symbol;
                        break;
                    case BuscouplerModuleExtensionMetadata.EntryType.AnalogInput:
                        moduleExtensionObject.AnalogInputs[(int)tempMetadata.AddressField].Comment =
                            tempMetadata.Comment;
                        moduleExtensionObject.AnalogInputs[(int)tempMetadata.AddressField].Symbol =
                            tempMetadata.Symbol;
                        break;
                    case BuscouplerModuleExtensionMetadata.EntryType.AnalogOutput:
                        moduleExtensionObject.AnalogOutputs[(int)tempMetadata.AddressField].Comment =
                            tempMetadata.Comment;
                        moduleExtensionObject.AnalogOutputs[(int)tempMetadata.AddressField].Symbol =
                            tempMetadata.Symbol;
                        break;
                    // The extended entry kinds write to the status collections rather than to
                    // AnalogInputs or AnalogOutputs.
                    case BuscouplerModuleExtensionMetadata.EntryType.ExtendedAnalogInput:
                        moduleExtensionObject.AnalogInputsStatus[(int)tempMetadata.AddressField].Comment =
                            tempMetadata.Comment;
                        moduleExtensionObject.AnalogInputsStatus[(int)tempMetadata.AddressField].Symbol =
                            tempMetadata.Symbol;
                        break;
                    case BuscouplerModuleExtensionMetadata.EntryType.ExtendedAnalogOutput:
                        moduleExtensionObject.AnalogOutputsStatus[(int)tempMetadata.AddressField].Comment =
                            tempMetadata.Comment;
                        moduleExtensionObject.AnalogOutputsStatus[(int)tempMetadata.AddressField].Symbol =
                            tempMetadata.Symbol;
                        break;
                    // Any entry kind not listed above stops the restore with an exception.
                    default:
                        throw new Exception("Internal error");
                }
            }
        }

        /// <summary>
        /// Gets the UserFunctionPous from metadata
        /// </summary>
        /// <param name="userFunctionPouMetadata">The user function pou metadata.</param>
        /// <param name="dest">the destination.</param>
        /// <returns>
        /// the UserFunctionPous
        /// </returns>
        private static List<UserFunctionPou> GetUserFunctionPousFromMetadata(IEnumerable<UserFunctionPouMetadata> userFunctionPouMetadata, ProjectDescriptor dest)
        {
            // Each metadata record yields one new POU, and the list keeps the input order.
            var result = new List<UserFunctionPou>();

            foreach (var pouMetadata in userFunctionPouMetadata)
            {
                var userFunctionPou = new UserFunctionPou();
                RestoreUserFunctionPou(userFunctionPou, pouMetadata);

                result.Add(userFunctionPou);
            }
            return result;
        }

        /// <summary>
        /// Gets the UserFunctionBlockPous from metadata
        /// </summary>
        /// <param name="userFunctionBlockPouMetadata">The user function block pou metadata.</param>
        /// <param name="dest">the destination.</param>
        /// <returns>
        /// the UserFunctionBlockPous
        /// </returns>
        private static List<UserFunctionBlockPou> GetUserFunctionBlockPousFromMetadata(IEnumerable<UserFunctionBlockPouMetadata> userFunctionBlockPouMetadata, ProjectDescriptor dest)
        {
            var result = new List<UserFunctionBlockPou>();

            foreach (var pouMetadata in userFunctionBlockPouMetadata)
            {
                var userFunctionBlockPou = new UserFunctionBlockPou(dest.ManagementLevel);
                // RestoreUserFunctionPou skips UpdatePouIndex for block POUs, so this -1 is what
                // the shared restore leaves in PouIndex. The block-specific index is applied later
                // through UpdateUdfbPouIndex.
                userFunctionBlockPou.PouIndex = -1;
                RestoreUserFunctionBlockPou(userFunctionBlockPou, pouMetadata);

                result.Add(userFunctionBlockPou);
            }
            return result;
        }

        /// <summary>
        /// Gets the UserFunctionBlocks from metadata.
        /// </summary>
        /// <param name="userFunctionBlockMetadata">The metadata.</param>
        /// <param name="dest">the destination.</param>
        /// <returns>the UserFunctionBlocks</returns>
        private static List<UserDefineFunctionBlock> GetUserFunctionBlocksFromMetadata(IEnumerable<UserFunctionBlockMetadata> userFunctionBlockMetadata, ProjectDescriptor dest)
        {
            var result = new List<UserDefineFunctionBlock>();

            foreach (var udfbMetadata in userFunctionBlockMetadata)
            {
                // Each instance is created with the destination's management level before its
                // fields are copied from metadata.
                var userFunctionBlock = new UserDefineFunctionBlock(dest.ManagementLevel);
                RestoreUserFunctionBlock(userFunctionBlock, udfbMetadata);

                // The name copied by RestoreUserFunctionBlock is matched against the POUs already
                // in dest. If several POUs share a name, the first match supplies the id.
                var userFunctionBlockPou = dest.SoftwareConfiguration.UserFunctionBlockPous.FirstOrDefault(
                    udfbPou =>
                    udfbPou.Name == userFunctionBlock.UserDefineFunctionPouName);

                if (userFunctionBlockPou != null)
                {
                    userFunctionBlock.UserDefineFunctionPouId = userFunctionBlockPou.Id;
                }
                else
                {
                    // An instance whose POU name has no match aborts the whole list with an
                    // InvalidOperationException that carries no message.
                    throw new InvalidOperationException();
                }
                result.Add(userFunctionBlock);
            }
            return result;
        }

        /// <summary>
        /// Gets the LoopCongLabelRelations from metadata.
        /// </summary>
        /// <param name="loopCondLabelRelationMetadatas">metadata</param>
        /// <param name="dest">the destination.</param>
        /// <returns>The LoopCongLabelRelations</returns>
        private static List<LoopCondLabelRelation> GetLoopCondLabelRelationsFromMetadata(IEnumerable<LoopCondLabelRelationMetadata> loopCondLabelRelationMetadatas, ProjectDescriptor dest)
        {
            var result = new List<LoopCondLabelRelation>();

            LoopCondLabelRelation loopCondLabelRelation;

            foreach (var loopCondLabelRelationMetadata in loopCondLabelRelationMetadatas)
            {
                // Each record is converted on its own, and the result keeps the input order.
                loopCondLabelRelation = RestoreLoopCondLabelRelation(loopCondLabelRelationMetadata);
                result.Add(loopCondLabelRelation);
            }

            return result;
        }

        /// <summary>
        /// Gets the TempMemoriesRelations from metadata.
        /// </summary>
        /// <param name="tempMemoriesRelationMetadatas">Metadata.</param>
        /// <param name="dest">the destination.</param>
        /// <returns>The TempMemoriesRelations</returns>
        private static List<TempMemoryRelation> GetTempMemoriesRelationsFromMetadata(IEnumerable<TempMemoryRelationMetadata> tempMemoriesRelationMetadatas, ProjectDescriptor dest)
        {
            var result = new List<TempMemoryRelation>();

            TempMemoryRelation tempMemoryRelation;
            foreach (var tempMemoryRelationMetadata in tempMemoriesRelationMetadatas)
            {
                // Each record becomes one new relation, appended in input order.
                tempMemoryRelation = RestoreTempMemoryRelation(tempMemoryRelationMetadata);
                result.Add(tempMemoryRelation);
            }

            return result;
        }

        #region Restore functions

        /// <summary>
        /// Restores the user function pou.
        /// </summary>
        /// <param name="userFunctionPou">The user function pou.</param>
        /// <param name="pouMetadata">The pou metadata.</param>
        private static void RestoreUserFunctionPou(UserFunctionPou userFunctionPou, UserFunctionPouMetadata pouMetadata)
        {
            userFunctionPou.Name = pouMetadata.Name;
            userFunctionPou.Comment = pouMetadata.Comment;
            userFunctionPou.SectionNumber = pouMetadata.SectionNumber;
            // Block POUs reach this shared method from RestoreUserFunctionBlockPou. They skip the
            // plain POU index here because their index is set by UpdateUdfbPouIndex at the end of
            // that method.
            if (!(userFunctionPou is UserFunctionBlockPou))
            {
                userFunctionPou.UpdatePouIndex(pouMetadata.PouIndex);
            }
            userFunctionPou.Description = pouMetadata.Description;
            userFunctionPou.Password = pouMetadata.Password;
            userFunctionPou.Depth = pouMetadata.Depth;

            // Lock or Unlock is chosen from IsProtected only after Name, Comment, Password and the
            // other fields have been copied.
            if (userFunctionPou.IsProtected)
            {
                userFunctionPou.Lock();
            }
            else
            {
                userFunctionPou.Unlock();
            }

            // Restored objects are appended to whatever UserFunctionObjects already holds, in
            // metadata order.
            foreach (var userFunctionObjectMetadata in pouMetadata.UserFunctionObjects)
            {
                var userFunctionObject = GetUserFunctionObjectFromMetadata(userFunctionObjectMetadata);
                userFunctionPou.UserFunctionObjects.Add(userFunctionObject);
            }
            // The change notification is raised once, after all objects are added, rather than
            // once per object.
            userFunctionPou.RaiseUserFunctionObjectsChanged();
        }

        /// <summary>
        /// Restore the user function block pou.
        /// </summary>
        /// <param name="userFunctionBlockPou">The user Function block pou.</param>
        /// <param name="pouMetadata">The pou metadata.</param>
        private static void RestoreUserFunctionBlockPou(UserFunctionBlockPou userFunctionBlockPou, UserFunctionBlockPouMetadata pouMetadata)
        {
            // The shared POU fields and user function objects are restored first, and the
            // block-specific parts follow.
            RestoreUserFunctionPou(userFunctionBlockPou, pouMetadata);

            foreach (var functionBlockMetadata in pouMetadata.TemplateFunctionBlocks)
            {
                var functionBlock = new TemplateFunctionBlock(functionBlockMetadata);
                // The instance address is "%" plus the POU name plus the template address without
                // its first character. For example, name "Pump" with template address "X.Q" gives
                // "%Pump.Q". An empty template address makes String.Remove throw.
                functionBlock.Address = String.Format("%{0}{1}", pouMetadata.Name, functionBlockMetadata.TemplateAddress.Remove(0, 1));
                userFunctionBlockPou.TemplateFunctionBlocks.Add(functionBlock);
            }

            userFunctionBlockPou.InputObjects = pouMetadata.InputObjects;
            userFunctionBlockPou.OutputObjects = pouMetadata.OutputObjects;

            // The position counter pairs the nth input with the nth entry of InputObjects, while
            // input.Index is passed on separately. For example, the third input takes object
            // position 2, so Inputs must be in the same order as InputObjects.
            var indexInput = 0;
            foreach (var input in pouMetadata.Inputs)
            {
                // The explicit cast throws if the helper returns an object that is not a
                // UserFunctionObject.
                var udfbIOA = new UserDefineFunctionBlockInput(
                    (UserFunctionObject)InputOutputObjectHelper.GetInputObjectFromIndex(pouMetadata.InputObjects, indexInput), input.Name, input.Index);
                userFunctionBlockPou.Inputs.Add(udfbIOA);
                indexInput++;
            }

            // Outputs are paired with OutputObjects by position, just as inputs are paired above.
            var indexOutput = 0;
            foreach (var output in pouMetadata.Outputs)
            {
                var udfbIOA = new UserDefineFunctionBlockOutput(
                    (UserFunctionObject)InputOutputObjectHelper.GetOutputObjectFromIndex(pouMetadata.OutputObjects, indexOutput), output.Name, output.Index);
                indexOutput++;
                userFunctionBlockPou.Outputs.Add(udfbIOA);
            }

            // The block POU index is applied last, after inputs and outputs are in place.
            userFunctionBlockPou.UpdateUdfbPouIndex(pouMetadata.UdfbPouIndex);
        }

        /// <summary>
        /// Restore the user function block.
        /// </summary>
        /// <param name="userFunctionBlock">The user Function block.</param>
        /// <param name="pouMetadata">The pou metadata.</param>
        private static void RestoreUserFunctionBlock(UserDefineFunctionBlock userFunctionBlock, UserFunctionBlockMetadata pouMetadata)
        {
            // The input and output object sets are assigned before the loops below, which look up
            // objects by position in the same metadata properties.
            userFunctionBlock.InputObjects = pouMetadata.InputObjects;
            userFunctionBlock.OutputObjects = pouMetadata.OutputObjects;
            userFunctionBlock.UserDefineFunctionPouName = pouMetadata.UserDefineFunctionPouName;
            userFunctionBlock.Address = pouMetadata.Address;
            userFunctionBlock.Index = pouMetadata.Index;
            userFunctionBlock.Symbol = pouMetadata.Symbol;
            userFunctionBlock.Comment = pouMetadata.Comment;
            // The instance's InstanceFunctionBlocks take the metadata's LocalFBInternalObjects.
            userFunctionBlock.InstanceFunctionBlocks = pouMetadata.LocalFBInternalObjects;

            // As in RestoreUserFunctionBlockPou, each input is paired by position with the entry
            // of InputObjects at the same index.
            int indexInput = 0;

            foreach (var input in pouMetadata.Inputs)
            {
                var udfbInput = new UserDefineFunctionBlockInput(
                    (UserFunctionObject)InputOutputObjectHelper.GetInputObjectFromIndex(pouMetadata.InputObjects, indexInput), input.Name, input.Index);
                userFunctionBlock.Inputs.Add(udfbInput);
                indexInput++;
            }

            // The same counter is reset and reused for outputs, so output n is paired with
            // position n of OutputObjects.
            indexInput = 0;
            foreach (var output in pouMetadata.Outputs)
            {
                var udfbOutput = new UserDefineFunctionBlockOutput(
                    (UserFunctionObject)InputOutputObjectHelper.GetOutputObjectFromIndex(pouMetadata.OutputObjects, indexInput), output.Name, output.Index);
                indexInput++;
                userFunctionBlock.Outputs.Add(udfbOutput);
            }

            // User function objects are rebuilt through the same factory used for POUs and
            // appended in metadata order.
            foreach (var userFunctionObjectMetadata in pouMetadata.UserFunctionObjects)
            {
                var userFunctionObject = GetUserFunctionObjectFromMetadata(userFunctionObjectMetadata);
                userFunctionBlock.UserFunctionObjects.Add(userFunctionObject);
            }
            // The instance index is applied after all inputs, outputs and objects have been added.
            userFunctionBlock.UpdateUdfbIndex(pouMetadata.UdfbIndex);
        }

        /// <summary>
        /// Restore the loop cond label relation.
        /// </summary>
        /// <param name="loopCondLabelRelationMetadata">Metadata.</param>
        /// <returns>The loop cond label relation restored.</returns>
        private static LoopCondLabelRelation RestoreLoopCondLabelRelation(LoopCondLabelRelationMetadata loopCondLabelRelationMetadata)
        {
            LoopCondLabelRelation loopCondLabelRelation;

            // A for-label record becomes a ForLabelRelation, and Type is not copied from metadata
            // in that branch. Every other type becomes a base relation that keeps the metadata
            // Type.
            if (loopCondLabelRelationMetadata.Type == ProgramElementTypes.forLblelment)
            {
                loopCondLabelRelation = new ForLabelRelation();
            }
            else
            {
                loopCondLabelRelation = new LoopCondLabelRelation();
                loopCondLabelRelation.Type = loopCondLabelRelationMetadata.Type;
            }
            // Index and Label are copied for both kinds of relation.
            loopCondLabelRelation.Index = loopCondLabelRelationMetadata.Index;
            loopCondLabelRelation.Label = loopCondLabelRelationMetadata.Label;

            return loopCondLabelRelation;
        }

        /// <summary>
        /// Restore the temp memory relation.
        /// </summary>
        /// <param name="tempMemoryRelationMetadata">Metadata.</param>
        /// <returns>The temp memory relation restored.</returns>
        private static TempMemoryRelation RestoreTempMemoryRelation(TempMemoryRelationMetadata tempMemoryRelationMetadata)
        {
            var tempMemoryRelation = new TempMemoryRelation();
            // The stored addresses are appended in order to the new relation's address list.
            tempMemoryRelation.TempMemoryAddresses.AddRange(tempMemoryRelationMetadata.TempMemoryAddress);
            tempMemoryRelation.SectionNumber = tempMemoryRelationMetadata.SectionNumber;
            tempMemoryRelation.RungIndex = tempMemoryRelationMetadata.RungIndex;

            return tempMemoryRelation;
        }

        /// <summary>
        /// Gets the user function object from metadata.
        /// </summary>
        /// <param name="userFunctionObjectMetadata">The user function object.</param>
        private static UserFunctionObject GetUserFunctionObjectFromMetadata(UserFunctionObject userFunctionObjectMetadata)
        {
            UserFunctionObject userFunctionObject = null;
            // CompiledType picks the concrete object class. Any value other than the three listed
            // leaves the variable null, so the first assignment below throws a
            // NullReferenceException.
            switch (userFunctionObjectMetadata.CompiledType)
            {
                case UserFunctionObjectCompiledType.CompiledDouble:
                    userFunctionObject = new UserFunctionDoubleObject();
                    break;
                case UserFunctionObjectCompiledType.CompiledFloat:
                    userFunctionObject = new UserFunctionFloatObject();
                    break;
                case UserFunctionObjectCompiledType.CompiledWord:
                    userFunctionObject = new UserFunctionWordObject();
                    break;
            }
            // Only Type, Index, both addresses and Comment are carried over onto the new object.
            userFunctionObject.Type = userFunctionObjectMetadata.Type;
            userFunctionObject.Index = userFunctionObjectMetadata.Index;
            userFunctionObject.CompiledAddress = userFunctionObjectMetadata.CompiledAddress;
            userFunctionObject.DisplayedAddress = userFunctionObjectMetadata.DisplayedAddress;
            userFunctionObject.Comment = userFunctionObjectMetadata.Comment;

            return userFunctionObject;
        }

        /// <summary>
        /// Gets the template function block from metadata.
        /// </summary>
        /// <param name="templateFunctionBlockMetadata">The template function block from metadata.</param>
        private static TemplateFunctionBlock GetTemplateFunctionBlockFromMetadata(TemplateFunctionBlock templateFunctionBlockMetadata)
        {
            // A fresh block is created here instead of reusing the metadata instance that is
            // passed in.
            var templateFunctionBlock = new TemplateFunctionBlock();
            var type = templateFunctionBlockMetadata.FunctionBlockType;

            // Type, Index, Comment, RootAddress and TemplateAddress are copied. Address is not set
            // here, unlike the template blocks built in RestoreUserFunctionBlockPou, which get a
            // composed "%" address.
            templateFunctionBlock.Type = templateFunctionBlockMetadata.Type;
            templateFunctionBlock.Index = templateFunctionBlockMetadata.Index;
            templateFunctionBlock.Comment = templateFunctionBlockMetadata.Comment;
            templateFunctionBlock.RootAddress = templateFunctionBlockMetadata.RootAddress;
            templateFunctionBlock.TemplateAddress = templateFunctionBlockMetadata.TemplateAddress;

            return templateFunctionBlock;
        }

        #endregion
    }
}
