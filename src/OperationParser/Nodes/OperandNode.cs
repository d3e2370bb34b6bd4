namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes
{
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;

    /// <summary>
    /// Operand node inherited of Node class
    /// </summary>
    public class OperandNode : Node
    {
        /// <summary>
        /// The token casted as OperandToken
        /// </summary>
        public OperandToken Token
        {
            get
            {
                return base.Token as OperandToken;
            }
        }

        /// <summary>
        /// Gets the Rule results linked to this node
        /// </summary>
        public override List<RuleResult> GetRuleResults
        {
            get
            {
                // Returns the live list rather than a copy, so parents that gather results receive
                // this node's own entries.
                return this.RuleResults;
            }
        }

        public override bool IsAlone
        {
            get
            {
                // operand types that also used an index are not a valid alone node
                if (this.OperandType == SimpleOperandType.MemoryWordIndex
                || this.OperandType == SimpleOperandType.MemoryDoubleWordIndex
                || this.OperandType == SimpleOperandType.MemoryFloatWordIndex
                || this.OperandType == SimpleOperandType.ConstantWordIndex
                || this.OperandType == SimpleOperandType.ConstantDoubleWordIndex
                || this.OperandType == SimpleOperandType.ConstantFloatWordIndex
                || this.OperandType == SimpleOperandType.MemoryBitRange 
                || this.OperandType == SimpleOperandType.DiscretOutputRange)
                {
                    return false;
                }

                return true;
            }
        }

        public SimpleOperandType OperandType
        {
            // Depends on Token being an OperandToken; another token type makes the cast yield null
            // and this throws.
            get { return this.Token.SimpleOperand.OperandType; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperandNode"/> class.
        /// </summary>
        public OperandNode()
            : this(new OperandToken(string.Empty))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperandNode"/> class.
        /// </summary>
        /// <param name="token">The token.</param>
        public OperandNode(OperandToken token)
                : base(token)
        {
        }

        public override void ClearOldRuleResults()
        {
            // Operands have no children, so only this node's own results are cleared.
            this.RuleResults.Clear();
        }

        public override string ToString()
        {
            // The format receives only the operand text as {0}.
            return string.Format(this.Token.Format(), this.Token.ToString());
        }
    }
}
