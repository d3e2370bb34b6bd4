/*
 * Checks that function block operands of an instruction name an existing, allocated function
 * block, through an extension that exists and allows the needed access, and that the block is
 * configured. Execute sends the left operand with Write access to CheckFunctionBlock. It sends the
 * right operand, and each operand inside a right-hand expression, with Read access.
 * CheckFunctionBlock resolves the block and calls ValidateUseOfFunctionBlock. That method runs its
 * checks in a fixed order, stops at the first failure, and returns the state and faulty elements
 * through out parameters. CheckFunctionBlock reports them through the two-argument RaiseError.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules
{
    public class FbConsistencyRule : FbRuleBase
    {
        public FbConsistencyRule()
        {
            IsRelevantFor = RuleAbout.None;
        }

        /// <summary>
        /// The fb argument must not be null, and owningOperand.FunctionBlock is dereferenced
        /// without a check. The fb argument supplies the parameter list, while the operand supplies
        /// the base variable and extension being tested.
        /// </summary>
        internal static bool ValidateUseOfFunctionBlock(IFunctionBlock fb, AccessRight access, SimpleOperand owningOperand, out LadderValidationStates state, out object[] faultyElements)
        {
            if (fb == null)
            {
                throw new ArgumentNullException("fb");
            }

            // On success the caller sees None and a null array.
            state = LadderValidationStates.None;
            faultyElements = null;

            // Validate the BaseVariable
            Boolean isInstantiatedVariable;
            // One lookup reports both whether the base variable exists and whether it is
            // instantiated; the two flags lead to different states below.
            Boolean contained = SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(owningOperand.FunctionBlock.BaseVariable,
                                                                                          out isInstantiatedVariable);
            if (!contained)
            {
                state = LadderValidationStates.InexistantDescriptor;
                faultyElements = new object[] { owningOperand };
                return false;
            }

            if (!isInstantiatedVariable)
            {
                state = LadderValidationStates.NonAllocatedDescriptor;
                faultyElements = new object[] { owningOperand };
                return false;
            }

            // A valid Extension is required to verify the functionBlock
            if (!owningOperand.FunctionBlock.HasExtension)
            {
                state = LadderValidationStates.BlkExtensionNotFound;
                faultyElements = new object[] { owningOperand };
                return false;
            }

            // Matches the extension to a parameter's VisibleName ignoring case. SingleOrDefault
            // yields null when nothing matches and throws if more than one parameter matches.
            IFunctionBlockParameterElement parameter = fb.Parameters.Cast<IFunctionBlockParameterElement>().SingleOrDefault(item => item.VisibleName.Equals(owningOperand.FunctionBlock.Extension, StringComparison.InvariantCultureIgnoreCase));

            // if parameter is not found OfflineAccessRight is set by default to None. To avoid InexistantSubDescriptor wrong error message we need to test this condition too.
            if (parameter == null || (parameter.OfflineAccessRight == AccessRight.None))
            {
                state = LadderValidationStates.InexistantSubDescriptor;
                faultyElements = new object[] { owningOperand.FunctionBlock.BaseVariable, owningOperand.FunctionBlock.Extension };
                return false;
            }

            // Relies on the numeric order of AccessRight. Any required access greater than the
            // parameter's offline right fails, so a Write use of a parameter whose right is below
            // Write is rejected.
            if (parameter.OfflineAccessRight < access)
            {
                state = LadderValidationStates.WriteIntoBlkReadonlyExtension;
                faultyElements = new object[] { owningOperand.FunctionBlock.BaseVariable, owningOperand.FunctionBlock.Extension };
                return false;
            }

            // To manage the error when the FB is not configured
            var configurableObject = fb as IConfigurableObject;
            // Blocks that do not implement IConfigurableObject skip this check.
            if (configurableObject != null && !configurableObject.IsConfigured)
            {
                state = LadderValidationStates.InvalidNotConfiguredFunctionBlock;
                faultyElements = new object[] { owningOperand.FunctionBlock };
                return false;
            }

            return true;
        }

        /// <summary>
        /// Invalid operands, operands that are not function blocks, and blocks that OperandHelper
        /// cannot resolve are skipped without any result.
        /// </summary>
        private void CheckFunctionBlock(SimpleOperand simpleOperand, AccessRight access)
        {
            if (!simpleOperand.IsValid || !simpleOperand.IsFunctionBlock)
            {
                return;
            }

            IFunctionBlock functionBlock = OperandHelper.GetFunctionBlock(simpleOperand.FunctionBlock);
            if (functionBlock == null)
            {
                return;
            }

            LadderValidationStates state;
            object[] faultyElements;
            if (!ValidateUseOfFunctionBlock(functionBlock, access, simpleOperand, out state, out faultyElements))
            {
                // Uses the overload that also carries the faulty elements. The single-state
                // overload below adds nothing in this rule.
                RaiseError(state, faultyElements);
            }
        }

        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Comparisons that are valid as such are left to other rules.
            return base.IsActive(binaryInstruction) && !binaryInstruction.IsValidComparison;
        }

        protected override void Execute()
        {
            CheckFunctionBlock(AnalyzingInstruction.LeftOperand, AccessRight.Write);
            CheckFunctionBlock(AnalyzingInstruction.RightOperand, AccessRight.Read);

            // A plain right operand was already checked above, so only expressions need further
            // work.
            if (!AnalyzingInstruction.RightOperand.IsExpression)
            {
                return;
            }

            // A binary expression has exactly two sides. Otherwise every operand in the
            // SingleOperand list is checked, all with Read access.
            if (AnalyzingInstruction.RightOperand.Expression.IsBinary)
            {
                CheckFunctionBlock(AnalyzingInstruction.RightOperand.Expression.LeftOperand, AccessRight.Read);
                CheckFunctionBlock(AnalyzingInstruction.RightOperand.Expression.RightOperand, AccessRight.Read);
            }
            else
            {
                foreach (ComposedOperand op in AnalyzingInstruction.RightOperand.Expression.SingleOperand)
                {
                    CheckFunctionBlock(op, AccessRight.Read);
                }
            }
        }

        /// <summary>
        /// The single-state overload produces no result here. All errors from this rule come
        /// through the faulty-elements overload.
        /// </summary>
        protected override void RaiseError(LadderValidationStates state)
        {
        }
    }
}
