/*
 * Mirrors a ladder element's upward and leftward links onto its neighbours, so that both ends of
 * each link are flagged. It finds neighbours by row, column and the width from
 * ProgramElementTypeHelper.GetWidth. It ORs Down or East into their ChosenConnection in place, so
 * flags they already have are kept.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {

        private static void UpdateNeighbourConnection(List<LadderEntity> elements, LadderEntity entity)
        {
            var row = entity.Row;
            var column = entity.Column;
            
            if ((entity.ChosenConnection & Connections.Up) == Connections.Up)
            {
                // An element on the row above counts as on top when its right edge (Column plus
                // width) lines up with this entity's right edge. For example, an entity at column
                // 4 with width 2 matches an element at column 5 with width 1, since both end at 6.
                var elementsOnTop = elements.Where(e => e.Row == row - 1 && ((e.Column +
                    ProgramElementTypeHelper.GetWidth(e.ElementType)) == column + ProgramElementTypeHelper.GetWidth(entity.ElementType)));

                foreach (var elementOnTop in elementsOnTop)
                {
                    if (elementOnTop.ElementType == ProgramElementTypes.NOP)
                    {
                        // A NOP above never receives the link itself. Instead, any BranchEnd one
                        // column left on that row is given Down.
                        var elementsOnLeft = elements.Where(e => e.Row == row - 1 && e.Column == column - 1 &&
                                                                  e.ElementType == ProgramElementTypes.BranchEnd);

                        foreach (var elementOnLeft in elementsOnLeft)
                        {
                            elementOnLeft.ChosenConnection |= Connections.Down;
                        }
                    }
                    else
                    {
                        elementOnTop.ChosenConnection |= Connections.Down;
                    }
                }
            }

            if ((entity.ChosenConnection & Connections.West) == Connections.West)
            {
                // A left link joins the left neighbour's right link. The left neighbour is whatever ends
                // exactly at this column on the same row; no match means nothing is flagged.
                var elementsOnLeft = elements.Where(e => e.Row == row && ((e.Column +
                    ProgramElementTypeHelper.GetWidth(e.ElementType)) == column));

                foreach (var elementOnLeft in elementsOnLeft)
                {
                    elementOnLeft.ChosenConnection |= Connections.East;
                }
            }
        }
    }
}
