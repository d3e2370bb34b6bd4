/*
 * Moves I/O scanner devices through the Windows clipboard as XML and keeps the addresses of their
 * expansion modules in step with each device's position. The copy method flattens a rich device
 * view model into a SerialLineProtocolIoScannerLightViewModel and stores its serialized form under
 * a caller-supplied clipboard tag. The get method reads that tag back into a light model. The
 * paste method then rebuilds init requests, channels and cloned module extensions on a target
 * device. Both pasting and saving turn a link number and a device position into a device index
 * string, which UpdateModulesExtensionObjectAddresses writes into every I/O address of a module.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
   /// <summary>
   /// Helper used to manage the conversion of the devices model between S3LI and SM3.
   /// </summary>
   public static partial class IoScannerVmHelper
   {
      /// <summary>
      /// Gets the device from clipboard if the device is compatible with S3LI/SM3.
      /// </summary>
      /// <param name="clipboardTag">The clipboard tag.</param>
      /// <returns></returns>
      internal static SerialLineProtocolIoScannerLightViewModel GetDeviceFromClipboard(string clipboardTag)
      {
         // Stays null unless every step succeeds, so callers get null when the tag is absent, the
         // data is not a string, or the XML does not fit the light model.
         SerialLineProtocolIoScannerLightViewModel deviceVm = null;

         // Any failure, including malformed XML, is swallowed here and reported to the caller only
         // as a null result.
         try
         {
            if (System.Windows.Clipboard.ContainsData(clipboardTag))
            {
               XmlSerializer serializer = new XmlSerializer(typeof(SerialLineProtocolIoScannerLightViewModel));
               string clipboardData = System.Windows.Clipboard.GetData(clipboardTag) as string;
               if (clipboardData != null)
               {
                  using (TextReader reader = new StringReader(clipboardData))
                  using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { CheckCharacters = false }))
                  {
                     // The `as` cast yields null rather than throwing if the deserialized object
                     // is not the expected type.
                     deviceVm = serializer.Deserialize(xmlReader) as SerialLineProtocolIoScannerLightViewModel;
                  }
               }
            }
         }
         catch (Exception)
         {
            // Not a compatible device found.
         }

         return deviceVm;
      }

      /// <summary>
      /// Copies the ioscanner device according to S3LI/SM3 MLI format.
      /// </summary>
      internal static void CopyIoScannerDevice(IoScannerDeviceViewModel deviceVm, string clipboardTag)
      {
         // The writer uses the invariant culture so the serialized text does not depend on the
         // user's locale.
         using (StringWriter textWriter = new StringWriter (CultureInfo.InvariantCulture))
         {
            XmlSerializer serializer = new XmlSerializer(typeof(SerialLineProtocolIoScannerLightViewModel));
            // The light model carries only plain data, so it can be serialized without the
            // assistant view models that hang off the live device.
            SerialLineProtocolIoScannerLightViewModel deviceVmTest = new SerialLineProtocolIoScannerLightViewModel()
            {
               DeviceId = deviceVm.DeviceId,
               DeviceName = deviceVm.DeviceName,
               Address = deviceVm.Address,
               DeviceTypeName = deviceVm.DeviceTypeName,
               SlaveAddress = deviceVm.SlaveAddress,
               ResponseTime = deviceVm.ResponseTime,
               ResetVariable = deviceVm.ResetVariable,
               DeviceTypeId = deviceVm.DeviceTypeId,
            };

            // Only remote server devices carry the two unit ids; other devices leave them at their
            // defaults in the copy.
            var remoteInputOutputVm = deviceVm as RemoteServerViewModel;
            if (remoteInputOutputVm != null)
            {
               deviceVmTest.InitRequestUnitId = remoteInputOutputVm.InitRequestUnitId;
               deviceVmTest.ChannelUnitId = remoteInputOutputVm.ChannelUnitId;
            }

            // Channel settings live on each channel's advanced assistant, so they are read from
            // there and flattened into one light channel.
            foreach (IoScannerChannelViewModel channel in deviceVm.ChannelsAssistantViewModel.Channels)
            {
               deviceVmTest.Channels.Add(new IoScannerChannelLightViewModel()
               {
                  ChannelId = channel.ChannelId,
                  Name = channel.ChannelAdvancedAssistantViewModel.Name,
                  AccessType = channel.ChannelAdvancedAssistantViewModel.AccessType,
                  Trigger = channel.ChannelAdvancedAssistantViewModel.Trigger,
                  CyclingTime = channel.ChannelAdvancedAssistantViewModel.CyclingTime,
                  MemoryBit = channel.ChannelAdvancedAssistantViewModel.MemoryBit,
                  Comment = channel.ChannelAdvancedAssistantViewModel.Comment,
                  ReadOffset = channel.ChannelAdvancedAssistantViewModel.ReadOffset,
                  ReadLength = channel.ChannelAdvancedAssistantViewModel.ReadLength,
                  WriteOffset = channel.ChannelAdvancedAssistantViewModel.WriteOffset,
                  WriteLength = channel.ChannelAdvancedAssistantViewModel.WriteLength,
                  CanEditChannel = channel.ChannelAdvancedAssistantViewModel.CanEditChannel,
                  ErrorHandling = channel.ChannelAdvancedAssistantViewModel.ErrorHandling
               });
            }

            foreach (IoScannerInitRequestViewModel initRequest in deviceVm.InitRequestsAssistantViewModel.InitRequests)
            {
               deviceVmTest.InitRequests.Add(new IoScannerInitRequestLightViewModel()
               {
                  RequestId = initRequest.RequestId,
                  AccessType = initRequest.AccessType,
                  Offset = initRequest.Offset,
                  Length = initRequest.Length,
                  InitializationValue = initRequest.InitializationValue,
                  Comment = initRequest.Comment,
                  CanEditInitRequest = initRequest.CanEditInitRequest
               });
            }

            // Extensions are cloned so that later edits to the source device do not reach the
            // copied data.
            foreach (ModuleExtensionObject extension in deviceVm.ModuleExtensionObjects)
            {
               deviceVmTest.ModuleExtensionObjects.Add((ModuleExtensionObject)extension.Clone());
            }

            serializer.Serialize(textWriter, deviceVmTest);
            // The clipboard is cleared first, so the copied device is the only data left on it.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData(clipboardTag, textWriter.ToString());
         }
      }

      /// <summary>
      /// Pastes the ioscanner device coming from S3LI/SM3.
      /// </summary>
      internal static void PasteIoScannerDevice(SerialLineProtocolIoScannerLightViewModel clipboardDevice, IoScannerDeviceViewModel deviceViewModel, int deviceNameIndex, int link)
      {
         // Pasted init requests are appended after any already on the target. Each RequestId is
         // taken from the current count rather than from the clipboard: with 3 existing requests,
         // two pasted ones get ids 3 and 4.
         foreach (IoScannerInitRequestLightViewModel initRequest in clipboardDevice.InitRequests)
         {
            IoScannerInitRequestViewModel inputIoScannerInitRequestViewModel = new IoScannerInitRequestViewModel
            {
               RequestId = deviceViewModel.InitRequestsAssistantViewModel.InitRequests.Count,
               AccessType = initRequest.AccessType,
               Offset = initRequest.Offset,
               Length = initRequest.Length,
               InitializationValue = initRequest.InitializationValue,
               Comment = initRequest.Comment,
               CanEditInitRequest = initRequest.CanEditInitRequest,
            };

            deviceViewModel.InitRequestsAssistantViewModel.InitRequests.Add(inputIoScannerInitRequestViewModel);
         }

         // Channels are numbered the same way, using the target's channel count at the moment each
         // one is added.
         foreach (IoScannerChannelLightViewModel channel in clipboardDevice.Channels)
         {
            IoScannerChannelAdvancedAssistantViewModel channelAdvancedAssistantViewModel = new IoScannerChannelAdvancedAssistantViewModel
            {
               Name = channel.Name,
               AccessType = channel.AccessType,
               Trigger = channel.Trigger,
               CyclingTime = channel.CyclingTime,
               MemoryBit = channel.MemoryBit,
               Comment = channel.Comment,
               ReadOffset = channel.ReadOffset,
               ReadLength = channel.ReadLength,
               WriteOffset = channel.WriteOffset,
               WriteLength = channel.WriteLength,
               CanEditChannel = channel.CanEditChannel,
               ErrorHandling = channel.ErrorHandling
            };

            deviceViewModel.ChannelsAssistantViewModel.Channels.Add(new IoScannerChannelViewModel(deviceViewModel.ChannelsAssistantViewModel.Channels.Count, channelAdvancedAssistantViewModel));
         }

         // The link number is written as is and the device position is zero-padded to at least two
         // digits. For example, link 2 with position 5 gives "205", and link 2 with position 123
         // gives "2123".
         string deviceIndex = string.Concat(link, deviceNameIndex.ToString("D2"));

         foreach (ModuleExtensionObject extension in clipboardDevice.ModuleExtensionObjects)
         {
            // Each pasted extension is cloned, so pasting the same clipboard data twice never
            // shares a module object between devices.
            ModuleExtensionObject newExtension = (ModuleExtensionObject)extension.Clone();
            // The image path is rebuilt from the catalogue item that matches the extension's
            // reference.
            newExtension.ImagePath = Controllers.ModuleEditor.PlcHelper.GetImagePath(ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(extension.Reference), false);
            // After the common slots are loaded, the addresses are rewritten so the module points
            // at this device's index before it joins the device.
            Controllers.ModuleEditor.PlcHelper.LoadCommonSlots(newExtension);
            UpdateModulesExtensionObjectAddresses(newExtension, deviceIndex);
            deviceViewModel.ModuleExtensionObjects.Add(newExtension);
         }
      }

      /// <summary>
      /// Changes the device address.
      /// </summary>
      private static void ChangeDeviceAddress(BasePlcObject obj, string deviceIndex)
      {
         // ioRegex must define groups named "prefix" and "suffix". Whatever lies between them is
         // replaced by the device index.
         Match match = ioRegex.Match(obj.Address);

         // An address that does not match is left unchanged.
         if (match.Success)
         {
            obj.Address = match.Groups["prefix"].Value + deviceIndex + match.Groups["suffix"].Value;
         }
      }

      /// <summary>
      /// Updates the modules extension object addresses of the device according to its position in the project (required for devices after copy/cut/paste/switch).
      /// </summary>
      public static void UpdateModulesExtensionObjectAddresses(ModuleExtensionObject module, string mainIndex)
      {
         // All six I/O collections of the module are rewritten with the same index: digital inputs
         // and outputs, analog inputs and outputs, and both analog status lists.
         foreach (DiscretInput discretInput in module.DigitalInputs)
         {
            ChangeDeviceAddress (discretInput, mainIndex);
         }

         foreach (DiscretOutput discretOutput in module.DigitalOutputs)
         {
            ChangeDeviceAddress (discretOutput, mainIndex);
         }

         foreach (AnalogIO analogIo in module.AnalogInputs)
         {
            ChangeDeviceAddress (analogIo, mainIndex);
         }

         foreach (AnalogIO analogIo in module.AnalogOutputs)
         {
            ChangeDeviceAddress (analogIo, mainIndex);
         }

         foreach (AnalogIoStatus analogIo in module.AnalogInputsStatus)
         {
            ChangeDeviceAddress (analogIo, mainIndex);
         }

         foreach (AnalogIoStatus analogIo in module.AnalogOutputsStatus)
         {
            ChangeDeviceAddress (analogIo, mainIndex);
         }
      }

      /// <summary>
      /// Saves the io scanner view model
      /// </summary>
      /// <param name="ioScannerDevices">The io scanner devices.</param>
      /// <param name="link">The main index of the io scanner </param>
      internal static void SaveIoScannerViewModel(ObservableCollection<SerialLineIoScannerDeviceEntity> ioScannerDevices, int link)
      {
         // The ongoing flag is saved and set for the length of the loop, then put back to its
         // earlier value instead of being cleared. That way a call made while another operation
         // holds the flag leaves it set.
         var oldOngoing = ongoing;
         ongoing = true;
         // A device's index comes from its position in the collection, so after a device is
         // removed or reordered, every later device gets a new index on the next save.
         for (int ioScannerDeviceIndex = 0; ioScannerDeviceIndex < ioScannerDevices.Count(); ioScannerDeviceIndex++)
         {
            var ioScannerDeviceEntity = ioScannerDevices.ElementAt(ioScannerDeviceIndex);
            // The index is built the same way as in pasting. Link 1 and the third device (position
            // 2) give "102".
            string deviceIndex = string.Concat(link, ioScannerDeviceIndex.ToString("D2"));

            // Every extension of the device is renumbered, so its addresses follow the device's
            // current place in the scanner.
            foreach (ModuleExtensionObject extension in ioScannerDeviceEntity.ModulesExtensionObject)
            {
               UpdateModulesExtensionObjectAddresses(extension, deviceIndex);
            }
         }

         // The flag is restored only after every device has been processed.
         ongoing = oldOngoing;
      }
   }
}
