/*
 * Tests for LadderGraphBuilder, which turns ladder entities placed on a grid into a ProgramGraph.
 * One test compares graphs with IsEquivalentTo, the other inspects the graph's nodes. Cell builds
 * an entity at a row and column with its chosen connection sides. The first test checks that
 * equivalence follows the logic rather than the layout: extra horizontal connectors do not matter,
 * while a changed operand or a removed branch does. The second checks that a PWM block produces a
 * function block node with no outputs.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class LadderGraphTests
    {
        /// <summary>
        /// Left plus Right is a cell that passes the rung straight through. A vertical link is
        /// added by also setting Down or Up.
        /// </summary>
        private const Connections Through = Connections.Left | Connections.Right;

        [Fact]
        public void RungsWithTheSameLogicAreEquivalentWhateverTheirWiring()
        {
            ConversionRung.OpenProject();
            // %I0.0 at (0,0) links down to %I0.2 at (1,0), which links back up, putting the two in
            // parallel. They feed NC %I0.1 in column 1 and the coil in column 2.
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, 0, "%I0.0", Through | Connections.Down),
                Cell(ProgramElementTypes.ContactNO, 1, 0, "%I0.2", Connections.Left | Connections.Up),
                Cell(ProgramElementTypes.ContactNC, 0, 1, "%I0.1", Through),
                Cell(ProgramElementTypes.CoilNO, 0, 2, "%Q0.0", Through)
            };
            // redrawn moves the coil from column 2 to column 4 and bridges columns 2 and 3 with
            // horizontal connectors. Only the wiring changes, not the logic.
            var redrawn = drawn.Select(e => e.Clone()).ToList();
            redrawn[3].Column = 4;
            redrawn.Add(Cell(ProgramElementTypes.HorizontalConnector, 0, 2, null, Through));
            redrawn.Add(Cell(ProgramElementTypes.HorizontalConnector, 0, 3, null, Through));
            // other keeps the same wiring but changes the operand of the parallel contact.
            var other = drawn.Select(e => e.Clone()).ToList();
            other[1].Descriptor = "%I0.3";
            // series drops the Down and Up links, so %I0.2 no longer joins the first contact's
            // branch.
            var series = drawn.Select(e => e.Clone()).ToList();
            series[0].ChosenConnection = Through;
            series[1].ChosenConnection = Through;

            ProgramGraph graph = new LadderGraphBuilder(drawn).BuildGraph();

            Assert.True(graph.IsEquivalentTo(new LadderGraphBuilder(redrawn).BuildGraph()));
            Assert.False(graph.IsEquivalentTo(new LadderGraphBuilder(other).BuildGraph()));
            Assert.False(graph.IsEquivalentTo(new LadderGraphBuilder(series).BuildGraph()));
        }

        [Fact]
        public void APwmBlockHasNoOutputToFeedTheCoilBesideIt()
        {
            ConversionRung.OpenProject();
            // The PWM block is built without the Cell helper, so its Row keeps the int default of
            // 0, the same row as the contact and coil.
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, 0, "%I0.0", Through),
                new LadderEntity { ElementType = ProgramElementTypes.PulseWidthModulationBlock, Column = 1, Descriptor = "%PWM0", ElementName = "PWM", ChosenConnection = Through },
                Cell(ProgramElementTypes.CoilNO, 0, 3, "%Q0.0", Through)
            };

            ProgramGraph graph = new LadderGraphBuilder(drawn).BuildGraph();

            // The coil in column 3 is not connected to the block as an output. The block's node
            // has an empty Outputs list.
            Assert.Empty(graph.Nodes.Single(n => n is FunctionBlockNode).Outputs);
        }

        private static LadderEntity Cell(ProgramElementTypes type, int row, int column, string descriptor, Connections connections)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ChosenConnection = connections };
        }
    }
}
