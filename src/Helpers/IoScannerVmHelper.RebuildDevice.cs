/*
 * Rebuilds the init requests and exchange channels of each TM3BC bus-coupler device in a
 * serial-line IO scanner from that device's expansion modules. For each such device it reads the
 * coupler's timing and offset values from the catalogue. It then builds a coupler object whose
 * expansion bus holds one module device for each non-expander module, with its channels, output
 * fallback settings, a 21-byte definition block and any special configuration. A configuration
 * builder turns that bus into a payload, which becomes a config-enter request, a run of data
 * requests and a config-quit request on the matching view model. The view model's channels are
 * then replaced by two status channels and, when the modules have any IO, one read/write channel,
 * keeping cycling times from the first three old channels. Devices and view models are paired by
 * position, and devices of other types are left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.FileVerification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CtrlIo.CommonTM3BCUtilities;
using JaldeMex.CtrlIo.ModularDeviceUtilities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// This class contains helper methods for the IO scanner view model.
    /// </summary>
    public static partial class IoScannerVmHelper
    {
        /// <summary>
        /// Rebuil an IO Scanner device.
        /// </summary>
        /// <param name="devices">the device list.</param>
        /// <param name="entities">the entities.</param>
        public static void ReBuildIoScannerDevice(IEnumerable<SerialLineIoScannerDeviceEntity> devices, List<IoScannerDeviceViewModel> entities)
        {
            // The catalogue service is resolved once from the global service locator for the whole
            // call. It supplies the coupler's timing values, and each module's configuration
            // structure is read from it too.
            ICatalogueService catalog = ServiceLocator.Current.GetInstance<ICatalogueService>();

            // Devices and view models are matched by index. The entities list must therefore be in
            // the same order as the devices and hold at least as many items, or ElementAt(i) below
            // throws.
            for (int i = 0; i < devices.Count(); i++)
            {
                SerialLineIoScannerDeviceEntity deviceEntity = devices.ElementAt(i);

                //remove existing init request of TM3BC
                if (deviceEntity.DeviceGeneralType == IoScannerDeviceType.SerialLineNimBaseDevice)
                {
                    // The view model is looked up only for bus-coupler devices, at the same index
                    // as the device it describes.
                    IoScannerDeviceViewModel viewModel3 = entities.ElementAt(i);
                    viewModel3.InitRequestsAssistantViewModel.InitRequests.Clear();

                    string sFolderName = deviceEntity.DeviceTypeName;

                    // Catalogue device type id 38 is the default. The TM3BCEIP type name switches
                    // to id 39 and to the TM3BCMDBTCP folder, so both type names share one device
                    // description file; any other name uses its own name as the folder.
                    int nTM3BCType = 38;
                    if (sFolderName == "TM3BCEIP")
                    {
                        nTM3BCType = 39;
                        sFolderName = "TM3BCMDBTCP";
                    }

                    //TM3BC Read only parameters in IO Scanner -> do not add init requests for TM3BC 
                    //always delete the existing init requests and add new ones in case of selecting a different TM3BC in GUI
                    string sDevDescPathTM3BC = Path.Combine(ApplicationPathHelper.GetCatalogRootPath(), "BusCoupler", sFolderName, "DeviceDescription", sFolderName + ".devdesc.xml");

                    // The catalogue entry is read through dynamic, so its field names are only
                    // checked at run time. Each field is parsed from text here, and Parse throws
                    // on text that isn't a plain number in range, before any module is processed.
                    dynamic oTM3BCCatalog = catalog.GetIoScannerDeviceFromDeviceTypeId(nTM3BCType);
                    uint nTimeout = uint.Parse(oTM3BCCatalog.Timeout);
                    int nBlockSizeMax = int.Parse(oTM3BCCatalog.BlockSizeMax);
                    uint nInitRequestSizeMax = uint.Parse(oTM3BCCatalog.InitrequestSizeMax);
                    uint nInitRequestsOffset = uint.Parse(oTM3BCCatalog.OffSetCfg);
                    // WordCfgMode gives the offset where the config-enter and config-quit words
                    // are written. OffSetCfg gives the first offset of the configuration data
                    // requests.
                    uint nChannelStructOffset = uint.Parse(oTM3BCCatalog.WordCfgMode);
                    uint nIoScanStatusOffset = uint.Parse(oTM3BCCatalog.StatusOffset);
                    ushort nIoScanStatusSize = ushort.Parse(oTM3BCCatalog.SizeStatusOffset);
                    uint nIoScanStatusOffset1 = uint.Parse(oTM3BCCatalog.StatusOffset1);
                    ushort nIoScanStatusSize1 = ushort.Parse(oTM3BCCatalog.SizeStatusOffset1);
                    uint nIoScanReadOffset = uint.Parse(oTM3BCCatalog.ReadOffset);
                    uint nIoScanWriteOffset = uint.Parse(oTM3BCCatalog.WriteOffset);
                    // These polling rates are catalogue defaults; they are replaced further down
                    // by the user's cycling times when the view model already holds at least three
                    // channels.
                    ushort nPollingRateIO = ushort.Parse(oTM3BCCatalog.PollingRateIO);
                    ushort nPollingRateSts = ushort.Parse(oTM3BCCatalog.PollingRateSts);
                    // The expansion-status rate starts from the same catalogue field as the
                    // coupler-status rate.
                    ushort nPollingRateSts1 = ushort.Parse(oTM3BCCatalog.PollingRateSts);

                    TM3BCDevice oTM3BC = null;
                    // After the folder remap, both TM3BCEIP and TM3BCMDBTCP reach this branch and
                    // get a TM3BCEIPDevice; every other name is built as a TM3BCMDBSLDevice. Both
                    // kinds load the description path built above.
                    if (sFolderName == "TM3BCMDBTCP")
                    {
                        oTM3BC = new TM3BCEIPDevice(sDevDescPathTM3BC);
                    }
                    else
                    {
                        oTM3BC = new TM3BCMDBSLDevice(sDevDescPathTM3BC);

                    }

                    SoMachineBasicContext context = SoMachineBasicContext.Instance;

                    // nPositionIndex counts only non-expander modules and becomes each module's
                    // slot index and channel position, so expanders leave no gap in the slots.
                    // bAfterExpander carries over between iterations to mark the next real module
                    // after an expander.
                    int nPositionIndex = 0;
                    bool bAfterExpander = false;

                    string sCataloguePath = Path.Combine(ApplicationPathHelper.GetCatalogRootPath(), "catalogue");

                    //BC-IO Scan : Implementing "Optional" behavior at Offline Mode
                    foreach (ModuleExtensionObject oModule in deviceEntity.ModulesExtensionObject)
                    {
                        var refModule = catalog.GetCatalogueItem(oModule.Reference);
                        // Module descriptions sit in the catalogue folder under the module
                        // reference, with each '/' turned into '_', so a reference X/Y loads
                        // X_Y.devdesc.xml.
                        var sModuleDevDescPath = Path.Combine(sCataloguePath, oModule.Reference.Replace('/', '_')) + ".devdesc.xml";

                        TM23ModuleDevice oModuleDevice = null;
                        //BC-IO Scan : Implementing "Optional" behavior at Offline Mode
                        if (!oModule.IsExpander)
                        {
                            oModuleDevice = new TM23ModuleDevice(sModuleDevDescPath);

                            ModuleChannel channeDI = null;
                            ModuleChannel channeDO = null;
                            ModuleChannel channelAI = null;
                            ModuleChannel channeAO = null;
                            ModuleChannel channelSTS = null;

                            // Read from the current project's CPU behaviour for every module. When
                            // true, the per-output fallback values are ignored: zeros are
                            // collected instead, and each output later gets a disabled fallback
                            // setting.
                            bool bMaintainOnFallback = context.CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback;

                            byte nDOBytesCount = 0;
                            bool[] abDO = null;
                            short[] aDO = null;

                            //handle status
                            if (oModule.AnalogInputsStatus.Count > 0 || oModule.AnalogOutputsStatus.Count > 0)
                            {
                                // Status is enabled when the module has any analog input or output
                                // status entries; the same test decides further down whether an
                                // STS channel is added.
                                oModuleDevice.AreStatusEnabled = true;
                            }
                            else
                            {
                                oModuleDevice.AreStatusEnabled = false;
                            }

                            //BC-IO Scan : Implementing "Optional" behavior at Offline Mode
                            oModuleDevice.IsOptional = oModule.IsOptionnal;

                            //module behind the expander first special handle
                            oModuleDevice.IsFirstAfterExpander = false;
                            if (bAfterExpander == true)
                            {
                                // The flag set by the previous expander is consumed here, so only
                                // the first module after each expander is marked. Two expanders in
                                // a row just set the flag again.
                                oModuleDevice.IsFirstAfterExpander = true;
                                bAfterExpander = false;
                            }

                            //Fallback
                            if (bMaintainOnFallback == false)
                            {
                                // Digital outputs take precedence: analog outputs are only looked
                                // at when the module has no digital outputs or more than 32. The
                                // byte count rounds outputs up to whole bytes and doubles that,
                                // e.g. 10 outputs give (10+7)/8 = 2, times 2 = 4. Below it only
                                // serves as a non-zero gate for adding fallback settings.
                                if (oModule.DigitalOutputs.Count > 0 && oModule.DigitalOutputs.Count <= 32)
                                {
                                    nDOBytesCount = (byte)(((oModule.DigitalOutputs.Count + 7) / 8) * 2);
                                    abDO = new bool[oModule.DigitalOutputs.Count];
                                    int nIndex = 0;
                                    foreach (DiscretOutput oDI in oModule.DigitalOutputs)
                                    {
                                        abDO[nIndex] = oDI.FallbackValue;
                                        nIndex++;
                                    }
                                }
                                else if (oModule.AnalogOutputs.Count > 0 && oModule.AnalogOutputs.Count <= 8)
                                {
                                    //2 bytes per AO data + AO data size
                                    nDOBytesCount = (byte)((oModule.AnalogOutputs.Count * 2) + ((oModule.AnalogOutputs.Count + 7) / 8));
                                    // For example, 4 analog outputs give 4*2 + (4+7)/8 = 9. Each
                                    // output's FallbackValue is then copied into aDO in list
                                    // order.
                                    aDO = new short[oModule.AnalogOutputs.Count];
                                    int nIndex = 0;
                                    foreach (AnalogIO oAI in oModule.AnalogOutputs)
                                    {
                                        aDO[nIndex] = oAI.FallbackValue;
                                        nIndex++;
                                    }
                                }
                                else
                                {
                                    nDOBytesCount = 0;
                                }
                            }
                            else
                            {
                                // With maintain-on-fallback the same sizes are computed, but every
                                // collected value is false or zero. Below, these arrays only
                                // supply a length, because each output then gets a disabled
                                // fallback setting with no value.
                                if (oModule.DigitalOutputs.Count > 0 && oModule.DigitalOutputs.Count <= 32)
                                {
                                    nDOBytesCount = (byte)(((oModule.DigitalOutputs.Count + 7) / 8) * 2);
                                    abDO = new bool[oModule.DigitalOutputs.Count];
                                    int nIndex = 0;
                                    foreach (DiscretOutput oDI in oModule.DigitalOutputs)
                                    {
                                        abDO[nIndex] = false;
                                        nIndex++;
                                    }
                                }
                                else if (oModule.AnalogOutputs.Count > 0 && oModule.AnalogOutputs.Count <= 8)
                                {
                                    //2 bytes per AO data + AO data size
                                    nDOBytesCount = (byte)((oModule.AnalogOutputs.Count * 2) + ((oModule.AnalogOutputs.Count + 7) / 8));
                                    aDO = new short[oModule.AnalogOutputs.Count];
                                    int nIndex = 0;
                                    foreach (AnalogIO oAI in oModule.AnalogOutputs)
                                    {
                                        aDO[nIndex] = 0;
                                        nIndex++;
                                    }
                                }
                                else
                                {
                                    nDOBytesCount = 0;
                                }
                            }

                            if (oModule.DigitalInputs.Count > 0)
                            {
                                uint nDiOffset = 0;
                                // The last ModuleChannel argument is the point count rounded up to
                                // units of eight, e.g. 12 inputs give (12+7)/8 = 2. Every channel
                                // of a module uses the module's slot position.
                                nDiOffset += (uint)(oModule.DigitalInputs.Count + 7) / 8;
                                channeDI = new ModuleChannel(nPositionIndex, ChannelKind.Input, SignalType.Bit, "DI", nDiOffset);

                                oModuleDevice.AddChannel(channeDI);
                            }

                            if (oModule.DigitalOutputs.Count > 0)
                            {
                                uint nDoOffset = 0;
                                nDoOffset += (uint)(oModule.DigitalOutputs.Count + 7) / 8;
                                channeDO = new ModuleChannel(nPositionIndex, ChannelKind.Output, SignalType.Bit, "DO", nDoOffset);

                                // Fallback settings are added only when the sizing step collected
                                // DO values. There is one setting per output, and an enabled
                                // setting carries one byte: 1 for a true fallback value, 0
                                // otherwise. The k < abDO.Length bound keeps the loop inside the
                                // collected values.
                                if (nDOBytesCount > 0 && abDO.Length > 0)
                                {
                                    if (bMaintainOnFallback == false)
                                    {
                                        byte[][] fallbackValues = new byte[oModule.DigitalOutputs.Count][];
                                        for (int k = 0; k < oModule.DigitalOutputs.Count && k < abDO.Length; k++)
                                        {
                                            fallbackValues[k] = new byte[1];
                                            if (abDO[k] == true)
                                            {
                                                fallbackValues[k][0] = 1;
                                            }
                                            else
                                            {
                                                fallbackValues[k][0] = 0;
                                            }

                                            var fallbackConfigDO = new ModuleOutputFallbackConfiguration(true, fallbackValues[k]);
                                            channeDO.AddConfiguration(fallbackConfigDO);
                                        }
                                    }
                                    else
                                    {
                                        // With maintain-on-fallback every collected output gets a
                                        // disabled setting carrying no value.
                                        for (int k = 0; k < abDO.Length; k++)
                                        {
                                            var fallbackConfigDO = new ModuleOutputFallbackConfiguration(false, null);
                                            channeDO.AddConfiguration(fallbackConfigDO);
                                        }
                                    }
                                }
                                oModuleDevice.AddChannel(channeDO);
                            }

                            if (oModule.AnalogInputs.Count > 0)
                            {
                                uint nAiOffset = 0;
                                // Analog channels use two units per point, e.g. 4 inputs give 8.
                                nAiOffset += (uint)(oModule.AnalogInputs.Count * 2);
                                channelAI = new ModuleChannel(nPositionIndex, ChannelKind.Input, SignalType.Word, "AI", nAiOffset);
                                oModuleDevice.AddChannel(channelAI);
                            }

                            if (oModule.AnalogOutputs.Count > 0)
                            {
                                uint nAoOffset = 0;
                                nAoOffset += (uint)(oModule.AnalogOutputs.Count * 2);
                                channeAO = new ModuleChannel(nPositionIndex, ChannelKind.Output, SignalType.Word, "A0", nAoOffset);

                                // The AO channel is added to the module only inside this block,
                                // that is, only when analog fallback values were collected into
                                // aDO above.
                                if (nDOBytesCount > 0 && aDO != null && aDO.Length > 0)
                                {
                                    if (bMaintainOnFallback == false)
                                    {
                                        byte[][] fallbackValues = new byte[oModule.AnalogOutputs.Count][];
                                        for (int k = 0; k < oModule.AnalogOutputs.Count && k < aDO.Length; k++)
                                        {
                                            fallbackValues[k] = new byte[2];
                                            // Each analog fallback word is split low byte first,
                                            // e.g. 300 (0x012C) becomes {0x2C, 0x01}. Negative
                                            // values keep their two's-complement bytes, e.g. -1
                                            // gives {0xFF, 0xFF}.
                                            fallbackValues[k][0] = (byte)(aDO[k] & 0xFF);
                                            fallbackValues[k][1] = (byte)((aDO[k] >> 8) & 0xFF);
                                            var fallbackConfigDO = new ModuleOutputFallbackConfiguration(true, fallbackValues[k]);
                                            channeAO.AddConfiguration(fallbackConfigDO);
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < oModule.AnalogOutputs.Count; k++)
                                        {
                                            var fallbackConfigDO = new ModuleOutputFallbackConfiguration(false, null);
                                            channeAO.AddConfiguration(fallbackConfigDO);
                                        }
                                    }

                                    oModuleDevice.AddChannel(channeAO);
                                }
                            }

                            if (oModule.AnalogInputsStatus.Count > 0 || oModule.AnalogOutputsStatus.Count > 0)
                            {
                                uint nStsOffset = 0;
                                // The STS size is the number of input status entries plus output
                                // status entries, e.g. 2 and 1 give 3.
                                nStsOffset += (uint)oModule.AnalogInputsStatus.Count;
                                nStsOffset += (uint)oModule.AnalogOutputsStatus.Count;
                                channelSTS = new ModuleChannel(nPositionIndex, ChannelKind.Status, SignalType.Word, "STS", nStsOffset);
                                oModuleDevice.AddChannel(channelSTS);
                            }

                            int nFirmwareMinimalVersion = 0;

                            // The minimum firmware version comes from the catalogue item's custom
                            // exceptions. The first allowed type exception matching an analog
                            // input's type wins. Outputs are searched only when no input matched.
                            // With no match, or no exceptions, it stays 0.
                            if (oModule.AnalogInputs.Any() || oModule.AnalogOutputs.Any())
                            {
                                var oCatalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                                var refItem = oCatalogueService.GetCatalogueItem(oModule.Reference);

                                if (refItem != null && refItem.CatalogException != null && refItem.CatalogException.CustomExceptions.Any())
                                {
                                    bool bFound = false;
                                    foreach (var analogInput in oModule.AnalogInputs)
                                    {
                                        // Input matches require IsInput; the output search below
                                        // requires IsInput to be false. Both require IsType and
                                        // IsAllowed.
                                        var oItemException = refItem.CatalogException.CustomExceptions.FirstOrDefault(ex => ex.IsInput && ex.IsType && ex.IsAllowed && ex.Value == analogInput.Type.Value);
                                        if (oItemException != null)
                                        {
                                            nFirmwareMinimalVersion = oItemException.InternalCatalogVersion;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                    if (bFound == false)
                                    {
                                        foreach (var analogOutput in oModule.AnalogOutputs)
                                        {
                                            var oItemException = refItem.CatalogException.CustomExceptions.FirstOrDefault(ex => (ex.IsInput == false) && ex.IsType && ex.IsAllowed && ex.Value == analogOutput.Type.Value);
                                            if (oItemException != null)
                                            {
                                                nFirmwareMinimalVersion = oItemException.InternalCatalogVersion;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // The version is stored as a byte, so only its low eight bits are
                            // kept. The module's Id is set to the empty Guid.
                            oModuleDevice.FirmwareMinimalVersion = (byte)nFirmwareMinimalVersion;
                            oModuleDevice.Id = Guid.Empty;

                            //Expert config not available
                            byte[] abConfigurationStripped = null;

                            //Specific config problem because of old format of the buffer, force new format
                            byte[] abKPIDefinitionBytes = new byte[21];
                            // Every field starts at 0, and TryParse sets 0 when a catalogue value
                            // isn't a number in the field's range. Such a value therefore
                            // contributes 0 at its position in the definition block.
                            byte bNbIDCodes = 0;
                            byte bIDCode1 = 0;
                            byte bIDCode2 = 0;
                            byte bImpReadSize = 0;
                            byte bImpReadSize2 = 0;
                            byte bImpWriteSize = 0;
                            byte bImpWriteSize2 = 0;
                            byte bConfPageIndex = 0;
                            byte bStPageIndex = 0;
                            byte bIsInStatus = 0;
                            byte bTM2AnalogType = 0;
                            byte bStatusSize = 0;
                            byte bStatusAddr = 0;
                            byte bImpPageIndex = 0;
                            byte bImpReadAddr = 0;
                            sbyte bImpInOffs = 0;
                            sbyte bAnaInCount = 0;
                            byte bImpWriteAddr = 0;
                            sbyte bImpOutOffs = 0;
                            sbyte bAnaOutCount = 0;
                            byte bSpecSize = 0;
                            byte bSpecAddr = 0;
                            sbyte bDC2InOffset = 0;

                            byte.TryParse(refModule.ConfigurationStructure["IdCode1"], out bIDCode1);
                            byte.TryParse(refModule.ConfigurationStructure["ImplicitReadSize"], out bImpReadSize);
                            byte.TryParse(refModule.ConfigurationStructure["ImplicitWriteSize"], out bImpWriteSize);
                            byte bOptional = Convert.ToByte(oModule.IsOptionnal);
                            byte.TryParse(refModule.ConfigurationStructure["ConfPageIndex"], out bConfPageIndex);
                            byte.TryParse(refModule.ConfigurationStructure["NbIdCode"], out bNbIDCodes);
                            byte.TryParse(refModule.ConfigurationStructure["IdCode2"], out bIDCode2);
                            byte.TryParse(refModule.ConfigurationStructure["ImplicitReadSize2"], out bImpReadSize2);
                            byte.TryParse(refModule.ConfigurationStructure["ImplicitWriteSize2"], out bImpWriteSize2);
                            byte.TryParse(refModule.ConfigurationStructure["StatusInImplicit"], out bIsInStatus);
                            byte.TryParse(refModule.ConfigurationStructure["StatusPageIndex"], out bStPageIndex);
                            byte.TryParse(refModule.ConfigurationStructure["TM2AnalogModuleType"], out bTM2AnalogType);
                            byte.TryParse(refModule.ConfigurationStructure["ImplicitPageIndex"], out bImpPageIndex);
                            byte.TryParse(refModule.ConfigurationStructure["ImplicitReadAddr"], out bImpReadAddr);
                            sbyte.TryParse(refModule.ConfigurationStructure["ImplicitInOffset"], out bImpInOffs);
                            bAnaInCount = Convert.ToSByte(oModule.AnalogInputs.Count);
                            byte.TryParse(refModule.ConfigurationStructure["ImplicitWriteAddr"], out bImpWriteAddr);
                            sbyte.TryParse(refModule.ConfigurationStructure["ImplicitOutOffset"], out bImpOutOffs);
                            bAnaOutCount = Convert.ToSByte(oModule.AnalogOutputs.Count);
                            byte.TryParse(refModule.ConfigurationStructure["StatusPageIndex"], out bStatusSize);
                            byte.TryParse(refModule.ConfigurationStructure["StatusInImplicit"], out bStatusSize);
                            // bStatusSize is parsed three times. TryParse overwrites its out value
                            // even on failure, and StatusSize is parsed last, so only StatusSize
                            // decides byte 15.
                            byte.TryParse(refModule.ConfigurationStructure["StatusSize"], out bStatusSize);
                            byte.TryParse(refModule.ConfigurationStructure["StatusAddr"], out bStatusAddr);
                            byte.TryParse(refModule.ConfigurationStructure["ConfForSpecialModuleSize"], out bSpecSize);
                            byte.TryParse(refModule.ConfigurationStructure["ConfForSpecialModuleAddr"], out bSpecAddr);
                            sbyte.TryParse(refModule.ConfigurationStructure["InterByteDelayDC2"], out bDC2InOffset);

                            // A value of -1 in the implicit in/out offset fields is mapped to 0
                            // before being stored as a byte. Any other negative value is stored as
                            // its two's-complement byte, e.g. -3 as 253.
                            if (bImpInOffs == -1)
                            {
                                bImpInOffs = 0;
                            }
                            if (bImpOutOffs == -1)
                            {
                                bImpOutOffs = 0;
                            }

                            int nConfigurationSize = 0;

                            // The 21-byte block is laid out by position: 0-2 ID-code count and
                            // codes; 3 analog type; 4-10 implicit page, then read size, address
                            // and offset, then write size, address and offset; 11-12 second read
                            // and write sizes; 13-16 status flag, page, size and address; 17
                            // configuration page; 18-19 special-module size and address; 20 the
                            // DC2 value.
                            abKPIDefinitionBytes[0] = bNbIDCodes;
                            abKPIDefinitionBytes[1] = bIDCode1;
                            abKPIDefinitionBytes[2] = bIDCode2;
                            abKPIDefinitionBytes[3] = bTM2AnalogType;
                            abKPIDefinitionBytes[4] = bImpPageIndex;
                            abKPIDefinitionBytes[5] = bImpReadSize;
                            abKPIDefinitionBytes[6] = bImpReadAddr;
                            abKPIDefinitionBytes[7] = (byte)(bImpInOffs);
                            abKPIDefinitionBytes[8] = bImpWriteSize;
                            abKPIDefinitionBytes[9] = bImpWriteAddr;
                            abKPIDefinitionBytes[10] = (byte)(bImpOutOffs);
                            abKPIDefinitionBytes[11] = bImpReadSize2;
                            abKPIDefinitionBytes[12] = bImpWriteSize2;
                            abKPIDefinitionBytes[13] = bIsInStatus;
                            abKPIDefinitionBytes[14] = bStPageIndex;
                            abKPIDefinitionBytes[15] = bStatusSize;
                            abKPIDefinitionBytes[16] = bStatusAddr;
                            abKPIDefinitionBytes[17] = bConfPageIndex;

                            //IO scanner specific config parameters
                            if (oModule.DigitalInputs.Count > 0 || oModule.DigitalOutputs.Count > 0)
                            {
                                // Modules with any digital points get zero special-configuration
                                // size and address, and no KPIConfigurationBytes are set.
                                abKPIDefinitionBytes[18] = 0;
                                abKPIDefinitionBytes[19] = 0;
                            }
                            else
                            {
                                // For modules without digital points, the code generator writes
                                // the stripped configuration buffer and its size back through ref,
                                // and that buffer is attached to the module device.
                                AsyncCodeGeneratorService.CompilerDelegate_OnGetConfForSpecialModule(oModule, ref abConfigurationStripped, ref nConfigurationSize);
                                abKPIDefinitionBytes[18] = bSpecSize;
                                abKPIDefinitionBytes[19] = bSpecAddr;
                                oModuleDevice.KPIConfigurationBytes = abConfigurationStripped;
                            }

                            // The signed DC2 value is stored as its two's-complement byte.
                            abKPIDefinitionBytes[20] = (byte)bDC2InOffset;
                            oModuleDevice.KPIDefinitionBytes = abKPIDefinitionBytes;
                            oModuleDevice.Name = "";
                            // Slot indices count non-expander modules only. For example, modules
                            // A, expander, B give A slot 0 and B slot 1, and B is marked as first
                            // after the expander.
                            oModuleDevice.SlotIndex = (byte)nPositionIndex;

                            nPositionIndex++;

                        }
                        else
                        {
                            // Expanders create no module device and take no slot; they only flag
                            // the next module.
                            bAfterExpander = true;
                        }

                        if (oModuleDevice != null)
                        {
                            // Modules go onto the coupler's expansion bus in the device's module
                            // order, and the configuration builder below reads this bus.
                            oTM3BC.ExpansionBus.AddDevice(oModuleDevice);
                        }
                        else if (oModule.IsExpander == false)
                        {
                            throw new Exception("Module " + oModule.Reference + " devdesc not found");
                        }
                    }

                    // The builder gets the catalogue timeout, the maximum block size, a CRC-16
                    // function over a payload from the shared CRC calculator, and the constant 1.
                    // ToList materializes the blocks once, so the first payload can be trimmed in
                    // place below.
                    var configBuilder = new TM3BCConfigurationBuilder(
                        nTimeout,
                        nBlockSizeMax,
                        (byte[] payload) => JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.FileVerification.CrcCalculator.ComputeCrc16InBytes(payload),
                        1);

                    var dataPayloads = configBuilder.GenerateConfigurationBlocks(oTM3BC.ExpansionBus).ToList();
                    int nRequestId = 0;
                    // The request list is cleared again right before refilling, so it ends up
                    // holding only enter, data and quit requests.
                    viewModel3.InitRequestsAssistantViewModel.InitRequests.Clear();

                    //Config Mode Enter
                    SerialLineIoScannerInitRequestEntity oConfigEnter = new SerialLineIoScannerInitRequestEntity();
                    // Request ids count up from 0 across all requests, e.g. enter 0, three data
                    // chunks 1-3, quit 4. The enter request writes one word, bytes 0x01 and 0x00,
                    // at the WordCfgMode offset. It can't be edited.
                    oConfigEnter.RequestId = nRequestId++;
                    oConfigEnter.AccessType = IoScannerInitRequestAccessType.AllWriteAllowDifferent;
                    oConfigEnter.CanEditInitRequest = false;
                    oConfigEnter.Comment = "Config Mode Enter";
                    oConfigEnter.Length = 1;
                    oConfigEnter.InitializationValue = NumberBaseHelper.UShortArrayToString(new byte[2] { 0x01, 0x00 });
                    oConfigEnter.Offset = nChannelStructOffset.ToString();

                    SerialLineIoScannerInitRequestEntity items0 = oConfigEnter;
                    // Each entity is copied field by field into a view-model row, with Length
                    // turned into a string.
                    viewModel3.InitRequestsAssistantViewModel.InitRequests.Add(new IoScannerInitRequestViewModel { RequestId = items0.RequestId, AccessType = items0.AccessType, Offset = items0.Offset, Length = items0.Length.ToString(), InitializationValue = items0.InitializationValue, Comment = items0.Comment, CanEditInitRequest = items0.CanEditInitRequest });

                    //Config Data
                    uint nCurrentOffset = nInitRequestsOffset + 1;

                    UInt32 iByteRemain = 0;
                    if (dataPayloads.Count != 0)
                    {
                        // Only the first payload is split. For example, with a 50-byte payload and
                        // InitrequestSizeMax 20, two 20-byte chunks (10 words each) go to base and
                        // base+10. The remaining 10 bytes (50 > 40) go as a 5-word request at
                        // base+20, where base is OffSetCfg.
                        Int32 iLength = dataPayloads[0].Count();

                        // iByteRemain counts the bytes already sent, and the loop runs while a
                        // full chunk still fits. A payload that is an exact multiple of the chunk
                        // size leaves nothing for the remainder step below.
                        while (iByteRemain + nInitRequestSizeMax <= iLength)
                        {
                            //new bytes buffer to send
                            byte[] newBuffer = dataPayloads[0].Take((int)nInitRequestSizeMax).ToArray();
                            // Sent bytes are dropped from the front of the payload. After the
                            // loop, dataPayloads[0] holds exactly the tail used by the last
                            // request.
                            dataPayloads[0] = dataPayloads[0].Skip((int)nInitRequestSizeMax).ToArray();

                            // Request lengths are in words, half the chunk's byte size.
                            UInt16 iLengthReq = (UInt16)(nInitRequestSizeMax / 2);

                            SerialLineIoScannerInitRequestEntity oConfigData = new SerialLineIoScannerInitRequestEntity
                            {
                                RequestId = nRequestId++,
                                AccessType = IoScannerInitRequestAccessType.AllWriteAllowDifferent,
                                CanEditInitRequest = false,
                                Length = iLengthReq,
                                Comment = "TM3BC config Buffer",
                                InitializationValue = NumberBaseHelper.UShortArrayToString(newBuffer),
                                Offset = (nCurrentOffset - 1).ToString()
                            };

                            viewModel3.InitRequestsAssistantViewModel.InitRequests.Add(new IoScannerInitRequestViewModel { RequestId = oConfigData.RequestId, AccessType = oConfigData.AccessType, Offset = oConfigData.Offset, Length = oConfigData.Length.ToString(), InitializationValue = oConfigData.InitializationValue, Comment = oConfigData.Comment, CanEditInitRequest = oConfigData.CanEditInitRequest });

                            iByteRemain += nInitRequestSizeMax;

                            // nCurrentOffset starts one past OffSetCfg and each request subtracts
                            // 1. The written offsets are therefore OffSetCfg, then OffSetCfg plus
                            // the words already sent.
                            nCurrentOffset += (nInitRequestSizeMax / 2);
                        }

                        if (iLength > iByteRemain)
                        {
                            byte[] newBuffer = dataPayloads[0];
                            // The tail request's length is its byte count halved, written at the
                            // offset reached after the full chunks.
                            UInt16 iLengthReq = (UInt16)(dataPayloads[0].Count() / 2);

                            //Config Data
                            SerialLineIoScannerInitRequestEntity oConfigData2 = new SerialLineIoScannerInitRequestEntity
                            {
                                RequestId = nRequestId++,
                                AccessType = IoScannerInitRequestAccessType.AllWriteAllowDifferent,
                                CanEditInitRequest = false,
                                Length = iLengthReq,
                                Comment = "TM3BC config Buffer",
                                InitializationValue = NumberBaseHelper.UShortArrayToString(newBuffer),
                                Offset = (nCurrentOffset - 1).ToString()

                            };
                            viewModel3.InitRequestsAssistantViewModel.InitRequests.Add(new IoScannerInitRequestViewModel { RequestId = oConfigData2.RequestId, AccessType = oConfigData2.AccessType, Offset = oConfigData2.Offset, Length = oConfigData2.Length.ToString(), InitializationValue = oConfigData2.InitializationValue, Comment = oConfigData2.Comment, CanEditInitRequest = oConfigData2.CanEditInitRequest });
                        }
                    }

                    //Config Mode Quit
                    SerialLineIoScannerInitRequestEntity oConfigExit = new SerialLineIoScannerInitRequestEntity();
                    // The quit request gets the next id and writes bytes 0x00 and 0x00 at the same
                    // WordCfgMode offset as the enter request, which closes the sequence.
                    oConfigExit.RequestId = nRequestId++;
                    oConfigExit.AccessType = IoScannerInitRequestAccessType.AllWriteAllowDifferent;
                    oConfigExit.CanEditInitRequest = false;
                    oConfigExit.Comment = "Config Mode Quit";
                    oConfigExit.Length = 1;
                    oConfigExit.InitializationValue = NumberBaseHelper.UShortArrayToString(new byte[2] { 0x00, 0x00 });
                    oConfigExit.Offset = nChannelStructOffset.ToString();

                    SerialLineIoScannerInitRequestEntity items1 = oConfigExit;
                    viewModel3.InitRequestsAssistantViewModel.InitRequests.Add(new IoScannerInitRequestViewModel { RequestId = items1.RequestId, AccessType = items1.AccessType, Offset = items1.Offset, Length = items1.Length.ToString(), InitializationValue = items1.InitializationValue, Comment = items1.Comment, CanEditInitRequest = items1.CanEditInitRequest });

                    //Take the IO Scan Channels cycly values from GUI
                    var abChannelCy = new List<string>();
                    // Cycling times are copied out before the channels are cleared. The first
                    // three old channels are taken as coupler status, module status and IO, the
                    // same order in which the channels are recreated below.
                    foreach (var channelItems in viewModel3.ChannelsAssistantViewModel.Channels)
                    {
                        abChannelCy.Add(channelItems.ChannelAdvancedAssistantViewModel.CyclingTime);
                    }
                    //Remove IO Scan Channel
                    viewModel3.ChannelsAssistantViewModel.Channels.Clear();

                    int iIoScannerExchanges = 0;

                    int nDigitalIn = 0;
                    int nDigitalOut = 0;
                    int nAnalogIn = 0;
                    int nAnalogOut = 0;
                    int nAnalogInSTS = 0;
                    int nAnalogOutSTS = 0;

                    foreach (ModuleExtensionObject oModule in deviceEntity.ModulesExtensionObject)
                    {
                        // Digital points are counted as 16-bit words per module, e.g. 20 inputs
                        // give (20+15)/16 = 2. Rounding is per module, so two 8-input modules
                        // count 2 words, not 1. Each analog point and each status entry counts one
                        // word.
                        nDigitalIn += (oModule.DigitalInputs.Count + 15) / 16;
                        nDigitalOut += (oModule.DigitalOutputs.Count + 15) / 16;
                        nAnalogIn += oModule.AnalogInputs.Count;
                        nAnalogOut += oModule.AnalogOutputs.Count;
                        nAnalogInSTS += oModule.AnalogInputsStatus.Count;
                        nAnalogOutSTS += oModule.AnalogOutputsStatus.Count;
                    }

                    //words to read
                    int iInputWords = 0;
                    //words to write
                    int iOutputWords = 0;

                    if (nDigitalIn != 0 || nDigitalOut != 0 || nAnalogIn != 0 || nAnalogOut != 0 || nAnalogInSTS != 0 || nAnalogOutSTS != 0)
                    {
                        // Both input and output status words are read, so they add to the input
                        // side. For example, 20 DI, 4 AI and 4 AI status entries give 2 + 4 + 4 =
                        // 10 input words.
                        iInputWords = nDigitalIn + nAnalogIn + nAnalogInSTS + nAnalogOutSTS;
                        iOutputWords = nDigitalOut + nAnalogOut;
                    }

                    // With fewer than three old channels the catalogue rates stay. Otherwise
                    // NumberToUshort converts the GUI text of the first three channels into the
                    // status, module-status and IO rates.
                    if (abChannelCy.Count > 2)
                    {
                        //update of cycling exchange values if possible from frame or if updated by user
                        nPollingRateSts = NumberBaseHelper.NumberToUshort(abChannelCy[0]);
                        nPollingRateSts1 = NumberBaseHelper.NumberToUshort(abChannelCy[1]);
                        nPollingRateIO = NumberBaseHelper.NumberToUshort(abChannelCy[2]);
                    }



                    // IO Scan channel creation
                    //creation of IoScannerChannelEntity for status
                    SerialLineIoScannerChannelEntity ioSlIoScannerChannelEntity = new SerialLineIoScannerChannelEntity
                    {
                        AccessType = IoScannerChannelAccessType.ReadMultiple,
                        CanEditChannel = false,
                        ChannelId = iIoScannerExchanges++,
                        Comment = "Status of TM3BC",
                        CyclingTime = nPollingRateSts,
                        MemoryBit = "",
                        Name = "status_tm3bc",
                        ReadLength = nIoScanStatusSize,
                        ReadOffset = nIoScanStatusOffset.ToString(),
                        WriteLength = 0,
                        WriteOffset = ""
                    };

                    // Each channel's view-model index is the list's current count. Because the
                    // list was cleared, the channels get 0, 1 and 2, which match their ChannelId
                    // values.
                    SerialLineIoScannerChannelEntity items3 = ioSlIoScannerChannelEntity;
                    viewModel3.ChannelsAssistantViewModel.Channels.Add(new IoScannerChannelViewModel(viewModel3.ChannelsAssistantViewModel.Channels.Count, new IoScannerChannelAdvancedAssistantViewModel
                    {
                        Name = items3.Name,
                        AccessType = items3.AccessType,
                        Trigger = items3.Trigger,
                        CyclingTime = items3.CyclingTime.ToString(),
                        MemoryBit = items3.MemoryBit,
                        Comment = items3.Comment,
                        ReadOffset = items3.ReadOffset,
                        ReadLength = items3.ReadLength.ToString(),
                        WriteOffset = items3.WriteOffset,
                        WriteLength = items3.WriteLength.ToString()
                    }));

                    //creation of IoScannerChannelEntity for status of IO expansions
                    SerialLineIoScannerChannelEntity ioSlIoScannerChannelEntity2 = new SerialLineIoScannerChannelEntity
                    {
                        AccessType = IoScannerChannelAccessType.ReadMultiple,
                        CanEditChannel = false,
                        ChannelId = iIoScannerExchanges++,
                        Comment = "Status of IO expansion module",
                        CyclingTime = nPollingRateSts1,
                        MemoryBit = "",
                        Name = "status_io_modules",
                        ReadLength = nIoScanStatusSize1,
                        ReadOffset = nIoScanStatusOffset1.ToString(),
                        WriteLength = 0,
                        WriteOffset = ""
                    };

                    // The module-status channel reads StatusSize1 words from StatusOffset1 at the
                    // second polling rate and can't be edited.
                    SerialLineIoScannerChannelEntity items4 = ioSlIoScannerChannelEntity2;
                    viewModel3.ChannelsAssistantViewModel.Channels.Add(new IoScannerChannelViewModel(
                        viewModel3.ChannelsAssistantViewModel.Channels.Count,
                        new IoScannerChannelAdvancedAssistantViewModel
                        {
                            Name = items4.Name,
                            AccessType = items4.AccessType,
                            Trigger = ioSlIoScannerChannelEntity.Trigger,
                            CyclingTime = items4.CyclingTime.ToString(),
                            MemoryBit = items4.MemoryBit,
                            Comment = items4.Comment,
                            ReadOffset = items4.ReadOffset,
                            ReadLength = items4.ReadLength.ToString(),
                            WriteOffset = items4.WriteOffset,
                            WriteLength = items4.WriteLength.ToString()
                        }
                        ));

                    //creation of IoScannerChannelEntity for read write activity

                    if (iInputWords > 0 || iOutputWords > 0)
                    {
                        // The IO channel is created only when there is something to exchange. It
                        // is triggered on change and gets the next channel id.
                        SerialLineIoScannerChannelEntity ioSlIoScannerChannelEntity3 = new SerialLineIoScannerChannelEntity
                        {
                            Name = "io_tm3bc",
                            CanEditChannel = false,
                            ChannelId = iIoScannerExchanges++,
                            Comment = "IO read write exchange",
                            CyclingTime = nPollingRateIO,
                            MemoryBit = "",
                            ReadLength = 0,
                            ReadOffset = "",
                            WriteLength = 0,
                            WriteOffset = "",
                            Trigger = IoScannerChannelTrigger.OnChange
                        };

                        // The access type follows which side has words. For example, 10 input and
                        // 0 output words give a 10-word read at ReadOffset, while 10 and 3 give a
                        // read and a write each scan, at ReadOffset and WriteOffset.
                        if (iOutputWords == 0 && iInputWords > 0)
                        {
                            ioSlIoScannerChannelEntity3.AccessType = IoScannerChannelAccessType.ReadMultiple;
                            ioSlIoScannerChannelEntity3.ReadLength = (ushort)iInputWords;
                            ioSlIoScannerChannelEntity3.ReadOffset = nIoScanReadOffset.ToString();
                        }
                        else if (iOutputWords > 0 && iInputWords == 0)
                        {
                            ioSlIoScannerChannelEntity3.AccessType = IoScannerChannelAccessType.WriteMultipleEveryScan;
                            ioSlIoScannerChannelEntity3.WriteLength = (ushort)iOutputWords;
                            ioSlIoScannerChannelEntity3.WriteOffset = nIoScanWriteOffset.ToString();
                        }
                        else
                        {
                            ioSlIoScannerChannelEntity3.AccessType = IoScannerChannelAccessType.ReadMultipleWriteMultipleEveryScan;
                            ioSlIoScannerChannelEntity3.ReadLength = (ushort)iInputWords;
                            ioSlIoScannerChannelEntity3.ReadOffset = nIoScanReadOffset.ToString();
                            ioSlIoScannerChannelEntity3.WriteLength = (ushort)iOutputWords;
                            ioSlIoScannerChannelEntity3.WriteOffset = nIoScanWriteOffset.ToString();
                        }

                        SerialLineIoScannerChannelEntity items5 = ioSlIoScannerChannelEntity3;
                        // The IO channel becomes the last view-model row, copied field by field
                        // like the two status channels.
                        viewModel3.ChannelsAssistantViewModel.Channels.Add(new IoScannerChannelViewModel(
                            viewModel3.ChannelsAssistantViewModel.Channels.Count,
                            new IoScannerChannelAdvancedAssistantViewModel
                            {
                                Name = items5.Name,
                                AccessType = items5.AccessType,
                                Trigger = items5.Trigger,
                                CyclingTime = items5.CyclingTime.ToString(),
                                MemoryBit = items5.MemoryBit,
                                Comment = items5.Comment,
                                ReadOffset = items5.ReadOffset,
                                ReadLength = items5.ReadLength.ToString(),
                                WriteOffset = items5.WriteOffset,
                                WriteLength = items5.WriteLength.ToString()
                            }
                            ));
                    }
                    //End of IO Scanner Channel
                }
            }
        }
    }
}
