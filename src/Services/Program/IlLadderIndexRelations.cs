namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    using System.Globalization;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;

    /// <summary>
    /// One IF, THEN, ELSE, ENDIF, FOR or ENDFOR element of a rung (an IL line or a ladder element)
    /// with the index it carries.
    /// </summary>
    public class IlLadderIndexRelations
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IlLadderIndexRelations"/> class.
        /// </summary>
        public IlLadderIndexRelations(ILadderIlViewModelBase ladderIlViewModelBase, InstructionType instructionType, int index)
        {
            LadderIlViewModelBase = ladderIlViewModelBase;
            InstructionType = instructionType;
            Index = index;
        }

        /// <summary>
        /// Gets the IL line or ladder element.
        /// </summary>
        public ILadderIlViewModelBase LadderIlViewModelBase { get; private set; }

        /// <summary>
        /// Gets the kind of element.
        /// </summary>
        public InstructionType InstructionType { get; private set; }

        /// <summary>
        /// Gets the index of the element (IF0, FOR3 ...).
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets the ladder element, or null when the element is an IL line.
        /// </summary>
        public LadderLoopOrConditionsViewModel LadderLoopOrConditionsViewModel
        {
            get { return LadderIlViewModelBase as LadderLoopOrConditionsViewModel; }
        }

        /// <summary>
        /// Gets the IL line, or null when the element is a ladder element.
        /// </summary>
        public InstructionLineViewModel InstructionLineViewModel
        {
            get { return LadderIlViewModelBase as InstructionLineViewModel; }
        }

        /// <summary>
        /// Gets a value indicating whether the element belongs to an IF/THEN/ELSE/ENDIF structure.
        /// </summary>
        public bool IsIfThenElseEndifStructure
        {
            get { return (InstructionType & (InstructionType.If | InstructionType.Then | InstructionType.Else | InstructionType.EndIf)) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether the element belongs to a FOR/ENDFOR structure.
        /// </summary>
        public bool IsForEndforStructure
        {
            get { return (InstructionType & (InstructionType.For | InstructionType.EndFor)) != 0; }
        }

        /// <summary>
        /// Tells whether the left element stands after the right one in the program: a later rung,
        /// or in the same rung a later IL line or a ladder element further right (then lower).
        /// </summary>
        public static bool operator >(IlLadderIndexRelations left, IlLadderIndexRelations right)
        {
            return Compare(left, right) > 0;
        }

        /// <summary>
        /// Tells whether the left element stands before the right one in the program.
        /// </summary>
        public static bool operator <(IlLadderIndexRelations left, IlLadderIndexRelations right)
        {
            return Compare(left, right) < 0;
        }

        /// <summary>
        /// Returns the element as the program writes it, e.g. "ENDIF2".
        /// </summary>
        public override string ToString()
        {
            return InstructionType.ToString().ToUpperInvariant() + Index.ToString(CultureInfo.InvariantCulture);
        }

        private static int Compare(IlLadderIndexRelations left, IlLadderIndexRelations right)
        {
            int byRung = left.LadderIlViewModelBase.ParentRung.Entity.RungIndex.CompareTo(right.LadderIlViewModelBase.ParentRung.Entity.RungIndex);
            if (byRung != 0)
            {
                return byRung;
            }

            if (left.InstructionLineViewModel != null && right.InstructionLineViewModel != null)
            {
                var lines = left.LadderIlViewModelBase.ParentRung.InstructionLines;
                return lines.IndexOf(left.InstructionLineViewModel).CompareTo(lines.IndexOf(right.InstructionLineViewModel));
            }

            if (left.LadderLoopOrConditionsViewModel != null && right.LadderLoopOrConditionsViewModel != null)
            {
                int byColumn = left.LadderLoopOrConditionsViewModel.Column.CompareTo(right.LadderLoopOrConditionsViewModel.Column);
                return byColumn != 0 ? byColumn : left.LadderLoopOrConditionsViewModel.Row.CompareTo(right.LadderLoopOrConditionsViewModel.Row);
            }

            return 0;
        }
    }
}
