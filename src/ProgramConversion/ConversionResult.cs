/*
 * Collects the outcome of converting a program to IL. ConversionResult holds error and warning
 * messages; Success depends on errors alone, so warnings never make it fail. ILConversionResult
 * adds three instruction lists (main, stack, output) that Instructions joins in that order.
 * Partial results are merged either through AppendOutputsAndErrors, which takes stack, output and
 * errors, or through Concat, which takes main instructions behind an operator prefix.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public class ConversionResult
    {
        #region Attributes

        protected readonly List<DebugMessageViewModelBase> _errors;
        protected readonly List<DebugMessageViewModelBase> _warnings;

        #endregion

        #region Properties

        public List<DebugMessageViewModelBase> Errors
        {
            get { return _errors; }
        }

        public List<DebugMessageViewModelBase> Warnings
        {
            get { return _warnings; }
        }

        /// <summary>
        /// True when there are no errors, whatever the warnings hold.
        /// </summary>
        public bool Success
        {
            get { return _errors.Count == 0; }
        }

        #endregion

        #region Constructor

        public ConversionResult()
        {
            _errors = new List<DebugMessageViewModelBase>();
            _warnings = new List<DebugMessageViewModelBase>();
        }

        #endregion
    }

    public class ILConversionResult : ConversionResult
    {
        #region Attributes


        private readonly List<string> _mainInstructions;

        private readonly List<string> _outputInstructions;

        private readonly List<string> _stackInstructions;

        #endregion

        #region Properties

        public List<string> MainInstructions
        {
            get { return _mainInstructions; }
        }

        public List<string> OutputInstructions
        {
            get { return _outputInstructions; }
        }

        public List<string> StackInstructions
        {
            get { return _stackInstructions; }
        }

        /// <summary>
        /// Builds a new list on every get, in the order main, stack, output, e.g. main [a], stack
        /// [b], output [c] gives [a, b, c]. Changing the returned list does not change this result.
        /// </summary>
        public List<string> Instructions
        {
            get 
            {
                var retVal = new List<string>();
                foreach (string mainInstruction in _mainInstructions)
                {
                    retVal.Add(mainInstruction);
                }
                foreach (string stackInstruction in _stackInstructions)
                {
                    retVal.Add(stackInstruction);
                }
                foreach (string outputInstruction in _outputInstructions)
                {
                    retVal.Add(outputInstruction);
                }
                return retVal;
            }
        }

        #endregion

        #region Constructor

        public ILConversionResult()
        {
            _mainInstructions = new List<string>();
            _outputInstructions = new List<string>();
            _stackInstructions = new List<string>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Takes the other result's output and stack instructions and its errors. Its main
        /// instructions and warnings are not copied.
        /// </summary>
        public void AppendOutputsAndErrors(ILConversionResult conversionResult)
        {
            _outputInstructions.AddRange(conversionResult.OutputInstructions);
            _stackInstructions.AddRange(conversionResult.StackInstructions);
            Errors.AddRange(conversionResult.Errors);
        }

        /// <summary>
        /// preventConversion defaults to true and item may be null for errors that are not tied to
        /// a ladder element.
        /// </summary>
        public void AddLadderError(string errorMessage, LadderElementViewModel item = null, bool preventConversion = true)
        {
            _errors.Add(new DebugMessageViewModelBase(errorMessage, item, MessageLevel.Error, MessageSource.Conversion, preventConversion));
        }
        /// <summary>
        /// Warnings never carry an element and never block conversion.
        /// </summary>
        public void AddLadderWarning(string message)
        {
            _warnings.Add(new DebugMessageViewModelBase(message, null, MessageLevel.Warning, MessageSource.Conversion, false));
        }

        /// <summary>
        /// Adds only the other result's main instructions. The operator is prefixed to the first
        /// one and the rest are copied unchanged, e.g. oper "X" with ["a", "b"] adds "Xa", "b". An
        /// empty list adds nothing, and errors are not taken.
        /// </summary>
        public void Concat(ILConversionResult conversionResult, string oper)
        {
            if (conversionResult.MainInstructions.Any())
            {
                _mainInstructions.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", oper, conversionResult.MainInstructions[0]));
                for (int i = 1; i < conversionResult.MainInstructions.Count; i++)
                {
                    _mainInstructions.Add((conversionResult.MainInstructions[i]));
                }
            }
        }
        #endregion
    }
}
