using System;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult
{
    /// <summary>
    /// Generated instruction due to IL to ST conversion
    /// </summary>
    public class LadderInstruction : IEquatable<LadderInstruction>, ICloneable
    {
        /// <summary>
        /// Null means the instruction is matched by text alone; a value ties instructions that must
        /// match both by id and by text.
        /// </summary>
        private Guid? _ladderEntityId;
        private readonly string _instruction;
        private bool _isStatic;
        private bool _isShared;
        private bool _isReallyShared;
        /// <summary>
        /// Set on instructions produced for a merged segment, so they are skipped when the next
        /// shared candidate is picked.
        /// </summary>
        private bool _isFromSharedInstruction;

        /// <summary>
        /// Gets the ladder entity id.
        /// </summary>
        /// <value>The ladder entity id.</value>
        public Guid? LadderEntityId
        {
            get { return _ladderEntityId; }
            private set { _ladderEntityId = value; }
        }

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        /// <value>The instruction.</value>
        public string Instruction
        {
            get { return _instruction; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is static.
        /// </summary>
        /// <value><c>true</c> if this instance is static; otherwise, <c>false</c>.</value>
        public bool IsStatic
        {
            get { return _isStatic; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is shared.
        /// </summary>
        /// <value><c>true</c> if this instance is shared; otherwise, <c>false</c>.</value>
        public bool IsShared
        {
            get { return _isShared; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is really shared.
        /// </summary>
        /// <value><c>true</c> if this instance is really shared; otherwise, <c>false</c>.</value>
        public bool IsReallyShared
        {
            get { return _isReallyShared; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is from shared instruction.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is from shared instruction; otherwise, <c>false</c>.
        /// </value>
        public bool IsFromSharedInstruction 
        {
            get { return _isFromSharedInstruction; }
            set { _isFromSharedInstruction = value; }
        }

        /// <summary>
        /// Specifies if ladderInstruction is "OK" in order to be seen only once throughout all the decompositions
        /// </summary>
        /// <value><c>true</c> if ladderInstruction is OK, <c>false</c> otherwise</value>
        public bool ToValid { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderInstruction"/> class.
        /// </summary>
        /// <param name="ladderEntityId">The ladder entity id.</param>
        /// <param name="instruction">The instruction.</param>
        public LadderInstruction(Guid? ladderEntityId, string instruction)
        {
            _ladderEntityId = ladderEntityId;
            _instruction = instruction;
            _isStatic = false;
            _isShared = false;
            _isReallyShared = false;
            ToValid = true;
            _isFromSharedInstruction = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderInstruction"/> class.
        /// </summary>
        /// <param name="instruction">The instruction.</param>
        /// <param name="isStatic">if set to <c>true</c> [is static].</param>
        public LadderInstruction(string instruction, bool isStatic)
            : this(null, instruction)
        {
            _isStatic = isStatic;
        }

        /// <summary>
        /// Initializes a new static, empty instance of the <see cref="LadderInstruction"/> class.
        /// </summary>
        public LadderInstruction():this(string.Empty, true)
        {}

        /// <summary>
        /// Marks this instruction as not to be validated.
        /// </summary>
        public void UnsetToValid()
        {
            ToValid = false;
        }

        /// <summary>
        /// Checks the equality and fixes equality.
        /// </summary>
        /// <param name="ladderInstruction">The ladder instruction.</param>
        public void CheckEquality(LadderInstruction ladderInstruction)
        {
            // Only an instruction not yet marked shared is paired, so each candidate is claimed by
            // the first equal instruction that reaches it.
            if ( ! ladderInstruction.IsShared 
                    && Equals(ladderInstruction) )
            {
                _isShared = true;
                ladderInstruction._isShared = true;
            }
        }

        /// <summary>
        /// Unsets the shared and really shared status.
        /// </summary>
        public void UnSetIsShared()
        {
            _isShared = false;
            _isReallyShared = false;
        }
        /// <summary>
        /// Sets the is really shared.
        /// </summary>
        public void SetIsReallyShared()
        {
            _isReallyShared = true;
        }

        /// <summary>
        /// Marks this instruction as coming from a shared instruction.
        /// </summary>
        public void SetIsFromSharedInstruction()
        {
            _isFromSharedInstruction = true;
        }

        /// <summary>
        /// Sets the ladder entity id.
        /// </summary>
        /// <param name="newLadderEntityId">The new ladder entity id.</param>
        public void SetLadderEntityId(Guid? newLadderEntityId)
        {
            LadderEntityId = newLadderEntityId;
        }

        /// <summary>
        /// Synchronizes the shared status.
        /// </summary>
        public void SynchronizeSharedStatus()
        {
            // Keeps only what was confirmed shared; candidates found by text equality alone lose
            // the shared flag.
            _isShared = IsReallyShared;
        }

        /// <summary>
        /// Equalses the specified ladder instruction.
        /// </summary>
        /// <param name="ladderInstruction">The ladder instruction.</param>
        /// <returns></returns>
        public bool Equals(LadderInstruction ladderInstruction)
        {
            // Null
            if (ladderInstruction == null)
            {
                return false;
            }
            // Self
            if (ReferenceEquals(ladderInstruction , this))
            {
                // An instruction never equals itself, so the all-pairs scan cannot mark an
                // instruction shared on its own.
                return false;
            }
            // Static
            if (IsStatic || ladderInstruction.IsStatic)
            {
                // Static markers such as the start and end lines are never shared.
                return false;
            }
            // Ladder ID
            if (LadderEntityId != null 
               && ladderInstruction.LadderEntityId != null)
            {
                return LadderEntityId.Value.Equals(ladderInstruction.LadderEntityId.Value)
                        && _instruction.Equals(ladderInstruction.Instruction);
            }
            // With exactly one id present the two never match, even if their text is the same.
            if (!LadderEntityId.HasValue 
                && !ladderInstruction.LadderEntityId.HasValue)
            {
                return _instruction.Equals(ladderInstruction.Instruction);
            }
            return false;
        }

        #region ICloneable Membres

        /// <summary>
        /// Clones.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The clone keeps id, text and ToValid but starts with cleared shared flags; IsStatic
            // is copied only when there is no id.
            if (LadderEntityId != null)
            {
                return new LadderInstruction(LadderEntityId, Instruction){ToValid = ToValid};
            }
            return new LadderInstruction(Instruction, IsStatic){ToValid = ToValid};
        }

        #endregion
    }
}
