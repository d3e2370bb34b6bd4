/*
 * Holds the outcome of validating one instruction: one message with its level and reversibility,
 * plus the formatted instruction text and IL texts. AddError, AddWarning and SetIsValid each
 * overwrite the message, level and reversibility, so the last call wins and nothing accumulates.
 * Messages and formatted expressions pass through ConvertString. ConvertString rewrites them with
 * InstructionValidator.InternalUdfToUserFormat, using the user-function relations of the current
 * POU that the constructor fetches once.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using ServiceLocator = Microsoft.Practices.ServiceLocation.ServiceLocator;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    public class InstructionValidationResult
    {
        public string Message { get; private set; }

        public MessageLevel Level { get; private set; }

        public bool IsReversible { get; private set; }

        public string FormattedInstruction { get; private set; }

        public InstructionType InstructionType { get; set; }

        public List<ILText> IlTexts { get; private set; }

        public ILText IlText { get; set; }
        
        private readonly IRungController _rungController;
        /// <summary>
        /// Starts as an empty relation and is replaced only when the constructor can reach a POU
        /// controller. ConvertString reads it on every call.
        /// </summary>
        private readonly UserFunctionPouRelation _userFunctionPouRelations;

        public InstructionValidationResult(IRungController rungController)
        {
            _rungController = rungController;
            IlTexts = new List<ILText>();
            _userFunctionPouRelations = new UserFunctionPouRelation();
            

            // Without a rung controller or a POU controller, the empty relation stays and
            // conversions run without POU-specific relations.
            if (_rungController != null && _rungController.PouController != null)
            {
                _userFunctionPouRelations =
                    ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>()
                        .GetCurrentPouRelations(_rungController.PouController.Pou.Id, false);
            }
        }

        /// <summary>
        /// Replaces any earlier message rather than adding to it. Errors are not reversible unless
        /// the caller says so.
        /// </summary>
        public void AddError(string error, bool isReversible = false)
        {
            Message = ConvertString(error);
            Level = MessageLevel.Error;
            IsReversible = isReversible;
        }

        /// <summary>
        /// A warning always marks the result as reversible.
        /// </summary>
        public void AddWarning(string warning)
        {
            Message = ConvertString(warning);
            Level = MessageLevel.Warning;
            IsReversible = true;
        }

        /// <summary>
        /// Resets to an empty Info message, clearing any earlier error or warning.
        /// </summary>
        public void SetIsValid()
        {
            Message = string.Empty;
            Level = MessageLevel.Info;
            IsReversible = true;
        }

        public void SetFormattedExpression(string formattedExpression)
        {
            FormattedInstruction = ConvertString(formattedExpression);
        }

        private string ConvertString(string expression)
        {
            // Null or empty input yields an empty string, so Message and FormattedInstruction are
            // never set to null through these methods.
            if (string.IsNullOrEmpty(expression))
                return string.Empty;

            return InstructionValidator.InternalUdfToUserFormat(expression, _userFunctionPouRelations, false);
        }
    }
}
