using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// Implements the Ladder connector view model.
    /// </summary>
    public sealed class LadderConnectorViewModel : LadderElementViewModel
    {
        /// <summary>
        /// Gets a value indicating whether this element is a connector.
        /// </summary>
        public override bool IsConnector
        {
            // Every connector answers true, so the connector-only cases in the neighbourhood
            // checks accept it whatever its orientation.
            get { return true; }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public LadderConnectorViewModel(LadderEntity entity, IRungController parentRung = null, bool register = false) : base(entity, parentRung, register)
        {
        }

        /// <summary>
        /// Clones this element but omits some properties.
        /// </summary>
        /// <returns>Returns a new <see cref="LadderConnectorViewModel"/> object.</returns>
        public override LadderElementViewModel Clone()
        {
            //Need to clone LadderElement, because its internal Id has to be new
            return Clone(this.Entity.Clone());
        }

        /// <summary>
        /// Unlike Clone, keeps the entity's existing Id, so the copy refers to the same element
        /// rather than a new one.
        /// </summary>
        public override LadderElementViewModel CloneStrictly()
        {
            return Clone(new LadderEntity(Entity.Clone(), ((EntityId)Entity).Id)); 
        }

        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // The copy gets no parent rung and is not registered; whoever places it must attach
            // it.
            return new LadderConnectorViewModel(ladderEntity, null, false)
            {
                IsSelected = this.IsSelected,
                IsMultiSelected = this.IsMultiSelected,
                IsFloating = this.IsFloating,
                Connections = this.Connections,
                ReportFootnote = this.ReportFootnote
            };
        }

        /// <summary>
        /// Gets a value indicating whether this element is horizontal.
        /// </summary>
        public override bool IsHorizontal
        {
            get
            {
                // Orientation comes only from the element type; a connector of any other type is
                // neither horizontal nor vertical.
                return this.ElementType == ProgramElementTypes.HorizontalConnector;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this element is vertical.
        /// </summary>
        public override bool IsVertical
        {
            get
            {
                return this.ElementType == ProgramElementTypes.VerticalConnector;
            }
        }
    }
}
