namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
    using JaldeMex.Automation.SoMachineBasic.Business.Services;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

    using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

    /// <summary>
    /// Validation of symbols, operation and comparison blocks against the current project, and the
    /// checks on where an address may be used in the program.
    /// </summary>
    public class ValidationService : IValidationService
    {
        /// <summary>
        /// Addresses local to a user function: %PARAMn, %VARn, %RET and their word, double word and
        /// float forms.
        /// </summary>
        private static readonly Regex UdfLocalAddress = new Regex(@"^%(PARAM|VAR|RET)[WDF]?\d*", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// I/O addresses; the first number is the module (0 for the controller itself).
        /// </summary>
        private static readonly Regex IoAddress = new Regex(@"^%(I|Q)(W|WS)?(\d+)\.\d+(\.\d+)?", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        #region Private Static Properties

        private static ISoMachineBasicContext Context
        {
            get { return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>(); }
        }

        #endregion

        #region IValidationService

        /// <summary>
        /// Tells whether the symbol names an object of the project.
        /// </summary>
        public bool IsValidSymbol(string symbol)
        {
            return !string.IsNullOrEmpty(symbol) && Context.PlcObjects.ContainsSymbol(symbol);
        }

        /// <summary>
        /// Tells whether the comparison block is valid.
        /// </summary>
        public bool IsValidComparison(string expression, bool useSymbols = false)
        {
            return string.IsNullOrEmpty(ValidateComparison(expression, useSymbols));
        }

        /// <summary>
        /// Tells whether the operation block is valid.
        /// </summary>
        public bool IsValidOperation(string expression, bool useSymbols = false)
        {
            return string.IsNullOrEmpty(ValidateOperation(expression, useSymbols));
        }

        /// <summary>
        /// Returns the error message of the comparison block, or an empty string when it is valid.
        /// </summary>
        public string ValidateComparison(string expression, bool useSymbols = false)
        {
            return BuildMessage(ValidateComparisonExpression(new BinaryInstruction(BlockContent(expression), useSymbols)), expression);
        }

        /// <summary>
        /// Returns the error message of the operation block, or an empty string when it is valid.
        /// </summary>
        public string ValidateOperation(string expression, bool useSymbols = false)
        {
            return BuildMessage(ValidateOperationExpression(new BinaryInstruction(BlockContent(expression), useSymbols)), expression);
        }

        /// <summary>
        /// Returns the symbol of the address, or null when it has none.
        /// </summary>
        public string GetSymbol(string descriptor)
        {
            return Context.PlcObjects.GetSymbol(descriptor);
        }

        /// <summary>
        /// Returns the address carrying the symbol, or the text itself when it is no symbol.
        /// </summary>
        public string GetDescriptor(string symbol)
        {
            var address = Context.PlcObjects.GetAddress(symbol);
            return string.IsNullOrEmpty(address) ? symbol : address;
        }

        /// <summary>
        /// Returns the object of the project at the address or symbol.
        /// </summary>
        public BasePlcObject GetPlcObject(string descriptor)
        {
            return Context.PlcObjects.GetPlcObject(descriptor);
        }

        /// <summary>
        /// Runs the comparison rules on the instruction.
        /// </summary>
        public List<RuleResult> ValidateComparisonExpression(BinaryInstruction comparisonExpression)
        {
            return ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().RulesEngine.AnalyzeComparison(comparisonExpression);
        }

        /// <summary>
        /// Runs the operation rules on the instruction.
        /// </summary>
        public List<RuleResult> ValidateOperationExpression(BinaryInstruction operationExpression)
        {
            return ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().RulesEngine.AnalyzeOperation(operationExpression);
        }

        /// <summary>
        /// Returns the first label index no rung of the current project uses, for a grafcet transition.
        /// </summary>
        public int GetFirstAvailableLabelIndexForGrafcet()
        {
            return ProjectDescriptorUtils.GetFirstAvailableLabelIndexForGrafcet(Context.CurrentProject);
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Validates an IL line of the rung, inside the function block it belongs to, if any.
        /// </summary>
        public static InstructionValidationResult IsValidInstruction(InstructionLineViewModel instructionLine, IRungController rungController, bool useSymbol)
        {
            var instructions = rungController.InstructionLines.Select(l => l.InstText).ToList();
            return IsValidInstruction(instructionLine.InstText, instructions, rungController.InstructionLines.IndexOf(instructionLine), useSymbol, rungController);
        }

        /// <summary>
        /// Validates the instruction at the index of the rung's instruction list. The block is the
        /// last BLK line before it that no END_BLK closes; the instruction is in the input part of
        /// the block until its OUT_BLK.
        /// </summary>
        public static InstructionValidationResult IsValidInstruction(string instruction, IList<string> instructions, int index, bool useSymbol, IRungController rungController)
        {
            string block = null;
            bool inBlock = false;
            var previous = instructions.Take(Math.Max(index, 0)).Select(i => (i ?? string.Empty).Trim().ToUpperInvariant()).ToList();
            int blockIndex = previous.FindLastIndex(i => i.StartsWith("BLK", StringComparison.Ordinal));
            if (blockIndex >= 0 && !previous.Skip(blockIndex + 1).Any(i => i.StartsWith("END_BLK", StringComparison.Ordinal)))
            {
                block = instructions[blockIndex];
                inBlock = !previous.Skip(blockIndex + 1).Any(i => i.StartsWith("OUT_BLK", StringComparison.Ordinal));
            }

            return InstructionValidator.IsValidInstruction(instruction, instruction, useSymbol, block, inBlock, rungController, instructions);
        }

        /// <summary>
        /// Tells whether the address may be used in the rung (null: anywhere in the program).
        /// </summary>
        public static AddressErrorType IsAllowedInProgram(string descriptor, IRungController rungController)
        {
            if (string.IsNullOrEmpty(descriptor))
            {
                return AddressErrorType.Allowed;
            }

            if (rungController != null && UdfLocalAddress.IsMatch(descriptor) && !(rungController.PouController.Pou is UserFunctionPou))
            {
                return AddressErrorType.OutOfUdfPouUsing;
            }

            var plcObject = Context.PlcObjects.GetPlcObject(descriptor);
            if (plcObject == null)
            {
                return AddressErrorType.Allowed;
            }

            if ((plcObject is DiscretInput || plcObject is DiscretOutput) && plcObject.Usages.Any(u => u != CommonLocalizationResources.UserLogicUsage))
            {
                return AddressErrorType.DiscretIoMultipleUsage;
            }

            if (IsUsedByMotionTaskTable(plcObject as PtoFunctionBlockBase, descriptor))
            {
                return AddressErrorType.MotionTaskTableMultipleUsage;
            }

            if (plcObject is UserDefineFunctionBlock && plcObject.Index >= Context.CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax)
            {
                return AddressErrorType.TooMuchUdfbInstance;
            }

            return IsMemoryObjectAllowed(plcObject as MemoryObject);
        }

        /// <summary>
        /// Tells whether the PTO function block is driven by a motion task table, so that the
        /// descriptor (the block or one of its parameters) may not be written by the program.
        /// </summary>
        public static bool IsUsedByMotionTaskTable(PtoFunctionBlockBase ptoFunctionBlock, string descriptor)
        {
            if (ptoFunctionBlock == null || string.IsNullOrEmpty(descriptor)
                || !descriptor.StartsWith(ptoFunctionBlock.Address, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var tableUsages = Context.CurrentProject.SoftwareConfiguration.MotionTaskTables
                                     .Select(t => string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.MotionTaskStepUsage, t.Index));
            return ptoFunctionBlock.Usages.Intersect(tableUsages).Any();
        }

        /// <summary>
        /// Tells whether the variable names an indexed function block (the template instance of a
        /// user function block), whose objects the program may not reach through an extension.
        /// </summary>
        public static bool IsLocalFbBoolean(BasePlcObject functionBlock, string baseVariable)
        {
            return functionBlock is TemplateFunctionBlock
                   || (!string.IsNullOrEmpty(baseVariable) && AllTemplates().Any(t => string.Equals(t.Address, baseVariable, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Tells whether the function block is the local instance a user function block template uses.
        /// </summary>
        public static bool IsUsedInLocalFb(BasePlcObject functionBlock)
        {
            return functionBlock != null
                   && AllTemplates().Select(t => t.InternalFunctionBlock as BasePlcObject)
                                    .Any(local => local != null && string.Equals(local.Address, functionBlock.Address, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A memory object not allocated in the controller may not be used while connected online.
        /// </summary>
        public static AddressErrorType IsMemoryObjectAllowed(MemoryObject memoryObject)
        {
            if (memoryObject == null || !ConnectionPollingService.Instance.IsConnected)
            {
                return AddressErrorType.Allowed;
            }

            bool isUsed;
            return Context.PlcObjects.ContainsAddress(memoryObject.Address, out isUsed) && isUsed
                       ? AddressErrorType.Allowed
                       : AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated;
        }

        /// <summary>
        /// A subroutine linked to an event may use only the I/O of the controller itself, not those
        /// of the expansion modules.
        /// </summary>
        public static bool IsValidForSubroutine(SimpleOperandType operandType, string descriptor)
        {
            switch (operandType)
            {
                case SimpleOperandType.DiscretInput:
                case SimpleOperandType.DiscretOutput:
                case SimpleOperandType.AnalogInput:
                case SimpleOperandType.AnalogOutput:
                case SimpleOperandType.AnalogIoStatus:
                case SimpleOperandType.AnalogInputBitExtraction:
                case SimpleOperandType.AnalogOutputBitExtraction:
                case SimpleOperandType.AnalogIoStatusBitExtraction:
                    var match = IoAddress.Match(descriptor ?? string.Empty);
                    return !match.Success || match.Groups[3].Value.TrimStart('0').Length == 0;
                default:
                    return true;
            }
        }

        #endregion

        #region Private Methods

        private static IEnumerable<TemplateFunctionBlock> AllTemplates()
        {
            return Context.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SelectMany(pou => pou.TemplateFunctionBlocks);
        }

        /// <summary>
        /// The expression of a block written between its square brackets ("[%MW0 := %MW1 + 2]", as an IL line
        /// holds it), or the expression itself when it has none.
        /// </summary>
        private static string BlockContent(string expression)
        {
            string trimmed = (expression ?? string.Empty).Trim();
            return trimmed.StartsWith("[", StringComparison.Ordinal) && trimmed.EndsWith("]", StringComparison.Ordinal)
                ? trimmed.Substring(1, trimmed.Length - 2).Trim()
                : expression;
        }

        private static string BuildMessage(List<RuleResult> results, string expression)
        {
            if (results == null || results.All(r => r.State == LadderValidationStates.Valid))
            {
                return string.Empty;
            }

            return ValidationMessageProvider.BuildMessage(results, expression);
        }

        #endregion
    }
}
