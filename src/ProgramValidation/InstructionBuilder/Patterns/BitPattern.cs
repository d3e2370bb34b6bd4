/*
 * Supplies the rules for bit operands in program validation: regular-expression fragments an
 * operand may match and the SimpleOperandType values it may take, each split between read and
 * write access. InitializePattern fills the four lists inherited from Pattern. It draws on the
 * string constants at the end of the class and on three computed properties. The properties
 * rebuild their alternations on every access: one from an instance of each function block type the
 * factory knows, the others from the user function blocks of the project held by the
 * ISoMachineBasicContext service. The project-dependent entries therefore reflect the project at
 * the moment InitializePattern runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns
{
    public class BitPattern : Pattern
    {
        #region Constructors

        public BitPattern()
            : base(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType.Bit)
        {
        }

        #endregion

        #region Private Static Properties

        /// <summary>
        /// Builds one alternation covering all built-in function block outputs, with one branch per
        /// factory type that has outputs. For a type whose BaseAddress is B and whose outputs are q
        /// and done, the branch is B(\d+)\.(q|Q|done|DONE). The instance number is captured in a
        /// group, and each output appears in both its visible and its upper-invariant spelling.
        /// </summary>
        private static string GenericFunctionBlockOutputs
        {
            get
            {
                var genericFunctionBlockOutputs = new StringBuilder();
                // A single instance of each type is created only to read its BaseAddress and
                // Outputs.
                foreach (ProgramElementTypes functionBlockType in FunctionBlockFactoryManager.Instance.FunctionBlockTypes)
                {
                    IFunctionBlock functionBlock = FunctionBlockFactoryManager.Instance.CreateSingle(functionBlockType);
                    if (functionBlock.Outputs.Any())
                    {
                        // Every branch begins with a pipe so branches can be concatenated
                        // directly; the leading pipe is dropped after the loop.
                        genericFunctionBlockOutputs.AppendFormat("|{0}(\\d+)\\.(", functionBlock.BaseAddress);
                        foreach (var output in functionBlock.Outputs)
                        {
                            genericFunctionBlockOutputs.AppendFormat("{0}|{1}|", output.VisibleName, output.VisibleName.ToUpperInvariant());
                        }

                        // Drops the pipe that followed the last output name, then closes the
                        // group.
                        genericFunctionBlockOutputs.Remove(genericFunctionBlockOutputs.Length - 1, 1);
                        genericFunctionBlockOutputs.Append(")");
                    }
                }

                // Removes the pipe in front of the first branch, leaving for example
                // A(\d+)\.(x|X)|B(\d+)\.(y|Y).
                genericFunctionBlockOutputs.Remove(0, 1);
                return genericFunctionBlockOutputs.ToString();
            }
        }

        /// <summary>
        /// Uses the same construction for the user function block POUs of the current project,
        /// except that each output name appears once, with no upper-case copy. Returns an empty
        /// string when the project has no POUs, and also when it has POUs but none of them has
        /// outputs, because the builder then stays empty.
        /// </summary>
        private static string UserDefineFunctionBlockOutputs
        {
            get
            {
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
                {
                    var udfbOutputs = new StringBuilder();
                    // Set once any POU has appended a branch. Only then is there a leading pipe to
                    // strip, so an empty builder is never trimmed.
                    bool first = false;
                    foreach (var userFunctionBlockPou in ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
                    {
                        if (userFunctionBlockPou.Outputs.Any())
                        {
                            first = true;
                            udfbOutputs.AppendFormat("|{0}(\\d+)\\.(", userFunctionBlockPou.BaseAddress);
                            // Orders names longest first because .NET tries alternatives from left
                            // to right and takes the first that matches. Otherwise a name that is
                            // a prefix of a longer one, such as OUT before OUT2, could end the
                            // match early.
                            foreach (var output in userFunctionBlockPou.Outputs.OrderByDescending(o => o.Name.Length))
                            {
                                udfbOutputs.AppendFormat("{0}|", output.Name);
                            }

                            udfbOutputs.Remove(udfbOutputs.Length - 1, 1);
                            udfbOutputs.Append(")");
                        }
                    }

                    if (first)
                    {
                        udfbOutputs.Remove(0, 1);
                    }

                    return udfbOutputs.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Builds branches for the Bool input parameters of each user function block POU, in the
        /// form B(\d+)\.(P:X\d+|...). P is the parameter's DisplayedAddress without its first
        /// character, and the :X\d+ suffix takes a bit index. Returns an empty string when no POU
        /// has such parameters.
        /// </summary>
        private static string UserDefineFunctionBlockParamBitExtraction
        {
            get
            {
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
                {
                    var udfbParams = new StringBuilder();
                    bool first = false;
                    foreach (var udfb in ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
                    {
                        // Only objects of type In whose compiled type is Bool become branches. The
                        // query is deferred, so it is evaluated twice: once by Any and once by the
                        // loop.
                        var udfbParameters = udfb.UserFunctionObjects.Where(u => u.Type == UserFunctionObjectType.In && u.CompiledType == UserFunctionObjectCompiledType.Bool);
                        if (udfbParameters.Any())
                        {
                            first = true;
                            udfbParams.AppendFormat("|{0}(\\d+)\\.(", udfb.BaseAddress);
                            foreach (var parameter in udfbParameters)
                            {
                                // Substring(1) drops the first character of the displayed address
                                // before the address is placed after the block prefix.
                                udfbParams.AppendFormat("{0}:X\\d+|", parameter.DisplayedAddress.Substring(1));
                            }

                            udfbParams.Remove(udfbParams.Length - 1, 1);
                            udfbParams.Append(")");
                        }
                    }

                    if (first)
                    {
                        udfbParams.Remove(0, 1);
                    }

                    return udfbParams.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Builds branches for the template function blocks inside each user function block POU.
        /// Unlike the other properties, it inserts the block's Address as written, with no (\d+)
        /// group, so each branch matches one specific block. For example, Address A with outputs
        /// OUT and OUT2 gives A\.(OUT2|OUT).
        /// </summary>
        private static string IndexedFunctionBlockOutputs
        {
            get
            {
                if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any())
                {
                    var templateFunctionBlockOutputs = new StringBuilder();
                    bool first = false;
                    foreach (var templateFunctionBlockPou in ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous)
                    {
                        foreach (var templateFunctionBlock in templateFunctionBlockPou.TemplateFunctionBlocks)
                        {
                            if (templateFunctionBlock.Outputs.Any())
                            {
                                first = true;
                                templateFunctionBlockOutputs.AppendFormat("|{0}\\.(", templateFunctionBlock.Address);
                                // Outputs here are plain strings, ordered longest first for the
                                // same reason as the user function block outputs.
                                foreach (var output in templateFunctionBlock.Outputs.OrderByDescending(o => o.Length))
                                {
                                    templateFunctionBlockOutputs.AppendFormat("{0}|", output);
                                }

                                templateFunctionBlockOutputs.Remove(templateFunctionBlockOutputs.Length - 1, 1);
                                templateFunctionBlockOutputs.Append(")");
                            }
                        }
                    }

                    if (first)
                    {
                        templateFunctionBlockOutputs.Remove(0, 1);
                    }

                    return templateFunctionBlockOutputs.ToString();
                }

                return string.Empty;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// AddRange appends to the inherited lists and does not replace them. The three computed
        /// properties are evaluated here, each once per call, so this is where the project's
        /// current user function blocks are read.
        /// </summary>
        protected override void InitializePattern()
        {
            // Read access covers inputs, constants, status words and function block outputs.
            // UserDefineFunctionBlockOutputs and IndexedFunctionBlockOutputs add empty strings
            // when the project has no matching user function blocks.
            AllowedInstructions[ObjectAccessType.Read].AddRange(new List<string>
                                                                {
                                                                    DigitalInput,
                                                                    ConstantWordBitExtraction,
                                                                    AnalogInputBitExtraction,
                                                                    AnalogInputStatusBitExtraction,
                                                                    AnalogOutputStatusBitExtraction,
                                                                    InputAssemblyBitExtraction,
                                                                    HoldingRegisterBitExtraction,
                                                                    DigitalInputIoScanner,
                                                                    RegisterInputIoScannerExtraction,
                                                                    ChannelIoScannerStatusExtraction,
                                                                    DeviceIoScannerStatusExtraction,
                                                                    TimerBit,
                                                                    CounterBit,
                                                                    RegisterBit,
                                                                    DrumBit,
                                                                    FastCounterBit,
                                                                    HighSpeedCounterBit,
                                                                    PulseBit,
                                                                    PulseWithModulationBit,
                                                                    FrequencyGeneratorBit,
                                                                    MessageBit,
                                                                    GenericFunctionBlockOutputs,
                                                                    UserDefineFunctionBlockOutputs,
                                                                    IndexedFunctionBlockOutputs
                                                                });
            // Write access covers outputs, memory and system bits, bit extractions from writable
            // words, and the Bool inputs of user function blocks.
            AllowedInstructions[ObjectAccessType.Write].AddRange(new List<string>
                                                                 {
                                                                     DigitalOutput,
                                                                     MemoryBit,
                                                                     MemoryBitIndex,
                                                                     SystemBit,
                                                                     SystemWordBitExtraction,
                                                                     MemoryWordBitExtraction,
                                                                     AnalogOutputBitExtraction,
                                                                     OutputAssemblyBitExtraction,
                                                                     InputRegisterBitExtraction,
                                                                     DigitalOutputIoScanner,
                                                                     RegisterOutputIoScannerExtraction,
                                                                     UdfParam1BitExtraction,
                                                                     UdfVar1BitExtraction,
                                                                     UdfRet1BitExtraction,
                                                                     ShiftBitRegisterBit,
                                                                     UserDefineFunctionBlockParamBitExtraction
                                                                 });

            // Lists the operand kinds allowed for reading. This list runs alongside the read
            // regular-expression list but is not one-to-one: both analog status patterns map to
            // AnalogIoStatusBitExtraction, and ScheduleFunctionBlock has no fragment in this
            // class.
            AllowedSimpleOperands[ObjectAccessType.Read].AddRange(new List<SimpleOperandType>
                                                                  {
                                                                      SimpleOperandType.DiscretInput,
                                                                      SimpleOperandType.ConstantWordBitExtraction,
                                                                      SimpleOperandType.AnalogInputBitExtraction,
                                                                      SimpleOperandType.AnalogIoStatusBitExtraction,
                                                                      SimpleOperandType.InputAssemblyBitExtraction,
                                                                      SimpleOperandType.HoldingRegisterBitExtraction,
                                                                      SimpleOperandType.DigitalInputIoScanner,
                                                                      SimpleOperandType.RegisterInputIoScannerExtraction,
                                                                      SimpleOperandType.ScheduleFunctionBlock,
                                                                      SimpleOperandType.TimerFunctionBlock,
                                                                      SimpleOperandType.CounterFunctionBlock,
                                                                      SimpleOperandType.LifoFifoRegisterFunctionBlock,
                                                                      SimpleOperandType.DrumControllerFunctionBlock,
                                                                      SimpleOperandType.FastCounterFunctionBlock,
                                                                      SimpleOperandType.HighSpeedCounterFunctionBlock,
                                                                      SimpleOperandType.PulseFunctionBlock,
                                                                      SimpleOperandType.PulseWidthModulationFunctionBlock,
                                                                      SimpleOperandType.FrequencyGenerator,
                                                                      SimpleOperandType.MessageFunctionBlock,
                                                                      SimpleOperandType.GenericFunctionBlock,
                                                                      SimpleOperandType.UserDefineFunctionBlock,
                                                                      SimpleOperandType.IndexedFunctionBlock
                                                                  });

            // Lists the operand kinds allowed for writing. The user function block parameter
            // fragment at the end of the write regular-expression list has no entry of its own
            // here.
            AllowedSimpleOperands[ObjectAccessType.Write].AddRange(new List<SimpleOperandType>
                                                                   {
                                                                       SimpleOperandType.DiscretOutput,
                                                                       SimpleOperandType.MemoryBit,
                                                                       SimpleOperandType.MemoryBitIndex,
                                                                       SimpleOperandType.SystemBit,
                                                                       SimpleOperandType.SystemWordBitExtraction,
                                                                       SimpleOperandType.MemoryWordBitExtraction,
                                                                       SimpleOperandType.AnalogOutputBitExtraction,
                                                                       SimpleOperandType.OutputAssemblyBitExtraction,
                                                                       SimpleOperandType.InputRegisterBitExtraction,
                                                                       SimpleOperandType.DigitalOutputIoScanner,
                                                                       SimpleOperandType.RegisterOutputIoScannerExtraction,
                                                                       SimpleOperandType.UserFunctionParamWordBitExtraction,
                                                                       SimpleOperandType.UserFunctionVarWordBitExtraction,
                                                                       SimpleOperandType.UserFunctionRetWordBitExtraction,
                                                                       SimpleOperandType.ShiftBitRegisterFunctionBlock
                                                                   });
        }

        #endregion

        #region Private Constants

        /// <summary>
        /// These fragments carry no anchors, so how they are combined and anchored is up to the
        /// code that uses them. [M] is a one-character class equal to a literal M; the same holds
        /// for [S], [I], [Q], [C], [R] and [X].
        /// </summary>
        private const string MemoryBit = @"%[M]\d+";
        /// <summary>
        /// Matches a memory bit indexed by a memory word, for example %M5[%MW10].
        /// </summary>
        private const string MemoryBitIndex = @"%[M]\d+\[%MW\d+\]";
        private const string SystemBit = @"%[S]\d+";
        /// <summary>
        /// The middle level is optional, so both %I0.3 and %I1.2.3 match; DigitalOutput follows the
        /// same shape for %Q.
        /// </summary>
        private const string DigitalInput = @"%[I]\d+(\.\d+)?\.\d+";
        private const string DigitalOutput = @"%[Q]\d+(\.\d+)?\.\d+";
        /// <summary>
        /// The :X\d+ suffix selects a bit of a word; %MW12:X3 matches, while %MW12 alone does not.
        /// </summary>
        private const string SystemWordBitExtraction = @"%SW\d+:X\d+";
        private const string MemoryWordBitExtraction = @"%MW\d+:X\d+";
        private const string ConstantWordBitExtraction = @"%KW\d+:X\d+";
        /// <summary>
        /// The non-capturing group makes the first level optional, so both %IW0.1:X2 and
        /// %IW1.0.2:X2 match.
        /// </summary>
        private const string AnalogInputBitExtraction = @"%IW(?:\d+\.)?\d+\.\d+:X\d+";
        private const string AnalogOutputBitExtraction = @"%QW(?:\d+\.)?\d+\.\d+:X\d+";
        /// <summary>
        /// The extra S means %IWS0.1:X2 matches this fragment but not AnalogInputBitExtraction,
        /// since S is not a digit.
        /// </summary>
        private const string AnalogInputStatusBitExtraction = @"%IWS(?:\d+\.)?\d+\.\d+:X\d+";
        private const string AnalogOutputStatusBitExtraction = @"%QWS(?:\d+\.)?\d+\.\d+:X\d+";
        /// <summary>
        /// The escaped colon matches the same character as an unescaped one.
        /// </summary>
        private const string InputAssemblyBitExtraction = @"%IWE\d+\:X\d+";
        private const string OutputAssemblyBitExtraction = @"%QWE\d+\:X\d+";
        private const string InputRegisterBitExtraction = @"%QWM\d+\:X\d+";
        private const string HoldingRegisterBitExtraction = @"%IWM\d+\:X\d+";
        private const string DigitalInputIoScanner = @"%IN\d+\.\d+\.\d+";
        private const string DigitalOutputIoScanner = @"%QN\d+\.\d+\.\d+";
        private const string RegisterInputIoScannerExtraction = @"%IWN\d+\.\d+\.\d+:X\d+";
        private const string RegisterOutputIoScannerExtraction = @"%QWN\d+\.\d+\.\d+:X\d+";
        /// <summary>
        /// Channel status has two numbers before :X and device status has one, for example
        /// %IWNS1.2:X0 and %IWNS1:X0.
        /// </summary>
        private const string ChannelIoScannerStatusExtraction = @"%IWNS\d+\.\d+:X\d+";
        private const string DeviceIoScannerStatusExtraction = @"%IWNS\d+:X\d+";
        private const string UdfParamBitExtraction = @"%UDFPARAMW\d+:X\d+";
        private const string UdfVarBitExtraction = @"%UDFVARW\d+:X\d+";
        private const string UdfRetBitExtraction = @"%UDFRETURNW\d+:X\d+";
        private const string UdfParam1BitExtraction = @"%UDF\d+\.PARAMW\d+:X\d+";
        private const string UdfVar1BitExtraction = @"%UDF\d+\.VARW\d+:X\d+";
        private const string UdfRet1BitExtraction = @"%UDF\d+\.RETW\d+:X\d+";

        private const string TimerBit = @"%TM\d+.Q";
        /// <summary>
        /// The letter after the dot selects the counter bit: %C2.D, %C2.E or %C2.F.
        /// </summary>
        private const string CounterBit = @"%[C]\d+\.(D|E|F)";
        private const string RegisterBit = @"%[R]\d+\.(D|E|F)";
        private const string DrumBit = @"%DR\d+.F";
        /// <summary>
        /// Matches a bit of a shift bit register, for example %SBR1.7.
        /// </summary>
        private const string ShiftBitRegisterBit = @"%SBR\d+\.\d+";
        private const string FastCounterBit = @"%FC\d+\.D";
        /// <summary>
        /// TH0 and TH1 sit in the same group as the single letters F, R, S and U, and none of these
        /// alternatives is a prefix of another.
        /// </summary>
        private const string HighSpeedCounterBit = @"%HSC\d+.(F|R|S|U|TH0|TH1)";
        private const string PulseBit = @"%PLS\d+\.(D|Q)";
        private const string PulseWithModulationBit = @"";
        private const string FrequencyGeneratorBit = @"%FREQGEN\d+.(BUSY|ERROR|INFREQ)";
        private const string MessageBit = @"%MSG\d+\.(D|E)";

        private const string GrafcetStep = @"%[X]\d+";

        #endregion
    }
}
