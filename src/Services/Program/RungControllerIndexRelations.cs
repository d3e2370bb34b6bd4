namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;

    /// <summary>
    /// The IF/ELSE/ENDIF/FOR/ENDFOR elements registered for one rung.
    /// </summary>
    public class RungControllerIndexRelations
    {
        private readonly List<IlLadderIndexRelations> _relations;

        /// <summary>
        /// Initializes a new instance of the <see cref="RungControllerIndexRelations"/> class.
        /// </summary>
        public RungControllerIndexRelations(IRungController rungController)
        {
            RungController = rungController;
            _relations = new List<IlLadderIndexRelations>();
        }

        /// <summary>
        /// Gets the rung.
        /// </summary>
        public IRungController RungController { get; private set; }

        /// <summary>
        /// Gets the registered elements.
        /// </summary>
        public IEnumerable<IlLadderIndexRelations> GetRelations()
        {
            return _relations;
        }

        /// <summary>
        /// Registers an element, replacing the entry it had before.
        /// </summary>
        public void Add(ILadderIlViewModelBase ladderIlViewModelBase, InstructionType instructionType, int index)
        {
            _relations.RemoveAll(r => r.LadderIlViewModelBase == ladderIlViewModelBase);
            _relations.Add(new IlLadderIndexRelations(ladderIlViewModelBase, instructionType, index));
        }

        /// <summary>
        /// Unregisters an element. Returns true when the rung holds no element any more.
        /// </summary>
        public bool Remove(ILadderIlViewModelBase ladderIlViewModelBase)
        {
            _relations.RemoveAll(r => r.LadderIlViewModelBase == ladderIlViewModelBase);
            return !_relations.Any();
        }
    }
}
