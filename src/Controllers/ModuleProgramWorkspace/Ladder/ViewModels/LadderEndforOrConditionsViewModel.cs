/*
 * Represents the IF, THEN, ELSE, ENDIF and ENDFOR ladder elements as one view model. Its role
 * flags are derived only from the entity's ElementType, and it turns each of these types into its
 * instruction-list keyword. IF and ELSE open a block, while THEN, ENDIF and ENDFOR close one.
 * Every type except ENDFOR also counts as a condition. Cloning builds a new instance with no
 * parent rung and no registration, then copies the UI state across.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// LadderElementViewModel about IF, ELSE, THEN, ENDIF and ENDFOR elements
    /// </summary>
    public class LadderEndforOrConditionsViewModel : LadderLoopOrConditionsViewModel
    {
        #region public accessors

        /// <summary>
        /// True only for IF and ELSE; ENDFOR and the other closing types report false.
        /// </summary>
        public override bool IsStartElement
        {
            get { return IsIf || IsElse; }
        }

        public override bool IsFinal
        {
            get
            {
                // ELSE is a start element but not a final one, and IF is neither final nor
                // anything but a start.
                return IsThen || IsEndIf || IsEndFor;
            }
        }

        public override bool IsCondition
        {
            // ENDFOR is the one type handled here that is not a condition.
            get { return IsIf || IsThen || IsElse || IsEndIf; }
        }
        
        public override bool IsEndFor
        {
            get { return (ElementType == ProgramElementTypes.EndFor); }
        }

        public bool IsIf
        {
            get { return (ElementType == ProgramElementTypes.If); }
        }

        public bool IsThen
        {
            get { return (ElementType == ProgramElementTypes.Then); }
        }

        public bool IsElse
        {
            get { return (ElementType == ProgramElementTypes.Else); }
        }

        public bool IsEndIf
        {
            get { return (ElementType == ProgramElementTypes.EndIf); }
        }

        #endregion

        #region constructor

        public LadderEndforOrConditionsViewModel(LadderEntity entity, IRungController parentRung, bool registerEvent = true) : base(entity, parentRung, registerEvent)
        {
        }

        #endregion

        #region methods
        /// <summary>
        /// Gives the copy a cloned entity, while CloneStrictly wraps the clone in a LadderEntity
        /// that keeps the original Id; both go through the protected Clone below.
        /// </summary>
        public override LadderElementViewModel Clone()
        {
            return Clone(Entity.Clone());
        }

        public override LadderElementViewModel CloneStrictly()
        {
            return Clone(new LadderEntity(Entity.Clone(), Entity.Id));
        }

        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // A null parent rung and false for registerEvent mean the base constructor skips
            // registering the copy with the instruction parser engine.
            return new LadderEndforOrConditionsViewModel(ladderEntity, null, false)
                       {
                           IsSelected = IsSelected,
                           IsMultiSelected = IsMultiSelected,
                           IsFloating = IsFloating,
                           Connections = Connections,
                           ValidationState = ValidationState,
                           ReportFootnote = ReportFootnote,
                       };
        }

        public override string ToIL(bool useSymbols)
        {
            // The keyword comes from LadderProgramElement.ElementType, and _descriptor is appended
            // directly with no separator in between.
            switch (LadderProgramElement.ElementType)
            {
                case ProgramElementTypes.If:
                    return "IF" + _descriptor;
                case ProgramElementTypes.Then:
                    return "THEN" + _descriptor;
                case ProgramElementTypes.Else:
                    return "ELSE" + _descriptor;
                case ProgramElementTypes.EndIf:
                    return "ENDIF" + _descriptor;
                case ProgramElementTypes.EndFor:
                    return "ENDFOR" + _descriptor;
            }

            // Any other element type falls back to the base conversion.
            return base.ToIL(useSymbols);
        }
        #endregion
    }
}
