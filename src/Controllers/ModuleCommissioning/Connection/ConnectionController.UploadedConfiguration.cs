/*
 * Reads configuration back through the code generator service and writes it into a
 * ProjectDescriptor: instances of user function blocks, digital and analog extension module
 * settings, output fallback values, SMS block texts and motion task tables. Every read uses the
 * same steps: call the Begin method with an empty callback, block on AsyncWaitHandle, call the
 * matching End method, pass the ActionResult to AsyncHelper.TestActionResult, and then use Result
 * only if Success is true. These steps make each call synchronous on the calling thread. The two
 * other helpers deselect ladder elements and make WPF check command availability again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System.Windows;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
   public partial class ConnectionController : BaseController<IModuleCommissioningView>
   {
      /// <summary>
      /// Deselects the ladder elements in the selected rung, then clears the system clipboard if it
      /// holds a list of ladder entities. If no rung is selected, the deselection step is skipped,
      /// but the clipboard check still runs.
      /// </summary>
      private static void ReleaseLadderElements()
      {
         // Unselect all elements
         RungController rungController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().GetSelectedRungController();
         if (rungController != null)
         {
            // The selected elements are copied into a list first, so the set being cleared is
            // fixed before any IsSelected flag changes.
            List<LadderElementViewModel> selectedLadderElements = rungController.LadderElements
               .Where(l => l.IsSelected).ToList();

            foreach (LadderElementViewModel ladderElement in selectedLadderElements)
            {
               ladderElement.IsSelected = false;
            }
         }

         // Clear clipboard elements if there are any
         List<LadderEntity> ladderEntities = ClipboardHelper.GetDataFromClipboard<List<LadderEntity>>();
         // The clipboard is cleared only when it holds a non-empty ladder entity list. Any other
         // clipboard content stays as it is.
         if (ladderEntities != null && ladderEntities.Any())
         {
            Clipboard.Clear();
         }
      }

      /// <summary>
      /// Refreshes the versioning controller's message visibility and border status before asking
      /// WPF to check command availability again.
      /// </summary>
      private void InvalidateCommand()
      {
         _versioningController.NotifyMessagesVisibility();
         _versioningController.NotifyBordersStatus();
         // Makes WPF raise RequerySuggested, so commands bound in the UI check CanExecute again
         // against the updated state.
         CommandManager.InvalidateRequerySuggested();
      }

      #region UDFB computing

      /// <summary>
      /// Makes sure each user function block POU has one instance per CPU instance slot
      /// (UdfbInstanceMax). A missing instance is created and inserted. An existing instance gets
      /// its internal template function blocks relinked to the POU's templates.
      /// </summary>
      private void UpdateUdfbCollection(ProjectDescriptor projectDescriptor)
      {
         // Instance numbering starts after all user function POUs and user function block POUs.
         // For example, with 2 function POUs and 3 function block POUs, numbering starts at 6.
         Int32 udfbAddresStart = projectDescriptor.SoftwareConfiguration.UserFunctionPous.Count + projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count + 1;
         Int32 i = 0;
         for (Int32 pouIndex = 0; pouIndex < projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.Count(); pouIndex++)
         {
            UserFunctionBlockPou pou = projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.ElementAt(pouIndex);
            for (Int32 udfbIndex = 0;
               udfbIndex < projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax;
               udfbIndex++)
            {
               // This is a flat index over all POUs and slots. Example: start 6, UdfbInstanceMax
               // 4, POU 1, slot 2 gives 6 + 1*4 + 2 = 12. The lookup below finds an existing
               // instance by this number.
               int udfbIndex1 = udfbAddresStart + pouIndex * projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax + udfbIndex;
               UserDefineFunctionBlock udfb =
                  projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.FirstOrDefault(
                     existing => existing.UdfbIndex == udfbIndex1);
               if (udfb == null)
               {
                  // A new instance's Address is the POU base address followed by the slot number
                  // within that POU. Index holds that same slot number, while UdfbIndex holds the
                  // flat number.
                  UserDefineFunctionBlock udfb1 = new UserDefineFunctionBlock(pou, projectDescriptor.ManagementLevel)
                                                  {
                                                     Address = String.Format("{0}{1}", pou.BaseAddress, udfbIndex),
                                                     Index = udfbIndex
                                                  };
                  udfb = udfb1;
                  udfb.UpdateUdfbIndex(udfbIndex1);

                  // The insert position is the running slot count i, so a new instance lands at
                  // its slot position counted from the start of the list.
                  projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks.Insert(i, udfb);
               }
               else // It means we update instance => Update internal sections if needed
               {
                  // Relinking happens only for templates whose TemplateAddress matches an existing
                  // instance function block. Templates without a match are ignored.
                  foreach (var template in pou.TemplateFunctionBlocks)
                  {
                     InstanceFunctionBlock instanceFunctionBlock = udfb.InstanceFunctionBlocks.FirstOrDefault(ii => ii.TemplateAddress == template.TemplateAddress);
                     if (instanceFunctionBlock != null)
                     {
                        instanceFunctionBlock.InternalTemplateFunctionBlock = template.InternalFunctionBlock;
                     }
                  }
               }

               // The counter advances for every slot, whether the instance was created or already
               // existed, so the insert positions stay aligned with slot order.
               i++;
            }
         }
      }
      #endregion

      #region Analog computing

      /// <summary>
      /// For each extension module with at least one digital input or output, reads its functional
      /// mode and rebuilds its digital I/O settings. Any failed read or unknown mode throws a
      /// generic exception, which stops processing of the remaining modules.
      /// </summary>
      private void ComputeDigitalIos(ProjectDescriptor uploadedProject)
      {
         foreach (ModuleExtensionObject extensionModule in uploadedProject.HardwareConfiguration.Plc.Extensions)
         {
            if (extensionModule.DigitalInputs.Count + extensionModule.DigitalOutputs.Count > 0)
            {
               // The service is called with Index + 1, so the module with Index 0 is requested as
               // module 1.
               IAsyncResult asyncResult = _codeGeneratorService.BeginGetFunctionalModeForDigitalModule(extensionModule.Index + 1, iar2 => { }, null);
               asyncResult.AsyncWaitHandle.WaitOne();
               ActionResult actionResult1 = _codeGeneratorService.EndGetFunctionalModeForDigitalModule(asyncResult);
               AsyncHelper.TestActionResult(actionResult1);
               if (actionResult1.Success)
               {
                  // Result is unboxed as uint and then converted to int before the switch.
                  int result = (int)(uint)actionResult1.Result;
                  switch (result)
                  {
                     // In mode 0, no configuration buffer is read, and AnalogBufferHelper gets
                     // null in its place.
                     case 0:
                        {
                           AnalogBufferHelper.ComputeDigitalIos(extensionModule, null, result);
                        }
                        break;

                     // Mode 1 needs a second call for the module's special configuration buffer.
                     // The buffer and the mode are then passed on together.
                     case 1:
                        {
                           asyncResult = _codeGeneratorService.BeginGetSpecialConfBufferForDigitalModule(extensionModule.Index + 1, iar2 => { }, null);
                           asyncResult.AsyncWaitHandle.WaitOne();
                           ActionResult actionResult2 = _codeGeneratorService.EndGetSpecialConfBufferForDigitalModule(asyncResult);
                           AsyncHelper.TestActionResult(actionResult2);
                           if (actionResult2.Success)
                           {
                              byte[] buffer = actionResult2.Result as byte[];
                              AnalogBufferHelper.ComputeDigitalIos(extensionModule, buffer, result);
                           }
                           else
                           {
                              throw new Exception("Internal error");
                           }
                        }
                        break;
                     // Only modes 0 and 1 are handled. Any other value is treated as an internal
                     // error.
                     default:
                        throw new Exception("Internal error");
                  }
               }
               else
               {
                  throw new Exception("Internal error");
               }
            }
         }
      }

      /// <summary>
      /// For each extension module with analog I/O, reads and applies its special configuration
      /// buffer. If the module has analog outputs, it also restores their fallback values. Unlike
      /// the digital pass, a failed read here throws nothing and leaves that part of the module
      /// unchanged.
      /// </summary>
      private void ComputeAnalogIos(ProjectDescriptor uploadedProject)
      {
         foreach (ModuleExtensionObject extensionModule in uploadedProject.HardwareConfiguration.Plc.Extensions)
         {
            if (extensionModule.AnalogInputs.Count + extensionModule.AnalogOutputs.Count > 0)
            {
               IAsyncResult asyncResult = _codeGeneratorService.BeginGetSpecialConfBufferForAnalogModule(extensionModule.Index + 1, iar2 => { }, null);
               asyncResult.AsyncWaitHandle.WaitOne();
               ActionResult actionResult = _codeGeneratorService.EndGetSpecialConfBufferForAnalogModule(asyncResult);
               AsyncHelper.TestActionResult(actionResult);
               if (actionResult.Success)
               {
                  byte[] buffer = actionResult.Result as byte[];
                  AnalogBufferHelper.ComputeAnalogIos(extensionModule, buffer);
               }


               // The fallback read runs whether or not the configuration read above succeeded.
               if (extensionModule.AnalogOutputs.Count > 0)
               {
                  asyncResult = _codeGeneratorService.BeginGetQFallbackModuleConf(extensionModule.Index + 1, iar2 => { }, null);
                  asyncResult.AsyncWaitHandle.WaitOne();
                  ActionResult actionResult2 = _codeGeneratorService.EndGetQFallbackModuleConf(asyncResult);
                  AsyncHelper.TestActionResult(actionResult2);
                  if (actionResult2.Success)
                  {
                     byte[] buffer = actionResult2.Result as byte[];
                     AnalogBufferHelper.RestoreQFallback(extensionModule, buffer);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Reads two fallback buffers, one for EtherNet/IP output assemblies and one for Modbus
      /// mapping input registers. Each buffer holds consecutive 16-bit values, in the same order as
      /// the matching network objects.
      /// </summary>
      private void ComputeNetworkObjectFallback(ProjectDescriptor projectDescriptor)
      {
         IAsyncResult asyncResult = _codeGeneratorService.BeginGetQFallbackEthernetIp(iar2 => { }, null);
         asyncResult.AsyncWaitHandle.WaitOne();
         ActionResult actionResult = _codeGeneratorService.EndGetQFallbackEthernetIp(asyncResult);
         AsyncHelper.TestActionResult(actionResult);
         if (actionResult.Success)
         {
            // The result is cast directly to byte[], so a successful result of any other type
            // throws InvalidCastException.
            byte[] result = (byte[])actionResult.Result;
            Int32 index = 0;
            foreach (NetworkObject outputAssembly in projectDescriptor.HardwareConfiguration.Plc.Cpu.OutputAssemblys)
            {
               // Object n needs bytes 2n and 2n+1. For example, n = 3 requires Length > 7. Objects
               // past the end of a short buffer keep their current FallbackValue.
               if (result.Length > 2 * index + 1)
               {
                  // BitConverter reads the two bytes in the machine's byte order.
                  outputAssembly.FallbackValue = BitConverter.ToInt16(result, 2 * index);
               }
               index++;
            }
         }
         // The Modbus read runs even if the EtherNet/IP read failed. Each block checks its own
         // Success.
         asyncResult = _codeGeneratorService.BeginGetQFallbackModbusMapping(iar2 => { }, null);
         asyncResult.AsyncWaitHandle.WaitOne();
         actionResult = _codeGeneratorService.EndGetQFallbackModbusMapping(asyncResult);
         AsyncHelper.TestActionResult(actionResult);
         if (actionResult.Success)
         {
            byte[] result = (byte[])actionResult.Result;
            int index = 0;
            foreach (NetworkObject inputRegister in projectDescriptor.HardwareConfiguration.Plc.Cpu.InputRegisters)
            {
               if (result.Length > 2 * index + 1)
               {
                  inputRegister.FallbackValue = BitConverter.ToInt16(result, 2 * index);
               }
               index++;
            }
         }
      }
      #endregion

      #region SMS FB conf

      /// <summary>
      /// Copies phone numbers, commands and messages from the device SMS configuration into the
      /// first SendRecvSMS function block, if the project has one.
      /// </summary>
      private void ComputeSmsFunctionBlockConfiguration(ProjectDescriptor projectDescriptor)
      {
         SendRecvSMS smsFb =
            projectDescriptor.SoftwareConfiguration.FunctionBlocks.FirstOrDefault(e => e is SendRecvSMS) as SendRecvSMS;
         if (smsFb != null)
         {
            IAsyncResult asyncResult = _codeGeneratorService.BeginGetSmsConf(iar => { }, null);
            asyncResult.AsyncWaitHandle.WaitOne();
            ActionResult actionResult = _codeGeneratorService.EndGetSmsConf(asyncResult);
            AsyncHelper.TestActionResult(actionResult);
            if (actionResult.Success)
            {
               List<List<string>> result = actionResult.Result as List<List<string>>;
               // The buffer must be exactly three lists, in this order: phone numbers, commands,
               // messages. Anything else, including a non-list result, throws with the resource
               // message.
               if (result == null || result.Count != 3)
               {
                  throw new ArgumentOutOfRangeException(Business.Resources.NonLocalized.InvalidSmsConfBuffer);
               }
               // Each list fills the block's entries by position. The number of entries written
               // comes from the buffer, not from the block's collections.
               for (int i = 0; i < result[0].Count; i++)
               {
                  smsFb.PhoneNumbers[i].Content = result[0][i];
               }
               for (int i = 0; i < result[1].Count; i++)
               {
                  smsFb.Commands[i].Content = result[1][i];
               }
               for (int i = 0; i < result[2].Count; i++)
               {
                  smsFb.Messages[i].Content = result[2][i];
               }
            }
         }
      }

      #endregion

      #region MotionTask computing

      /// <summary>
      /// For each configured motion task table, reads its steps as five parallel arrays: delays,
      /// events, type bytes, next-step bytes and function block index bytes. Each step's fields are
      /// rebuilt from these arrays, and a usage is recorded on the function block that refers to
      /// the table.
      /// </summary>
      private void ComputeMotionTaskTableConfiguration(ProjectDescriptor currentProject)
      {
         foreach (MotionTaskTable motionTaskTable in currentProject.SoftwareConfiguration.MotionTaskTables.Where(e => e.IsConfigured))
         {
            IAsyncResult asyncResult = _codeGeneratorService.BeginGetMotionTaskTable(motionTaskTable.Index, iar => { }, null);
            asyncResult.AsyncWaitHandle.WaitOne();
            ActionResult actionResult = _codeGeneratorService.EndGetMotionTaskTable(asyncResult);
            AsyncHelper.TestActionResult(actionResult);
            if (actionResult.Success)
            {
               // If the result is not this exact tuple type, the cast yields null and the table is
               // left unchanged.
               Tuple<string[], string[], byte[], byte[], byte[]> motionStep = actionResult.Result as Tuple<string[], string[], byte[], byte[], byte[]>;
               if (motionStep != null)
               {
                  // The step count comes from the length of the delay array (Item1). The other
                  // four arrays are indexed at the same position.
                  for (int i = 0; i < motionStep.Item1.Length; i++)
                  {
                     // The type must be set first, because the switch below reads it back to
                     // choose the Pto prefix.
                     motionTaskTable.MotionSteps[i].Type = (MotionStepTypeEnum)motionStep.Item3[i];

                     string functionType;
                     switch (motionTaskTable.MotionSteps[i].Type)
                     {
                        case MotionStepTypeEnum.MoveAbsolute:
                           functionType = FunctionBlockFactoryManager.Instance.GetFunctionBaseAddress(ProgramElementTypes.MoveAbsoluteConf);
                           break;
                        case MotionStepTypeEnum.MoveAdditive:
                           functionType = FunctionBlockFactoryManager.Instance.GetFunctionBaseAddress(ProgramElementTypes.MoveAdditiveConf);
                           break;
                        case MotionStepTypeEnum.MoveRelative:
                           functionType = FunctionBlockFactoryManager.Instance.GetFunctionBaseAddress(ProgramElementTypes.MoveRelativeConf);
                           break;
                        case MotionStepTypeEnum.MoveVelocity:
                           functionType = FunctionBlockFactoryManager.Instance.GetFunctionBaseAddress(ProgramElementTypes.MoveVelocityConf);
                           break;
                        case MotionStepTypeEnum.Wait:
                           functionType = FunctionBlockFactoryManager.Instance.GetFunctionBaseAddress(ProgramElementTypes.MotionTaskTableWait);
                           break;
                        default:
                           // For a step type with no case, the prefix is empty, so Pto becomes
                           // only the index number.
                           functionType = string.Empty;
                           break;
                     }

                     // Pto is the base address of the step's configuration function block followed
                     // by its index byte. InvariantCulture keeps the digits independent of the
                     // current culture.
                     motionTaskTable.MotionSteps[i].Pto = functionType + motionStep.Item5[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
                     motionTaskTable.MotionSteps[i].Next = (MotionStepNextEnum)motionStep.Item4[i];
                     motionTaskTable.MotionSteps[i].Delay = motionStep.Item1[i];
                     motionTaskTable.MotionSteps[i].Event = motionStep.Item2[i];

                     // Blocks that do not implement IMotionTaskTable are skipped.
                     IFunctionBlock functionBlock = currentProject.SoftwareConfiguration.FunctionBlocks.FirstOrDefault(e => e is IMotionTaskTable && ((IMotionTaskTable)e).MotionTaskTableIndex == motionTaskTable.Index);
                     // Only the first matching block gets the usage, and it is added once for
                     // every step in the table, not once per table.
                     if (functionBlock != null)
                     {
                        ((BasePlcObject)functionBlock).AddUsage(string.Format(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.MotionTaskStepUsage, motionTaskTable.Index));
                     }
                  }
               }
            }
         }
      }
      #endregion
   }
}
