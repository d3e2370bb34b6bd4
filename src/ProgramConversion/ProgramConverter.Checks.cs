/*
 * Validation helpers for program conversion. One checks that IL instruction strings open and close
 * AND( / OR( groups in balance. One treats a normally-open and a normally-closed branch element
 * type as equivalent when they share polarity and start/end role. One searches a ladder network's
 * grid for an element that makes the network irreversible. One disposes and empties the class's
 * Clones collection. The reversibility check works only by querying the item sequence by Row,
 * Column, Width and the up/down/left/right connection flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        /// <summary>
        /// Checks the parenthesis integrity for the sequence of IL instructions (simplified and final versions)
        /// </summary>
        /// <param name="instructions">The instructions to examine.</param>
        /// <returns>The flag indicating if the parenthesis are correct.</returns>
        static bool CheckParenthesis(IEnumerable<string> instructions)
        {
            // Depth counts currently open groups; for ["LD a","AND(","OR(",")",")"] it goes 1, 2,
            // 1, 0 and the result is true.
            var depth = 0;
            foreach (var instruction in instructions)
            {
                // Null or empty entries leave the depth unchanged.
                if (string.IsNullOrEmpty(instruction))
                    continue;

                // This is a prefix match, so "AND(b" opens a group, while a close must be exactly
                // ")".
                if (instruction.StartsWith("AND(") || instruction.StartsWith("OR("))
                    depth++;
                else if (instruction.Equals(")"))
                {
                    depth--;
                    // A close with no open group fails at once: [")","AND("] returns false here
                    // even though the net count would be 0.
                    if (depth < 0)
                        return false;
                }
            }

            // Unclosed groups leave depth above zero and give false; an empty sequence gives true.
            return depth == 0;
        }

        /// <summary>
        /// Checks the equivalence of a pair of program element types.
        /// </summary>
        /// <param name="type1">The first program element type.</param>
        /// <param name="type2">The second program element type.</param>
        /// <returns>The flag indicating if the specified program element types are equivalent.</returns>
        internal static bool AreProgramTypesEquivalent(ProgramElementTypes type1, ProgramElementTypes type2)
        {
            // Identical types are always equivalent, whatever they are.
            if (type1 == type2) return true;
            // Otherwise the only match is the Nc/No counterpart with the same polarity and the
            // same start/end role. The mapping is symmetric: NcPositiveBranchStart matches
            // NoPositiveBranchStart but not NoNegativeBranchStart.
            switch (type1)
            {
                case ProgramElementTypes.NcPositiveBranchStart: return type2 == ProgramElementTypes.NoPositiveBranchStart;
                case ProgramElementTypes.NcNegativeBranchStart: return type2 == ProgramElementTypes.NoNegativeBranchStart;
                case ProgramElementTypes.NcPositiveBranchEnd: return type2 == ProgramElementTypes.NoPositiveBranchEnd;
                case ProgramElementTypes.NcNegativeBranchEnd: return type2 == ProgramElementTypes.NoNegativeBranchEnd;
                case ProgramElementTypes.NoPositiveBranchStart: return type2 == ProgramElementTypes.NcPositiveBranchStart;
                case ProgramElementTypes.NoNegativeBranchStart: return type2 == ProgramElementTypes.NcNegativeBranchStart;
                case ProgramElementTypes.NoPositiveBranchEnd: return type2 == ProgramElementTypes.NcPositiveBranchEnd;
                case ProgramElementTypes.NoNegativeBranchEnd: return type2 == ProgramElementTypes.NcNegativeBranchEnd;
            }

            // Any other pair of differing types is not equivalent.
            return false;
        }

        /// <summary>
        /// Checks the reversibility property of a Ladder Network.
        /// </summary>
        /// <param name="items">The list of LadderElementViewModel items describing the network.</param>
        /// <returns>The LadderElementViewModel that makes the network irreversible. When null, the network is reversible.</returns>
        static LadderElementViewModel CheckReversibility(IEnumerable<LadderElementViewModel> items)
        {
            // Each element connected only to the Right is a candidate. The Select maps it to
            // itself when it breaks reversibility, or to null, and the first non-null result wins.
            var irreversible = items.Where(e => e.Connections == Connections.Right)
                .Select(a =>
                        {
                            // The junction column is the element's rightmost occupied column:
                            // Column 3 with Width 2 gives 4.
                            var junctionCol = a.Column + a.Width - 1;
                            var topRow = a.Row;
                            
                            // The upper branch start is the nearest element to the left on the
                            // same row that is up- and right-connected but not left-connected.
                            var upBranchStart = items.Where(e => e.Row == topRow && e.Column < junctionCol)
                                .OrderByDescending(e => e.Column)
                                .FirstOrDefault(e => e.IsUpConnected && e.IsRightConnected && !e.IsLeftConnected);
                            var upBranchOtherItemsInRow = items.Where(e => e.Row == topRow && e.Column > junctionCol)
                                .OrderBy(e => e.Column);
                            // The upper branch end is the nearest element to the right that is up-
                            // and left-connected but not right-connected.
                            var upBranchEnd = upBranchOtherItemsInRow.FirstOrDefault(e => e.IsUpConnected && !e.IsRightConnected && e.IsLeftConnected);                            
                            // With no such end, and some final element on a row above, the first
                            // final element to the right on this row serves as the end.
                            if (upBranchEnd == null && items.Any(i => i.IsFinal && i.Row < topRow))
                                upBranchEnd = upBranchOtherItemsInRow.FirstOrDefault(e => e.IsFinal);

                            // Unless both upper bounds are found, the candidate is not reported.
                            if (upBranchStart != null && upBranchEnd != null)
                            {
                                var limitCol = upBranchStart.Column;
                                // scan the downstream items on the side of the exploding arb.
                                LadderElementViewModel downStart = null;
                                // Down items are elements below the candidate whose right edge
                                // sits on the junction column, taken top to bottom.
                                var downItems = items.Where(e => e.Row > topRow && e.Column + e.Width == junctionCol + 1)
                                    .OrderBy(e => e.Row);
                                foreach (var item in downItems)
                                {
                                    // The first up- and left-connected, not right-connected
                                    // element becomes the lower block start.
                                    if (item.IsUpConnected && !item.IsRightConnected && item.IsLeftConnected)
                                    {
                                        downStart = item;
                                        break;
                                    }

                                    // The scan stops at the first element that is not
                                    // down-connected, so the lower start must be reached by an
                                    // unbroken vertical chain.
                                    if (!item.IsDownConnected)
                                        break;
                                }

                                if (downStart != null)
                                {
                                    var blockRow = downStart.Row;
                                    // rule: the exploding branch contains more items
                                    var connector = items.Where(e => e.Row == blockRow && e.Column < junctionCol)
                                        .OrderByDescending(e => e.Column)
                                        .FirstOrDefault(e => e.IsUpConnected && e.IsRightConnected);
                                    // With no up/right-connected connector to the left on the
                                    // block row, the candidate is irreversible unless the upper
                                    // end is final.
                                    if (connector == null)
                                    {
                                        // rule added: we skip the check if the downstream block is the final element
                                        return !upBranchEnd.IsFinal ? a : null;
                                    }

                                    // A connector whose right edge reaches the upper start column
                                    // or beyond makes it reversible: Column 2, Width 1 against
                                    // limitCol 2 gives null.
                                    if (connector.Column + connector.Width - 1 >= limitCol)
                                        return null;

                                    // our branch may contain extra elements before '(' 
                                    var dBranchStart = items.Where(e => e.Column + e.Width == connector.Column + connector.Width
                                        && e.Row < blockRow)
                                            .OrderByDescending(e => e.Row)
                                            .FirstOrDefault(e => e.IsRightConnected && e.IsLeftConnected);
                                    // our branch may contain extra elements after ")"
                                    var dBranchEnd = items.Where(e => e.Column + e.Width - 1 == limitCol
                                        && e.Row < topRow)
                                            .OrderByDescending(e => e.Row)
                                            .FirstOrDefault(e => e.IsRightConnected && e.IsLeftConnected);
                                    // Both inner bounds must exist, be left- and right-connected,
                                    // and lie on the same row. Otherwise the candidate is
                                    // irreversible.
                                    if (dBranchStart == null || dBranchEnd == null || dBranchStart.Row != dBranchEnd.Row)
                                        return a;

                                    // check extra elements before '('
                                    var dRow = dBranchEnd.Row;
                                    // Selects the elements on that row from just past the inner
                                    // start's right edge through the inner end's column.
                                    var dExtraElements = items.Where(i => i.Row == dRow && i.Column >= dBranchStart.Column + dBranchStart.Width
                                        && i.Column <= dBranchEnd.Column);
                                    // Any element in that span that is not a connector makes the
                                    // candidate irreversible.
                                    if (dExtraElements.Any(e => !e.IsConnector))
                                        return a;
                                    return null;
                                }

                                // Reached only when no lower start was found in the chained scan.
                                if (!upBranchEnd.IsFinal)
                                {
                                    // We have to scan all rows below the first one where the down branch is defined 
                                    // to find the limiting element of the down branch
                                    downStart = items.Where(e => e.Row>topRow && e.Column + e.Width == junctionCol + 1)
                                        .OrderBy(e => e.Row)
                                            .FirstOrDefault(e => e.IsUpConnected && e.IsRightConnected && !e.IsLeftConnected);
                                    if (downStart != null)
                                    {
                                        var blockRow = downStart.Row;
                                        // upCol is the right edge of the upper branch end.
                                        var upCol = upBranchEnd.Column + upBranchEnd.Width - 1;
                                        // rule: the exploding branch contains more items
                                        var connector = items.Where(e => e.Row == blockRow && e.Column > junctionCol && e.Column + e.Width - 1 <= upCol)
                                            .OrderBy(e => e.Column)
                                            .FirstOrDefault(e => e.IsUpConnected && e.IsLeftConnected);
                                        // Without such a connector the candidate is irreversible.
                                        if (connector == null)
                                            return a;
                                    }
                                }
                            }

                            // All remaining paths treat the candidate as not breaking
                            // reversibility.
                            return null;
                        })
                .FirstOrDefault(e => e != null);

            // Null when no candidate is reported, including an empty sequence or one with no
            // Right-only elements.
            return irreversible;
        }
        /// <summary>
        /// Disposes each key of Clones and then empties the collection; the values are not disposed
        /// here.
        /// </summary>
        static void RemoveAndClearClones()
        {
            foreach (var clone in Clones.Keys)
            {
                clone.Dispose();
            }
            // Clearing after disposal leaves no disposed clone in the collection.
            Clones.Clear();
        }
    }
}
