/*
 * Sets the editable, available and activated state of a high speed counter's dedicated input view
 * models from a fixed table, AllHscConfiguration, keyed by counter type and counter index. Each
 * table entry lists inputs 0 to 3, and each input has an editable rule, an availability rule and a
 * default activation flag. ApplyMapping and RefreshMapping both get the entry through FindMapping
 * and return untouched when there is none; otherwise they reset every view model through
 * ResetMapping and then resolve the rules of each input that has a row. Rules marked
 * ToBeDetermined are resolved by IsInputAlreadyUsed, which looks up the matching digital input of
 * the current project's CPU and reads its usage strings. ApplyMapping also copies the table's
 * activation default into inputs that end up non-editable, while RefreshMapping keeps whatever
 * Activated value is already set. IsHscConfigurable then tells whether every activated input is
 * available.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.Helpers
{
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

    /// <summary>
    /// HighSpeedCounterDefaultConfiguration class.
    /// </summary>
    public static class HighSpeedCounterDefaultConfiguration
    {
        /// <summary>
        /// Mapping between hsc dedicated inputs and hsc index/header
        /// </summary>
        private static readonly Dictionary<HighSpeedCounterTypeIndexMapping, List<HighSpeedCounterDedicatedInputMapping>> AllHscConfiguration = new Dictionary
            <HighSpeedCounterTypeIndexMapping, List<HighSpeedCounterDedicatedInputMapping>>
                {
                    #region channel type = 0 (func HssDa0, maximum 62.5kHz)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa0, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa0, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa0, 2),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa0, 3),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    #endregion
                    #region channel type = 1 (func HssDa1, maximum 100kHz)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa1, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa1, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa1, 2),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa1, 3),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 2 (func HssDa2, maximum 200kHz)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa2, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa2, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa2, 2),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDa2, 3),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 3 (func Fastio, I1 => 70kHz, I6 => 20kHz)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastio, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastio, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastio, 2),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastio, 3),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 4 (func FastioQuad, I0 & I2 => 400kHz, I1 & I3 => 66kHz)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioQuad, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioQuad, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 5 (func InputHSCTI)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncInputHsc, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncInputHsc, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 6 (func HssDaA)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaA, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaA, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 7 (func HssDaB)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaB, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaB, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 8 (func HssDaC)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaC, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaC, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 9 (func HssDaD)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaD, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaD, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 10 (func HssDaE)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaE, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncHssDaE, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 11 (func InputHsc HMxx)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncInputHscHmxx, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false),
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncInputHscHmxx, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 12 (func FastIOQuad HMxx, 300kHz/50kHz)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioQuadHmxx, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioQuadHmxx, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 13 (func InputHsc ATV6)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioHmxx, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioHmxx, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.ToBeDetermined, IoAvailability.ToBeDetermined, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.ToBeDetermined, true)
                            }
                    },
                    #endregion
                    #region channel type = 14 (func Fastio Quad, only channel 2 usable)
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioQuadChannel2, 0),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false),
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    },
                    {
                        new HighSpeedCounterTypeIndexMapping(HscTypeEnum.FuncFastioQuadChannel2, 1),
                        new List<HighSpeedCounterDedicatedInputMapping>
                            {
                                new HighSpeedCounterDedicatedInputMapping(0, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(1, IoEditable.Never, IoAvailability.Always, false), 
                                new HighSpeedCounterDedicatedInputMapping(2, IoEditable.Never, IoAvailability.ToBeDetermined, true), 
                                new HighSpeedCounterDedicatedInputMapping(3, IoEditable.Never, IoAvailability.Always, false)
                            }
                    }
                    #endregion
                };

        /// <summary>
        /// The current project.
        /// </summary>
        private static ProjectDescriptor CurrentProject
        {
            // Read through SoMachineBasicContext.Instance on every access, so each
            // IsInputAlreadyUsed call checks the project that is current at that moment rather
            // than one captured earlier.
            get { return SoMachineBasicContext.Instance.CurrentProject; }
        }

        #region Public methods

        /// <summary>
        /// Applies the table entry for hscTypeEnum and hscIndex to the given inputs in place,
        /// including the default Activated flag for inputs that end up locked. Example with
        /// FuncHssDa1 and index 0: input 0 ends locked and activated, input 1 ends locked,
        /// available and not activated, and inputs 2 and 3 are editable and available only when
        /// their digital input counts as free.
        /// </summary>
        public static void ApplyMapping(ICollection<DedicatedInputViewModel> dedicatedInputViewModels, HscTypeEnum hscTypeEnum, int hscIndex)
        {
            // Null when the type/index pair has no entry. For example, FuncFastioQuad with index 2
            // gives null, because that type only has entries for indices 0 and 1.
            List<HighSpeedCounterDedicatedInputMapping> defaultMapping = FindMapping(hscTypeEnum, hscIndex);

            // With no entry the view models are left exactly as they were, because ResetMapping is
            // never reached.
            if (defaultMapping == null)
            {
                return;
            }

            // Every view model is first made non-editable and available. An input whose Index has
            // no row in the entry (anything other than 0 to 3) keeps these values after the loop.
            // The reset does not touch Activated.
            ResetMapping(dedicatedInputViewModels);

            // Each view model is handled on its own. Two view models with the same Index would
            // both take the same row.
            foreach (DedicatedInputViewModel dedicatedInputViewModel in dedicatedInputViewModels)
            {
                // Copied to a local so the lambda below compares each row's Io against this
                // input's Index.
                uint dedicatedInputIndex = dedicatedInputViewModel.Index;
                // Each entry holds one row per Io value from 0 to 3, so this yields that single
                // row, or null for any other Index.
                HighSpeedCounterDedicatedInputMapping correspondingMapping = defaultMapping.FirstOrDefault(m => m.Io == dedicatedInputIndex);
                // Inputs without a row are skipped and keep the values set by the reset.
                if (correspondingMapping != null)
                {
                    // Editable is resolved first because the Activated step further down depends
                    // on it: only locked inputs receive the table default.
                    switch (correspondingMapping.Editable)
                    {
                        // Locked whatever the project holds. Such an input later receives the
                        // table's Activated value.
                        case IoEditable.Never:
                            dedicatedInputViewModel.Editable = false;
                            break;

                        // Editable whatever the digital input is used for.
                        case IoEditable.Always:
                            dedicatedInputViewModel.Editable = true;
                            break;

                        // An input taken by another function becomes locked here. Every
                        // ToBeDetermined-editable row in the table has Activated false, so a taken
                        // input of this kind is then deactivated by the default step below.
                        case IoEditable.ToBeDetermined:
                            // Editable : an input used by a 'Forbidden Usage' (such as filtering) is editable.
                            dedicatedInputViewModel.Editable = !IsInputAlreadyUsed(dedicatedInputViewModel);
                            break;
                    }

                    // Availability is resolved separately from editability, and the two rules of a
                    // row can differ. For example, FuncHssDa1 index 2 input 2 is ToBeDetermined
                    // for editing but Always available.
                    switch (correspondingMapping.Available)
                    {
                        // Unavailable whatever the project holds.
                        case IoAvailability.Never:
                            dedicatedInputViewModel.IsAvailable = false;
                            break;

                        // Available even when the digital input has other usages, so after this
                        // call such an input does not make IsHscConfigurable return false.
                        case IoAvailability.Always:
                            dedicatedInputViewModel.IsAvailable = true;
                            break;

                        // Same usage test as the editable case, so a taken input becomes
                        // unavailable. Take FuncHssDa1 index 0 input 0, which is locked and
                        // activated by default: if its digital input is taken, it ends with
                        // Activated true and IsAvailable false, and IsHscConfigurable then returns
                        // false.
                        case IoAvailability.ToBeDetermined:
                            dedicatedInputViewModel.IsAvailable = !IsInputAlreadyUsed(dedicatedInputViewModel);
                            break;
                    }

                    // Only locked inputs get the table default. Editable inputs keep the Activated
                    // value the view model already has, so this call does not clear a choice made
                    // on an editable input. With FuncHssDa0, every row is locked with Activated
                    // false, so every input is deactivated.
                    if (!dedicatedInputViewModel.Editable)
                    {
                        // Overwrites any earlier activation, including one set before the input
                        // became locked in this pass.
                        dedicatedInputViewModel.Activated = correspondingMapping.Activated;
                    }

                    // Set after the default is written, so it follows the final Activated value.
                    // For example, it is true for input 0 of FuncHssDa1 index 0 and false for
                    // input 1.
                    dedicatedInputViewModel.MustBeAvailable = dedicatedInputViewModel.Activated;
                }
            }
        }

        /// <summary>
        /// Resolves Editable and IsAvailable again from the same table entry, so a change in how
        /// the project uses the digital inputs is picked up. Unlike ApplyMapping, it never writes
        /// Activated, so a locked input keeps its present activation even where that differs from
        /// the table default.
        /// </summary>
        public static void RefreshMapping(ICollection<DedicatedInputViewModel> dedicatedInputViewModels, HscTypeEnum hscTypeEnum, int hscIndex)
        {
            // Same lookup as ApplyMapping. An unknown type/index pair returns below without
            // touching the view models.
            List<HighSpeedCounterDedicatedInputMapping> defaultMapping = FindMapping(hscTypeEnum, hscIndex);

            if (defaultMapping == null)
            {
                return;
            }

            // Reset before the loop, so inputs without a row stay non-editable and available, and
            // Activated is left as it is.
            ResetMapping(dedicatedInputViewModels);

            foreach (DedicatedInputViewModel dedicatedInputViewModel in dedicatedInputViewModels)
            {
                // Compared against each row's Io to pick this input's row.
                uint dedicatedInputIndex = dedicatedInputViewModel.Index;
                // Yields the row for this Index, or null when the entry has none.
                HighSpeedCounterDedicatedInputMapping correspondingMapping = defaultMapping.FirstOrDefault(m => m.Io == dedicatedInputIndex);
                if (correspondingMapping != null)
                {
                    // Taken from Activated as it stands. Activated is not written anywhere in this
                    // method, so setting this before the switches gives the same result as setting
                    // it after them.
                    dedicatedInputViewModel.MustBeAvailable = dedicatedInputViewModel.Activated;
                    // Same editable rules as ApplyMapping. A ToBeDetermined input whose digital
                    // input has gained a usage becomes locked here but keeps its Activated value.
                    switch (correspondingMapping.Editable)
                    {
                        // Locked whatever the project holds.
                        case IoEditable.Never:
                            dedicatedInputViewModel.Editable = false;
                            break;

                        // Editable whatever the digital input is used for.
                        case IoEditable.Always:
                            dedicatedInputViewModel.Editable = true;
                            break;

                        // Checked against the project again on every refresh, so an input whose
                        // other usages were removed becomes editable again.
                        case IoEditable.ToBeDetermined:
                            // Editable : an input used by a 'Forbidden Usage' (such as filtering) is editable.
                            dedicatedInputViewModel.Editable = !IsInputAlreadyUsed(dedicatedInputViewModel);
                            break;
                    }

                    // Availability is resolved as in ApplyMapping. An activated input whose
                    // digital input is now taken ends with IsAvailable false, and
                    // IsHscConfigurable then returns false.
                    switch (correspondingMapping.Available)
                    {
                        // Unavailable whatever the project holds.
                        case IoAvailability.Never:
                            dedicatedInputViewModel.IsAvailable = false;
                            break;

                        // Available even if the digital input has other usages.
                        case IoAvailability.Always:
                            dedicatedInputViewModel.IsAvailable = true;
                            break;

                        // Becomes false when IsInputAlreadyUsed finds the digital input taken,
                        // missing from the CPU, or when the view model is null.
                        case IoAvailability.ToBeDetermined:
                            dedicatedInputViewModel.IsAvailable = !IsInputAlreadyUsed(dedicatedInputViewModel);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Puts every view model into the base state that both mapping methods start from: not
        /// editable and available. Activated and MustBeAvailable are left unchanged. An empty
        /// collection does nothing.
        /// </summary>
        public static void ResetMapping(ICollection<DedicatedInputViewModel> dedicatedInputViewModels)
        {
            // Applied to every view model, including those whose Index has no row in any table
            // entry.
            foreach (DedicatedInputViewModel dedicatedInputViewModel in dedicatedInputViewModels)
            {
                dedicatedInputViewModel.Editable = false;
                dedicatedInputViewModel.IsAvailable = true;
            }
        }

        /// <summary>
        /// Tells whether the counter can be configured with its inputs as they stand: true when no
        /// input is activated, or when every activated input is available. Example: inputs 0 and 1
        /// activated, with IsAvailable true and false, gives false. No activated input gives true
        /// even if some inputs are unavailable. An empty collection also gives true.
        /// </summary>
        public static bool IsHscConfigurable(ICollection<DedicatedInputViewModel> dedicatedInputViewModels)
        {
            // If some inputs are activated, check that all of them are available.
            if (dedicatedInputViewModels.Any(d => d.Activated))
            {
                // Only activated inputs are checked, so an unavailable input matters only while it
                // is activated.
                return dedicatedInputViewModels.Where(d => d.Activated).All(d => d.IsAvailable);
            }

            // No input is activated, so there is nothing to conflict.
            return true;
        }

        /// <summary>
        /// Tells whether the digital input behind a dedicated input is taken by some other
        /// function. It looks in the CPU digital inputs of CurrentProject. That property is read
        /// on each call. An input with no usages, with only
        /// counter usages, or with only filtering usages counts as free.
        /// </summary>
        private static bool IsInputAlreadyUsed(DedicatedInputViewModel dedicatedInputViewModel)
        {
            // A null view model skips the lookup, reaches the final return and counts as used.
            if (dedicatedInputViewModel != null)
            {
                // Get the device Discret Input.
                DiscretInput equivalentDiscInput = CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs.FirstOrDefault(
                    input => input.Address == dedicatedInputViewModel.DiscretInputName);

                // When no CPU digital input has an Address equal to DiscretInputName, the input
                // also counts as used. For ToBeDetermined rules the callers then lock it and mark
                // it unavailable.
                if (equivalentDiscInput != null)
                {
                    // Disc input is not used, or only by high speed counters or filtering.
                    if (!equivalentDiscInput.Usages.Any() || equivalentDiscInput.Usages.All(s => s.Contains("%HSC")) || equivalentDiscInput.Usages.All(u => u.Contains(LocalizationResources.FilteringUsage)))
                    {
                        // Each All test covers every usage at once, so an input with one %HSC
                        // usage and one filtering usage passes neither test and counts as used.
                        // Matching is by substring: %HSC literally, and filtering through the
                        // LocalizationResources.FilteringUsage text.
                        return false;
                    }
                }
            }

            // Reached for a null view model, for an input missing from the CPU, and for any other
            // mix of usages, such as a single usage by another function.
            return true;
        }

        /// <summary>
        /// Returns the input rows for a counter type and index, or null when the table has no such
        /// pair. It scans the entries and compares HscType and HscIndex itself rather than using
        /// the dictionary's key lookup, so the result does not depend on how
        /// HighSpeedCounterTypeIndexMapping defines equality. Entries with a null key are skipped.
        /// </summary>
        private static List<HighSpeedCounterDedicatedInputMapping> FindMapping(HscTypeEnum hscTypeEnum, int hscIndex)
        {
            // Does not exists ?
            if (!AllHscConfiguration.Any(conf => conf.Key != null && conf.Key.HscType == hscTypeEnum && conf.Key.HscIndex == hscIndex))
            {
                // Null tells ApplyMapping and RefreshMapping to leave the inputs unchanged.
                return null;
            }

            // Returns the table's own list instance, not a copy. The callers shown only read it,
            // and any change to it would alter the defaults for every later call. Example:
            // FuncFastioQuad with index 1 gives inputs 2 and 3 locked and activated, and inputs 0
            // and 1 with ToBeDetermined rules.
            return AllHscConfiguration.FirstOrDefault(config => config.Key != null && config.Key.HscIndex == hscIndex && config.Key.HscType == hscTypeEnum).Value;
        }

        #endregion
    }
}
