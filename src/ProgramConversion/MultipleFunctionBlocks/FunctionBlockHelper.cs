/*
 * Builds the connector cells that join two points of a ladder grid, and collects the entities that
 * are linked to each other. CreateLinks returns nothing when the two points are equal. When they
 * share a row it uses CreateNormalLinks to lay one straight run. When the rows differ it uses
 * CreateLinksWithBends, which lays a horizontal run, then a vertical run, then another horizontal
 * run. Each cell is a ConnAddiction LadderEntity wrapped in a LadderConnectorViewModel; the cells
 * differ only in Column, Row and ChosenConnection. PopulateBranch calls none of these builders: it
 * recursively gathers the entities reachable through the connection flags into a list the caller
 * supplies, and that list also serves as its visited set.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    public static class FunctionBlockHelper
    {
        /// <summary>
        /// Points are read as (column, row) cells. The deltas matter only when the rows differ,
        /// where they choose the bend column. The right point's own cell is never filled, because
        /// every run on its row stops at rightPoint.X - 1.
        /// </summary>
        public static IEnumerable<LadderConnectorViewModel> CreateLinks(Point leftPoint, Point rightPoint, 
                                                                        int leftPointXDelta, int rightPointXDelta)
        {
            var createdConnectors = new List<LadderConnectorViewModel>();
            // Equal points give an empty sequence.
            if (leftPoint != rightPoint)
            {
                bool isLeftRightOnSameRow = leftPoint.Y == rightPoint.Y;
                if (isLeftRightOnSameRow == false)
                {
                    createdConnectors.AddRange(CreateLinksWithBends(leftPoint, rightPoint, leftPointXDelta, rightPointXDelta));
                }
                else
                {
                    var minimumColumn = leftPoint.X;
                    var maximumColumn = rightPoint.X;
                    var row = leftPoint.Y;
                    createdConnectors.AddRange(CreateNormalLinks(minimumColumn, maximumColumn, row));
                }
            }
            // Distinct relies on the default equality of LadderConnectorViewModel to drop repeated
            // connectors.
            return createdConnectors.Distinct();
        }

        private static IEnumerable<LadderConnectorViewModel> CreateLinksWithBends(Point leftPoint, Point rightPoint, int leftPointXDelta, int rightPointXDelta)
        {
            var withBendConnectors = new List<LadderConnectorViewModel>();

            // The rows always differ here, so true means the left point sits on the lower-numbered
            // row and the path turns toward higher rows.
            var isLeftAfterLeftRight = leftPoint.Y <= rightPoint.Y;
            // These are the two candidate bend columns: leftPointXDelta cells past the left point,
            // or rightPointXDelta + 1 cells before the right point.
            var maximumRightConnectorXLength = leftPoint.X + leftPointXDelta;
            var maximumLeftConnectorXLength = rightPoint.X - rightPointXDelta - 1;
            int bendingUpXPoint;
            if (isLeftAfterLeftRight)
            {
                // On a tie the left-based column wins. Example: left (2,1), right (8,4), leftDelta
                // 1, rightDelta 0 gives bend = 2 + 1 = 3.
                bendingUpXPoint = (leftPointXDelta >= rightPointXDelta) ? maximumRightConnectorXLength : maximumLeftConnectorXLength;
            }
            else
            {
                // With the rows reversed, a tie goes to the right-based column instead.
                bendingUpXPoint = (rightPointXDelta >= leftPointXDelta) ? maximumLeftConnectorXLength : maximumRightConnectorXLength;
            }

            if (isLeftAfterLeftRight)
            {
                // This is the run on the left row, from leftPoint.X up to the bend column
                // inclusive. Only the last cell turns toward the next row. In the example, columns
                // 2 and 3 are filled, and column 3 is RightBelow.
                for (var column = leftPoint.X; column <= bendingUpXPoint; column++)
                {
                    var connectorEntity = new LadderEntity
                    {
                        Column = column,
                        Row = leftPoint.Y,
                        ElementType = ProgramElementTypes.ConnAddiction,
                        ElementName = ProgramElementTypes.ConnAddiction.ToString().ToUpperInvariant(),
                        ChosenConnection = column == bendingUpXPoint ? Connections.RightBelow : Connections.LeftRight
                    };
                    withBendConnectors.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                }
                // Only the rows strictly between the two points get vertical cells, so adjacent
                // rows get none. In the example, rows 2 and 3 at column 3 are AboveBelow.
                for (var row = leftPoint.Y + 1; row < rightPoint.Y; row++)
                {
                    var verticalUpDownConnector = new LadderEntity
                    {
                        Column = bendingUpXPoint,
                        Row = row,
                        ElementType = ProgramElementTypes.ConnAddiction,
                        ElementName = ProgramElementTypes.ConnAddiction.ToString().ToUpperInvariant(),
                        ChosenConnection = Connections.AboveBelow
                    };
                    withBendConnectors.Add(new LadderConnectorViewModel(verticalUpDownConnector, null, false));
                }
                // This is the run on the right row, from the bend column up to rightPoint.X - 1.
                // Its first cell receives the vertical run. In the example, columns 3 to 7 are
                // filled, and column 3 is LeftAbove. When the bend column is not less than
                // rightPoint.X, the loop adds no cell.
                for (var column = bendingUpXPoint; column < rightPoint.X; column++)
                {
                    var connectorEntity = new LadderEntity
                    {
                        Column = column,
                        Row = rightPoint.Y,
                        ElementType = ProgramElementTypes.ConnAddiction,
                        ElementName = ProgramElementTypes.ConnAddiction.ToString().ToUpperInvariant(),
                        ChosenConnection = column == bendingUpXPoint ? Connections.LeftAbove : Connections.LeftRight
                    };
                    withBendConnectors.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                }
            }
            else
            {
                // This mirrors the branch above for a left point on the higher-numbered row, so
                // the turning cell opens upward.
                for (var column = leftPoint.X; column <= bendingUpXPoint; column++)
                {
                    var createdConnectorEntity = new LadderEntity
                    {
                        Column = column,
                        Row = leftPoint.Y,
                        ElementType = ProgramElementTypes.ConnAddiction,
                        ElementName = ProgramElementTypes.ConnAddiction.ToString().ToUpperInvariant(),
                        ChosenConnection = column == bendingUpXPoint ?  Connections.RightAbove : Connections.LeftRight
                    };
                    withBendConnectors.Add(new LadderConnectorViewModel(createdConnectorEntity, null, false));
                }
                // The vertical run fills the rows between rightPoint.Y and leftPoint.Y, both
                // excluded.
                for (var row = rightPoint.Y + 1; row < leftPoint.Y; row++)
                {
                    var verticalUpDownConnector = new LadderEntity
                    {
                        Column = bendingUpXPoint,
                        Row = row,
                        ElementType = ProgramElementTypes.ConnAddiction,
                        ElementName = ProgramElementTypes.ConnAddiction.ToString().ToUpperInvariant(),
                        ChosenConnection = Connections.AboveBelow
                    };
                    withBendConnectors.Add(new LadderConnectorViewModel(verticalUpDownConnector, null, false));
                }
                // The first cell here joins the vertical run from below.
                for (var column = bendingUpXPoint; column < rightPoint.X; column++)
                {
                    var createdConnectorEntity = new LadderEntity
                    {
                        Column = column,
                        Row = rightPoint.Y,
                        ElementType = ProgramElementTypes.ConnAddiction,
                        ElementName = ProgramElementTypes.ConnAddiction.ToString().ToUpperInvariant(),
                        ChosenConnection = column == bendingUpXPoint ? Connections.LeftBelow : Connections.LeftRight
                    };
                    withBendConnectors.Add(new LadderConnectorViewModel(createdConnectorEntity, null, false));
                }
            }
            return withBendConnectors;
        }

        private static IEnumerable<LadderConnectorViewModel> CreateNormalLinks(int minColumn, int maxColumn, int row) 
        {
            var normalConnectors = new List<LadderConnectorViewModel>();
            // Fills columns minColumn through maxColumn - 1. When maxColumn <= minColumn the loop
            // never runs and the list is empty. For example, (3, 6, row 2) gives cells at columns
            // 3, 4 and 5.
            for (var column = minColumn; column < maxColumn; column++)
            {
                var connectorEntity = new LadderEntity
                    {
                        Column = column,
                        Row = row,
                        ElementType = ProgramElementTypes.ConnAddiction,
                        ElementName = ProgramElementTypes.ConnAddiction.ToString().ToUpperInvariant(),
                        ChosenConnection = Connections.LeftRight
                    };
                    normalConnectors.Add(new LadderConnectorViewModel(connectorEntity, null, false));
                }
            return normalConnectors;
        }

        /// <summary>
        /// Depth-first walk. It adds currentEntity and every entity reachable from it through its
        /// connection flags to branches, and stops at function blocks. The caller owns branches,
        /// and entries already in it are treated as visited.
        /// </summary>
        public static void PopulateBranch(LadderEntity currentEntity, IList<LadderEntity> allEntites, IList<LadderEntity> branches)
        {
            // An entity whose Id is already in branches, or that is a function block, ends the
            // walk on this path. Because of this, function blocks are neither collected nor
            // crossed.
            if (branches.All(elt => elt.Id != currentEntity.Id) && !currentEntity.ElementType.IsFunctionBlock())
            {
                // The entity is added before its neighbours are visited, so a cycle that leads
                // back to it stops at the guard above.
                branches.Add(currentEntity);
                var connectedElements = new List<LadderEntity>();

                var currentWidth = currentEntity.ElementType.GetWidth();
                // Height comes from the element factory that the service locator resolves, while
                // width comes from GetWidth. Both are needed to find where the neighbouring cells
                // lie.
                var currentHeight =
                    ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElementFactory(currentEntity.ElementType, currentEntity.ElementName).Height;
                // Starting looks for the entity whose last column matches the current one's and
                // whose bottom row is just above the current top row. SingleOrDefault throws if
                // more than one entity matches.
                if (((Connections)currentEntity.ChosenConnection & Connections.Starting) == Connections.Starting)
                {
                    var leftEntity = allEntites.SingleOrDefault(ladderEntity =>
                        (ladderEntity.Column + (ladderEntity.ElementType.GetWidth()) - 1) ==
                        (currentEntity.Column + currentWidth - 1) &&
                        (ladderEntity.Row + (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElementFactory(ladderEntity.ElementType, ladderEntity.ElementName).Height) - 1) == (currentEntity.Row - 1));
                    if (leftEntity != null)
                    {
                        connectedElements.Add(leftEntity);
                    }
                }

                if (((Connections)currentEntity.ChosenConnection & Connections.Ending) == Connections.Ending)
                {
                    // Ending looks for the entity on the same row that begins in the first column
                    // after the current element.
                    var rightEntity = allEntites.SingleOrDefault(ladderEntity => ladderEntity.Row == currentEntity.Row && ladderEntity.Column == (currentEntity.Column + currentWidth));
                    if (rightEntity != null)
                    {
                        connectedElements.Add(rightEntity);
                    }
                }

                if (((Connections)currentEntity.ChosenConnection & Connections.Left) == Connections.Left)
                {
                    // Left links to the element on the same row whose last column is just left of
                    // the current element's first column.
                    var topEntity =
                        allEntites.SingleOrDefault(ladderEntity => ladderEntity.Column + ladderEntity.ElementType.GetWidth() - 1 == currentEntity.Column - 1 && ladderEntity.Row == currentEntity.Row);
                    if (topEntity != null)
                    {
                        connectedElements.Add(topEntity);
                    }
                }

                if (((Connections)currentEntity.ChosenConnection & Connections.Bottom) == Connections.Bottom)
                {
                    // Bottom looks for the entity that shares the current element's last column
                    // and starts on the row just under the current element's height. For example,
                    // an entity at row 4 with height 2 links to one at row 6.
                    var bottomEntity =
                        allEntites.SingleOrDefault(ladderEntity => ladderEntity.Column + (ladderEntity.ElementType.GetWidth()) - 1 == (currentEntity.Column + currentWidth - 1)
                        && ladderEntity.Row == (currentEntity.Row + currentHeight));
                    if (bottomEntity != null)
                    {
                        connectedElements.Add(bottomEntity);
                    }
                }

                // Each neighbour not yet collected is walked in turn. Recursion depth grows with
                // the length of the connected chain.
                foreach (var connectedElement in connectedElements)
                {
                    if (branches.Contains(connectedElement) == false)
                    {
                        PopulateBranch(connectedElement, allEntites, branches);
                    }
                }
            }
        }
    }
}
