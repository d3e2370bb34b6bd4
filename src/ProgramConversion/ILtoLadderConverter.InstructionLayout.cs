/*
 * Lays out a sequence of parsed IL instructions as ladder cells on a grid of rows and columns and
 * returns the cells of one network. TreatArrayOfStrings walks the instructions once. Series
 * elements advance a column offset, OR branches and stack reads move to lower rows, and outputs
 * and coils go to a column derived from _columnCount. An operand of the form "$N" names another
 * entry of parts, which is parsed again with TreatInstructionString and laid out by a recursive
 * call where the block belongs. Outer calls park their cells in the shared _tmpResult list so that
 * nested calls can inspect and take them over, while _stackInstructions keeps MPS/MRD/MPP state
 * across calls with the newest entry at index 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public partial class ILtoLadderConverter
    {
        //parts : il instructions
        //column : instruction column position in the gabarit of a LD network (is used to add new line/element)
        //row : instruction row position in the gabarit of a LD network (is used to add new line/element)
        //isInputBlock : used to flag if we already are treating a second row and aren't at the first one anymore
        //rowToConnectInputBlock : used to check for row number to avoid conflcts
        //return : the list of ld elements created by the IL instructions
        private List<LadderEntity> TreatArrayOfStrings(string[] parts, IEnumerable<ILOperation> instructionsList, int column = 0, int row = 0, bool isInputBlock = false, int rowToConnectInputBlock = 0)
        {
            // Collects the cells this call places, plus cells it takes over from _tmpResult when
            // it rewires them; only this list is returned, after duplicates are removed at the
            // end.
            var ladderElements = new List<LadderEntity>();

            // Number of cells already used on the current row to the right of column; the next
            // series element goes at column + addedColumn. Example: after LD a and AND b with
            // column 0, addedColumn is 2 and a following AND lands in column 2.
            var addedColumn = 0;
            // Offset from row of the branch row used by the latest OR or block; each OR sets or
            // increments it, and the stack instructions reset it to 0.
            var addedRow = 0;
            // Holds the edge contact being built so that its Descriptor can be filled from the
            // rising/falling handler before the contact is added to the list.
            LadderEntity lastRisingElement = null;

            // Instructions are handled strictly in order, and row, column, addedColumn and
            // addedRow carry the layout position from one instruction to the next, so the order of
            // the input decides the grid.
            foreach (var instruction in instructionsList)
            {
                // Computed for every instruction but read only by the And, Xor and Or cases, where
                // a "$" in SPLIT.Instruction selects block handling instead of a single element.
                var SPLIT = ProgramValidation.Utils.ConvertTwoCharsIntoGuid(instruction.Operand, false);
                // Resolved from the service locator on each pass of the loop; only the Rising and
                // Falling cases use it.
                IRisingFallingHandler service = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();

                // Each case writes cells at (row, column + addedColumn) for series logic or at
                // (row + addedRow, column) for branches, then updates the offsets; an instruction
                // type with no case here produces no cell.
                switch (instruction.InstructionType)
                {
                    // Treatment for LD or ST instruction
                    case ILInstructions.Load:
                        // TRUE value
                        if (instruction.Operand == "1")
                        {
                            // A constant operand gives a True or False element with no name; like
                            // every series element, it gets Left | Right so it joins its
                            // neighbours on the row.
                            ladderElements.Add(CreateLadderEntity(row, column + addedColumn, ProgramElementTypes.True, string.Empty, Connections.Left | Connections.Right));
                            addedColumn++;
                        }
                        // FALSE value 
                        else if (instruction.Operand == "0")
                        {
                            ladderElements.Add(CreateLadderEntity(row, column + addedColumn, ProgramElementTypes.False, string.Empty, Connections.Left | Connections.Right));
                            addedColumn++;
                        }
                        // Comparison block case 
                        else if (instruction.IsComparison)
                        {
                            // Create the comparison block
                            ladderElements.Add(CreateLadderEntity(row, column + addedColumn, ProgramElementTypes.Comparison, instruction.Operand, Connections.Left | Connections.Right));
                            // Create an empty cell at the right of this block
                            ladderElements.Add(CreateLadderEntity(row, column + addedColumn + 1, ProgramElementTypes.Null, string.Empty, Connections.Left | Connections.Right));
                            // +2 because of two elements added in addedOperations list
                            addedColumn += 2;
                        }
                        else
                        {
                            // Basic case : creates an element at the correct row and column
                            ladderElements.Add(CreateLadderEntity(row, column + addedColumn, GetElementType(instruction), instruction.Operand, Connections.Left | Connections.Right));
                            addedColumn++;
                        }

                        break;
                    // Treatment for LDN instruction
                    case ILInstructions.Not:
                        // Closed contact
                        ladderElements.Add(CreateLadderEntity(row, column + addedColumn, GetElementType(instruction), instruction.Operand, Connections.Left | Connections.Right));
                        addedColumn++;
                        break;
                    // Treatment for LDP instruction
                    case ILInstructions.Rising:
                        // Electrical rising front
                        lastRisingElement = CreateLadderEntity(row, column + addedColumn, GetElementType(instruction), instruction.Operand, Connections.Left | Connections.Right);

                        // The descriptor is the index that the handler extracts from the operator
                        // text for a rising trigger, stored as a string.
                        lastRisingElement.Descriptor = service.ExtractIndexFromLine(ProgramElementTypes.RisingTrigger, instruction.Operator).ToString();
                        ladderElements.Add(lastRisingElement);
                        addedColumn++;
                        break;
                    // Treatment for LDF instruction
                    case ILInstructions.Falling:
                        // Electrical falling front
                        lastRisingElement = CreateLadderEntity(row, column + addedColumn, GetElementType(instruction), instruction.Operand, Connections.Left | Connections.Right);

                        // Same as the Rising case, except the index is extracted as a falling
                        // trigger.
                        lastRisingElement.Descriptor = service.ExtractIndexFromLine(ProgramElementTypes.FallingTrigger, instruction.Operator).ToString();
                        ladderElements.Add(lastRisingElement);
                        addedColumn++;
                        break;

                    case ILInstructions.If:
                        // If block
                        var ifElement = CreateLadderEntity(row, column + addedColumn, ProgramElementTypes.If, instruction.Operator, Connections.Left | Connections.Right);
                        // If and Else take their text from Operator rather than Operand and occupy
                        // a single cell each.
                        ladderElements.Add(ifElement);
                        addedColumn++;
                        break;

                    case ILInstructions.Else:
                        // Else block
                        var elseElement = CreateLadderEntity(row, column + addedColumn, ProgramElementTypes.Else, instruction.Operator, Connections.Left | Connections.Right);
                        ladderElements.Add(elseElement);
                        addedColumn++;
                        break;

                    case ILInstructions.For:
                        // For block
                        var forLadderElement = CreateLadderEntity(row, column + addedColumn, ProgramElementTypes.For, instruction.Operand, Connections.Left | Connections.Right);
                        // The descriptor is the operator text without its first three characters;
                        // for example, an operator of FORxyz gives xyz. An operator shorter than
                        // three characters makes Substring throw.
                        forLadderElement.Descriptor = instruction.Operator.Substring("FOR".Length);
                        ladderElements.Add(forLadderElement);

                        // The Null filler reserves the cell to the right of the For block, so the
                        // block spans two columns and the next element starts after both.
                        ladderElements.Add(CreateLadderEntity(row, column + addedColumn + 1, ProgramElementTypes.Null, string.Empty, Connections.Left | Connections.Right));
                        // +2 because of two elements added in addedOperations list
                        addedColumn += 2;
                        break;

                    // Treatment for AND instruction
                    case ILInstructions.And:
                    // Xor shares the AND layout, so both are drawn in series on the current row;
                    // only GetElementType tells them apart.
                    case ILInstructions.Xor:
                        
                        // Case of "standard" contact
                        if (!SPLIT.Instruction.Contains("$"))
                        {
                            // Comparison block case
                            if (instruction.IsComparison)
                            {
                                // Create the comparison block
                                ladderElements.Add(CreateLadderEntity(row, column + addedColumn, ProgramElementTypes.Comparison, instruction.Operand, Connections.Left | Connections.Right));
                                // Create an empty cell at the right of this block
                                ladderElements.Add(CreateLadderEntity(row, column + addedColumn + 1, ProgramElementTypes.Null, string.Empty, Connections.Left | Connections.Right));
                                // +2 because of two elements added in addedOperations list
                                addedColumn += 2;
                            }
                            else
                            {
                                // Basic case : creates an element at the correct row and column
                                ladderElements.Add(CreateLadderEntity(row, column + addedColumn, GetElementType(instruction), instruction.Operand, Connections.Left | Connections.Right));
                                addedColumn++;
                            }
                        }
                        else // Case of a block, split it and use it to create a new row
                        {
                            // Create a block because between two "normal" contacts with an instruction AND in IL, there is a block contianing the splitted instruction
                            // Create the first part of the ld network to connect the block 
                            _tmpResult = _tmpResult.Concat(ladderElements).ToList();

                            // Create block 
                            var blockPart = TreatArrayOfStrings(
                                parts,
                                TreatInstructionString(parts[int.Parse(instruction.Operand.Substring(1), CultureInfo.InvariantCulture)]),
                                column + addedColumn,
                                row);

                            // Before the recursive call, this call's cells were copied into
                            // _tmpResult so that ORs and stack reads inside the block can see
                            // them. The block index is the operand after its first character,
                            // parsed with the invariant culture; a non-numeric index throws
                            // FormatException and an index outside parts throws. The block starts
                            // at column + addedColumn on row, so its first row continues this row
                            // in series.
                            ladderElements = ladderElements.Concat(blockPart).ToList();

                            // Only block cells on this row count toward the width, Null fillers
                            // included, so a block whose ORs spread over several rows advances
                            // this row by the length of its top row alone. Example: a block
                            // placing 3 cells on row and 2 on row + 1 adds 3.
                            addedColumn += blockPart.Count(ld => ld.Row == row);

                            if (ladderElements.Any())
                            {
                                // addedRow records how far below row the combined cells reach; for
                                // example, it is 2 when the deepest cell is at row + 2.
                                var maxrow = ladderElements.Max(ld => ld.Row);
                                addedRow = maxrow - row;
                            }
                        }
                        break;

                    case ILInstructions.Or:
                        // The OR element is placed below the lowest element of its column
                        var elementsInColumn = ladderElements.Where(ld => ld.Column == column);

                        // The branch row is one below the deepest cell in the starting column.
                        // Example: with row 0 and cells in column 0 on rows 0 and 1, addedRow
                        // becomes 1 and then 2, so the branch uses row 2. If the column is empty,
                        // the previous addedRow is kept and only incremented.
                        if (elementsInColumn.Any())
                        {
                            addedRow = elementsInColumn.Max(ld => ld.Row) - row;
                        }

                        // Goes down of one row
                        addedRow++;

                        // Test to separate between processing of "external" and "internal" blocks
                        if (column != 0)
                        {
                            // When the OR starts in column 0, no joining cell is drawn; otherwise
                            // the branch is joined through column - 1. These predicates test that
                            // cell, the cell under it and the cell to its left.
                            Func<LadderEntity, bool> isAtLinkPosition = ld => ld.Row == row + addedRow && ld.Column == column - 1;
                            Func<LadderEntity, bool> isNotNullAtLinkPosition = ld => ld.Row == row + addedRow && ld.Column == column - 1 && ld.ElementType != ProgramElementTypes.Null;
                            Func<LadderEntity, bool> isBelowLinkPosition = ld => ld.Row == row + addedRow + 1 && ld.Column == column - 1;
                            Func<LadderEntity, bool> isLeftOfLinkPosition = ld => ld.Row == row + addedRow && ld.Column == column - 2;

                            // Both searches cover this call's cells and the parked cells in
                            // _tmpResult. A cell below adds Down, for a branch that continues
                            // downward, and a cell on the left adds Left to the basic Up | Right.
                            var hasElementBelow = ladderElements.Any(isBelowLinkPosition) || _tmpResult.Any(isBelowLinkPosition);
                            var hasElementOnLeft = ladderElements.Any(isLeftOfLinkPosition) || _tmpResult.Any(isLeftOfLinkPosition);

                            Connections linkConnections;
                            if (!hasElementBelow && !hasElementOnLeft)
                            {
                                linkConnections = Connections.Up | Connections.Right;
                            }
                            else if (!hasElementOnLeft)
                            {
                                linkConnections = Connections.Up | Connections.Down | Connections.Right;
                            }
                            else if (!hasElementBelow)
                            {
                                linkConnections = Connections.Up | Connections.Left | Connections.Right;
                            }
                            else
                            {
                                linkConnections = Connections.Up | Connections.Down | Connections.Left | Connections.Right;
                            }

                            // If the joining cell is free in both lists, a new link is added. If
                            // the cell is occupied, the existing element only gains Right; when
                            // the first element found there is a Null filler, the non-Null element
                            // sharing the cell is updated instead, and nothing changes if there is
                            // none.
                            if (!ladderElements.Any(isAtLinkPosition) && !_tmpResult.Any(isAtLinkPosition))
                            {
                                ladderElements.Add(CreateLadderEntity(row + addedRow, column - 1, ProgramElementTypes.Link, string.Empty, linkConnections));
                            }
                            else if (ladderElements.Any(isAtLinkPosition))
                            {
                                if (ladderElements.First(isAtLinkPosition).ElementType == ProgramElementTypes.Null)
                                {
                                    if (ladderElements.Any(isNotNullAtLinkPosition))
                                    {
                                        ladderElements.First(isNotNullAtLinkPosition).ChosenConnection += (int)Connections.Right;
                                    }
                                }
                                else
                                {
                                    ladderElements.First(isAtLinkPosition).ChosenConnection += (int)Connections.Right;
                                }
                            }
                            else
                            {
                                // A cell that exists only in _tmpResult is moved into this call's
                                // list before it is changed and removed from _tmpResult, so the
                                // updated element is returned by this call.
                                if (_tmpResult.First(isAtLinkPosition).ElementType == ProgramElementTypes.Null)
                                {
                                    if (_tmpResult.Any(isNotNullAtLinkPosition))
                                    {
                                        ladderElements.Add(_tmpResult.First(isNotNullAtLinkPosition));
                                        ladderElements.Last().ChosenConnection += (int)Connections.Right;
                                        _tmpResult.RemoveAll(ld => isNotNullAtLinkPosition(ld));
                                    }
                                }
                                else
                                {
                                    ladderElements.Add(_tmpResult.First(isAtLinkPosition));
                                    ladderElements.Last().ChosenConnection += (int)Connections.Right;
                                    _tmpResult.RemoveAll(ld => isAtLinkPosition(ld));
                                }
                            }

                            // Create vertical links based on addedRow
                            for (var j = row + addedRow - 1; j > row; j--)
                            {
                                // Fills column - 1 between row and the branch row with vertical
                                // links, skipping used cells. Example: row 0 and branch row 3 add
                                // links at rows 2 and 1 where those cells are empty.
                                if (!ladderElements.Any(ld => ld.Row == j && ld.Column == column - 1) &&
                                    !_tmpResult.Any(ld => ld.Row == j && ld.Column == column - 1))
                                {
                                    ladderElements.Add(CreateLadderEntity(j, column - 1, ProgramElementTypes.Link, string.Empty, Connections.Up | Connections.Down));
                                }
                            }
                        }

                        // The branch element goes at column, the start of the OR, and not at
                        // column + addedColumn; the upper row's width in addedColumn decides how
                        // far the branch must be extended to rejoin it.
                        if (!SPLIT.Instruction.Contains("$"))
                        {
                            // Comparison block case
                            if (instruction.IsComparison)
                            {
                                // Create the comparison block
                                ladderElements.Add(CreateLadderEntity(row + addedRow, column, ProgramElementTypes.Comparison, instruction.Operand, Connections.Left | Connections.Right));
                                // Create an empty cell at the right of this block
                                ladderElements.Add(CreateLadderEntity(row + addedRow, column + 1, ProgramElementTypes.Null, string.Empty, Connections.Left | Connections.Right));
                                // addedColumn is raised by one only while it is below 2; from 1 it
                                // becomes 2, which sends the layout into the closing path below so
                                // that it spans the filler.
                                if (addedColumn < 2)
                                {
                                    addedColumn++;
                                }
                            }
                            else
                            {
                                // Basic case : creates an element at the correct row and column
                                ladderElements.Add(CreateLadderEntity(row + addedRow, column, GetElementType(instruction), instruction.Operand, Connections.Left | Connections.Right));
                            }

                            // When the upper row is wider than one cell, the branch is padded with
                            // horizontal links and closed by a vertical joint in the last upper
                            // column, column + addedColumn - 1. Example: column 0, addedColumn 3
                            // and branch row 1 give a link at (1,1) and the joint in column 2 on
                            // rows 1 and 0.
                            if (addedColumn > 1)
                            {
                                // Fill the OR row up to the end of the upper row and close the branch
                                for (var linkColumn = column + 1; linkColumn <= column + addedColumn - 1; linkColumn++)
                                {
                                    // Columns before the last gain a horizontal link only where
                                    // the branch row is still empty, so existing cells such as a
                                    // comparison filler are kept.
                                    if (linkColumn != column + addedColumn - 1)
                                    {
                                        if (!ladderElements.Any(ld => ld.Row == row + addedRow && ld.Column == linkColumn))
                                        {
                                            ladderElements.Add(CreateLadderEntity(row + addedRow, linkColumn, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                        }
                                    }
                                    else
                                    {
                                        // Walks the joint column from the branch row up to row,
                                        // never above row 0. The bottom cell gets Up | Left and
                                        // the top cell gets Down | Left | Right; rows in between
                                        // get Left only when a link or a non-Null element sits to
                                        // their left.
                                        for (var linkRow = row + addedRow; linkRow >= row && linkRow >= 0; linkRow--)
                                        {
                                            Func<LadderEntity, bool> isLinkOnLeft = ld => ld.Row == linkRow && ld.Column == linkColumn - 1 && ld.ElementType == ProgramElementTypes.Link;
                                            Func<LadderEntity, bool> isOnLeft = ld => ld.Row == linkRow && ld.Column == linkColumn - 1;
                                            Func<LadderEntity, bool> isNotNullOnLeft = ld => ld.Row == linkRow && ld.Column == linkColumn - 1 && ld.ElementType != ProgramElementTypes.Null;
                                            Func<LadderEntity, bool> isAtPosition = ld => ld.Row == linkRow && ld.Column == linkColumn;
                                            Func<LadderEntity, bool> isNotNullAtPosition = ld => ld.Row == linkRow && ld.Column == linkColumn && ld.ElementType != ProgramElementTypes.Null;

                                            Connections verticalConnections;
                                            if (linkRow == row + addedRow)
                                            {
                                                verticalConnections = Connections.Up | Connections.Left;
                                            }
                                            else if (linkRow == row)
                                            {
                                                verticalConnections = Connections.Down | Connections.Left | Connections.Right;
                                            }
                                            else if (ladderElements.Any(isLinkOnLeft) || _tmpResult.Any(isLinkOnLeft))
                                            {
                                                verticalConnections = Connections.Up | Connections.Down | Connections.Left;
                                            }
                                            else if (!ladderElements.Any(isOnLeft) && !_tmpResult.Any(isOnLeft))
                                            {
                                                verticalConnections = Connections.Up | Connections.Down;
                                            }
                                            else if (ladderElements.Any(isOnLeft))
                                            {
                                                // A Null filler on the left counts as a neighbour
                                                // only when a non-Null element shares its cell.
                                                verticalConnections = ladderElements.First(isOnLeft).ElementType != ProgramElementTypes.Null || ladderElements.Any(isNotNullOnLeft)
                                                    ? Connections.Up | Connections.Down | Connections.Left
                                                    : Connections.Up | Connections.Down;
                                            }
                                            else
                                            {
                                                verticalConnections = _tmpResult.First(isOnLeft).ElementType != ProgramElementTypes.Null || _tmpResult.Any(isNotNullOnLeft)
                                                    ? Connections.Up | Connections.Down | Connections.Left
                                                    : Connections.Up | Connections.Down;
                                            }

                                            // An existing cell in the joint column has its
                                            // connections replaced, not combined, so the last
                                            // upper element on row ends with Down | Left | Right;
                                            // only this call's list is searched here.
                                            if (!ladderElements.Any(isAtPosition))
                                            {
                                                ladderElements.Add(CreateLadderEntity(linkRow, linkColumn, ProgramElementTypes.Link, string.Empty, verticalConnections));
                                            }
                                            else
                                            {
                                                var existingElement = ladderElements.First(isAtPosition);
                                                if (existingElement.ElementType == ProgramElementTypes.Null)
                                                {
                                                    // When the cell holds a Null filler, the real
                                                    // element sharing that cell receives the
                                                    // connections. If there is none, the filler itself
                                                    // receives them.
                                                    (ladderElements.FirstOrDefault(isNotNullAtPosition) ?? existingElement).ChosenConnection = verticalConnections;
                                                }
                                                else
                                                {
                                                    existingElement.ChosenConnection = verticalConnections;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Connect the OR instruction to the line above
                                ladderElements.Last().ChosenConnection = Connections.Up | Connections.Left;
                            }
                        }
                        else // Case of a block, split it and use it to create a new row
                        {
                            // The current cells are parked in _tmpResult before the branch block
                            // is laid out at (row + addedRow, column), so the nested call can find
                            // cells of the upper row.
                            _tmpResult = _tmpResult.Concat(ladderElements).ToList();

                            var downstreamBlock = TreatArrayOfStrings(
                                parts,
                                TreatInstructionString(parts[int.Parse(instruction.Operand.Substring(1), CultureInfo.InvariantCulture)]),
                                column,
                                row + addedRow);

                            // Width of the branch block on its own row, Null fillers included; it
                            // is compared with addedColumn, the width of the upper row, to decide
                            // which of the two rows is padded.
                            var numberOfElementInDownstreamRow = downstreamBlock.Where(ld => ld.Row == row + addedRow).ToList().Count;

                            ladderElements = ladderElements.Concat(downstreamBlock).ToList();

                            // Extend the downstream row up to the length of the upper row
                            var linkAdded = false;
                            // Pads a shorter branch with links up to column + addedColumn - 1; the
                            // last link turns upward with Up | Left. Example: upper width 4,
                            // branch width 2 and column 0 give links at columns 2 and 3, and the
                            // branch width becomes 4.
                            for (var linkColumn = column + numberOfElementInDownstreamRow; linkColumn < column + addedColumn; linkColumn++)
                            {
                                if (linkColumn == column + addedColumn - 1)
                                {
                                    ladderElements.Add(CreateLadderEntity(row + addedRow, linkColumn, ProgramElementTypes.Link, string.Empty, Connections.Up | Connections.Left));
                                }
                                else
                                {
                                    ladderElements.Add(CreateLadderEntity(row + addedRow, linkColumn, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                }

                                numberOfElementInDownstreamRow++;
                                linkAdded = true;
                            }

                            // If the branch was already at least as wide as the upper row, its own
                            // last cell turns upward instead; a Null filler there passes the
                            // connections to the non-Null element sharing the cell.
                            if (!linkAdded)
                            {
                                var downstreamEnd = ladderElements.Where(ld => ld.Row == row + addedRow && ld.Column == column + numberOfElementInDownstreamRow - 1);
                                if (downstreamEnd.Any())
                                {
                                    if (downstreamEnd.First().ElementType == ProgramElementTypes.Null)
                                    {
                                        ladderElements.First(ld => ld.Row == row + addedRow && ld.Column == column + numberOfElementInDownstreamRow - 1 && ld.ElementType != ProgramElementTypes.Null).ChosenConnection = Connections.Up | Connections.Left;
                                    }
                                    else
                                    {
                                        downstreamEnd.First().ChosenConnection = Connections.Up | Connections.Left;
                                    }
                                }
                            }

                            // When the top stack entry has reached MPP and sits on this row,
                            // padding of the upper row starts at its StackColumn if that lies
                            // right of column, so the cells before it are left as they are.
                            var stackColumn = 0;
                            if (_stackInstructions.Any() && _stackInstructions.First().MppReached && row == _stackInstructions.First().StackRow)
                            {
                                stackColumn = _stackInstructions.First().StackColumn;
                            }

                            var firstUpperColumn = column;
                            if (stackColumn > firstUpperColumn)
                            {
                                firstUpperColumn = stackColumn;
                            }

                            // Extend the upper row up to the length of the downstream row and close the branch
                            for (var upperColumn = firstUpperColumn; upperColumn < column + numberOfElementInDownstreamRow; upperColumn++)
                            {
                                // The upper row is padded up to the branch width, and the vertical
                                // joint goes at column + numberOfElementInDownstreamRow - 1.
                                // Example: column 0, upper width 2 and branch width 4 add a link
                                // at (row, 2) and put the joint in column 3.
                                if (upperColumn != column + numberOfElementInDownstreamRow - 1)
                                {
                                    if (!ladderElements.Any(ld => ld.Row == row && ld.Column == upperColumn))
                                    {
                                        ladderElements.Add(CreateLadderEntity(row, upperColumn, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                    }
                                }
                                else
                                {
                                    // Same joint rules as the plain OR path, except that a cell
                                    // found only in _tmpResult is moved into this call's list,
                                    // given the new connections and removed from _tmpResult.
                                    for (var linkRow = row + addedRow; linkRow >= row && linkRow >= 0; linkRow--)
                                    {
                                        Func<LadderEntity, bool> isLinkOnLeft = ld => ld.Row == linkRow && ld.Column == upperColumn - 1 && ld.ElementType == ProgramElementTypes.Link;
                                        Func<LadderEntity, bool> isOnLeft = ld => ld.Row == linkRow && ld.Column == upperColumn - 1;
                                        Func<LadderEntity, bool> isNotNullOnLeft = ld => ld.Row == linkRow && ld.Column == upperColumn - 1 && ld.ElementType != ProgramElementTypes.Null;
                                        Func<LadderEntity, bool> isAtPosition = ld => ld.Row == linkRow && ld.Column == upperColumn;
                                        Func<LadderEntity, bool> isNotNullAtPosition = ld => ld.Row == linkRow && ld.Column == upperColumn && ld.ElementType != ProgramElementTypes.Null;

                                        Connections branchConnections;
                                        if (linkRow == row + addedRow)
                                        {
                                            branchConnections = Connections.Up | Connections.Left;
                                        }
                                        else if (linkRow == row)
                                        {
                                            branchConnections = Connections.Down | Connections.Left | Connections.Right;
                                        }
                                        else if (ladderElements.Any(isLinkOnLeft) || _tmpResult.Any(isLinkOnLeft))
                                        {
                                            branchConnections = Connections.Up | Connections.Down | Connections.Left;
                                        }
                                        else if (!ladderElements.Any(isOnLeft) && !_tmpResult.Any(isOnLeft))
                                        {
                                            branchConnections = Connections.Up | Connections.Down;
                                        }
                                        else if (ladderElements.Any(isOnLeft))
                                        {
                                            branchConnections = ladderElements.First(isOnLeft).ElementType != ProgramElementTypes.Null || ladderElements.Any(isNotNullOnLeft)
                                                ? Connections.Up | Connections.Down | Connections.Left
                                                : Connections.Up | Connections.Down;
                                        }
                                        else
                                        {
                                            branchConnections = _tmpResult.First(isOnLeft).ElementType != ProgramElementTypes.Null || _tmpResult.Any(isNotNullOnLeft)
                                                ? Connections.Up | Connections.Down | Connections.Left
                                                : Connections.Up | Connections.Down;
                                        }

                                        if (!ladderElements.Any(isAtPosition))
                                        {
                                            if (!_tmpResult.Any(isAtPosition))
                                            {
                                                ladderElements.Add(CreateLadderEntity(linkRow, upperColumn, ProgramElementTypes.Link, string.Empty, branchConnections));
                                            }
                                            else
                                            {
                                                ladderElements.Add(_tmpResult.First(isAtPosition));
                                                ladderElements.Last().ChosenConnection = branchConnections;
                                                _tmpResult.RemoveAll(ld => isAtPosition(ld));
                                            }
                                        }
                                        else
                                        {
                                            var existingElement = ladderElements.First(isAtPosition);
                                            if (existingElement.ElementType == ProgramElementTypes.Null)
                                            {
                                                (ladderElements.FirstOrDefault(isNotNullAtPosition) ?? existingElement).ChosenConnection = branchConnections;
                                            }
                                            else
                                            {
                                                existingElement.ChosenConnection = branchConnections;
                                            }
                                        }
                                    }
                                }
                            }

                            // Later series elements continue after the branch width. A shorter
                            // branch was padded to the upper width, so in both cases this equals
                            // the wider of the two rows.
                            addedColumn = numberOfElementInDownstreamRow;
                        }
                        break;
                    // Treat the end of a block 
                    case ILInstructions.Operation:
                        // +1 reprents the future counter case of all the code
                        // MaxColumn represents the maximal column of the gabarit
                        var addToMaxColumnDone = 1;
                        // The output column follows the grid width, not the length of the logic.
                        // With _columnCount 11, column 0 and addedColumn 3, it is 1 * 10 + 3 / 11
                        // = 10 by integer division, and the operation element goes at column 9.
                        var matrixColumnsForCurrentLd = addToMaxColumnDone * (_columnCount - 1) + (column + addedColumn) / _columnCount;
                        // Logic that already reaches that column pushes the output past it.
                        // Example: _columnCount 11 and column + addedColumn 12 give 10 + 1 = 11,
                        // which is below 12, so the column becomes 13.
                        if (matrixColumnsForCurrentLd < column + addedColumn) // avoids the case with "Machine = RUN AND potentiel_pression > 5 OR RT100.Q AND system_keyword = my_keyword"
                        {
                            matrixColumnsForCurrentLd = column + addedColumn + 1;
                        }

                        // This placeholder sits at row 0, column 0, made as the assignment case makes it
                        // (with a name, which the overlap pass hands to the element factory). It stays in the returned list
                        // and is only one entry, because Distinct runs at the end. Because it
                        // comes first, the later Last() searches never land on it unless nothing
                        // else matches.
                        ladderElements.Insert(0, CreateLadderEntity(0, 0, ProgramElementTypes.Null, string.Empty, Connections.None, ConversionFlag.None));

                        var shiftToBeDone = 0;
                        // The placeholder at index 0 is Null, not Link, so this Last search always
                        // finds an element, even on a list that was empty or held only links.
                        var lastOperationElementType = ladderElements.Last(ld => ld.ElementType != ProgramElementTypes.Link).ElementType;

                        switch (lastOperationElementType)
                        {
                            case ProgramElementTypes.NormallyOpenContact:
                            case ProgramElementTypes.NormallyClosedContact:
                            case ProgramElementTypes.RisingEdgeContact:
                            case ProgramElementTypes.FallingEdgeContact:
                            case ProgramElementTypes.NormallyOpenBitContact:
                            case ProgramElementTypes.NormallyClosedBitContact:
                            case ProgramElementTypes.NormallyOpenSystemContact:
                            case ProgramElementTypes.NormallyClosedSystemContact:
                            case ProgramElementTypes.FunctionBlockOutput:
                            case ProgramElementTypes.FunctionBlockNegatedOutput:
                            case ProgramElementTypes.UserFunctionBlock:
                            case ProgramElementTypes.EndIf:
                            case ProgramElementTypes.EndElse:
                            case ProgramElementTypes.EndFor:
                            case ProgramElementTypes.UserFunction:
                                // For contact, function block, user function and end-of-block
                                // elements, a link precedes the output in column
                                // matrixColumnsForCurrentLd - 2. If the deepest cell in that
                                // column is not a link, shiftToBeDone becomes 1 and the link, the
                                // output and the overflow check all move one column right.
                                var lowestInLinkColumn = ladderElements
                                    .Where(ld => ld.Column == matrixColumnsForCurrentLd - 2)
                                    .OrderByDescending(ld => ld.Row)
                                    .FirstOrDefault();
                                if (lowestInLinkColumn != null && lowestInLinkColumn.ElementType != ProgramElementTypes.Link)
                                {
                                    shiftToBeDone = 1;
                                }

                                // Avoids the addition of the same element to the LdList
                                if (!ladderElements.Any(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 2 + shiftToBeDone))
                                {
                                    // The row is wired from its logic to the link before the output (which takes the left link), as the ST case wires it;
                                    // the link joins up only below the top row, where the vertical link below is drawn.
                                    for (var linkColumn = matrixColumnsForCurrentLd - 3 + shiftToBeDone; !ladderElements.Any(ld => ld.Row == row && ld.Column == linkColumn) && linkColumn >= column; linkColumn--)
                                    {
                                        ladderElements.Add(CreateLadderEntity(row, linkColumn, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                    }
                                    // The Id-flagged link right before the output. It gets Up only
                                    // below the top row, where the following loop draws the
                                    // vertical links that join it to the cells above.
                                    ladderElements.Add(CreateLadderEntity(row, matrixColumnsForCurrentLd - 2 + shiftToBeDone, ProgramElementTypes.Link, string.Empty, (row > 0 ? Connections.Up : Connections.None) | Connections.Left | Connections.Right, ConversionFlag.Id));
                                }
                                else
                                {
                                    // If the cell is already used on this row, the last element
                                    // there gains Right so that it feeds the output.
                                    ladderElements.Last(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 2 + shiftToBeDone).ChosenConnection |= Connections.Right;
                                }

                                // Draws Id-flagged vertical links above this row in the output's
                                // link column until it meets a used cell or passes row 0, joining
                                // this row to the nearest cell above it in that column.
                                for (var j = row - 1; !ladderElements.Any(ld => ld.Row == j && ld.Column == matrixColumnsForCurrentLd - 2 + shiftToBeDone) && j >= 0; j--)
                                {
                                    ladderElements.Add(CreateLadderEntity(j, matrixColumnsForCurrentLd - 2 + shiftToBeDone, ProgramElementTypes.Link, string.Empty, Connections.Up | Connections.Down, ConversionFlag.Id));
                                }
                                break;

                            case ProgramElementTypes.OperationBlock:
                                // After an operation block, the link before the output stays
                                // unshifted at matrixColumnsForCurrentLd - 2 with Up | Right, and
                                // the same upward vertical links follow.
                                if (!ladderElements.Any(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 2))
                                {
                                    ladderElements.Add(CreateLadderEntity(row, matrixColumnsForCurrentLd - 2, ProgramElementTypes.Link, string.Empty, Connections.Up | Connections.Right, ConversionFlag.Id));
                                }
                                else
                                {
                                    ladderElements.Last(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 2).ChosenConnection |= Connections.Right;
                                }

                                for (var j = row - 1; !ladderElements.Any(ld => ld.Row == j && ld.Column == matrixColumnsForCurrentLd - 2) && j >= 0; j--)
                                {
                                    ladderElements.Add(CreateLadderEntity(j, matrixColumnsForCurrentLd - 2, ProgramElementTypes.Link, string.Empty, Connections.Up | Connections.Down, ConversionFlag.Id));
                                }
                                break;

                            default:
                                // Any other last element only gets a horizontal run of links from
                                // the output's left neighbour back toward column, stopping at the
                                // first used cell, with no vertical joint.
                                for (var linkColumn = matrixColumnsForCurrentLd - 2; !ladderElements.Any(ld => ld.Row == row && ld.Column == linkColumn) && linkColumn >= column; linkColumn--)
                                {
                                    ladderElements.Add(CreateLadderEntity(row, linkColumn, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                }
                                break;
                        }

                        // The output cell must be free on this row and nothing may lie to its
                        // right on any row. Otherwise a LadderLogicTooLong warning is added, only
                        // while _errors is still empty, and NeedExtraColumn is set; the output is
                        // placed either way.
                        if (ladderElements.Any(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 1 + shiftToBeDone) ||
                            ladderElements.Any(ld => ld.Column > matrixColumnsForCurrentLd - 1 + shiftToBeDone))
                        {
                            if (!_errors.Any())
                            {
                                _errors.Add(new DebugMessageViewModelBase(
                                    string.Format(
                                        CultureInfo.CurrentCulture,
                                        LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong),
                                        -1,
                                        MessageLevel.Warning,
                                        MessageSource.Conversion,
                                        false,
                                        true,
                                        false));
                                _conversionResult.NeedExtraColumn = true;
                            }
                        }
                        // The operation element sits one column left of the coil column used by
                        // the assignment case, plus any shift.
                        ladderElements.Add(CreateLadderEntity(row, matrixColumnsForCurrentLd - 1 + shiftToBeDone, GetElementType(instruction), instruction.Operand, Connections.Left | Connections.Right));

                        // On the row of the current stack entry, links fill the empty cells from
                        // the output's left neighbour back to column, so the stack branch reaches
                        // the output.
                        if (_stackInstructions.Any() && row == _stackInstructions.First().StackRow)
                        {
                            for (var j = matrixColumnsForCurrentLd - 2 + shiftToBeDone; !ladderElements.Any(ld => ld.Row == row && ld.Column == j) && j >= column; --j)
                            {
                                ladderElements.Add(CreateLadderEntity(row, j, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                            }
                        }

                        // An entry whose MPP has already been handled is discarded once its output
                        // is written; open entries stay for later MRD or MPP.
                        if (_stackInstructions.Any() && _stackInstructions.First().MppReached)
                        {
                            _stackInstructions.RemoveAt(0);
                        }

                        // Each output ends its row, so the next instruction starts on the
                        // following row.
                        row++;
                        break;
                    // Treatment of = instruction
                    case ILInstructions.Assignement:
                        // +1 reprents the future counter case of all the code
                        // MaxColumn represents the maximal column of the gabarit
                        addToMaxColumnDone = 1;
                        // Same output-column rule as the Operation case, but the coil itself goes
                        // at matrixColumnsForCurrentLd, one column right of an operation element.
                        matrixColumnsForCurrentLd = addToMaxColumnDone * (_columnCount - 1) + (column + addedColumn) / _columnCount;
                        if (matrixColumnsForCurrentLd < column + addedColumn) // avoids the case with "Machine = RUN AND potentiel_pression > 5 OR RT100.Q AND system_keyword = my_keyword"
                        {
                            matrixColumnsForCurrentLd = column + addedColumn + 1;
                        }

                        // Adding an element at the top of the ld list to have the dot at the top of the correct atom
                        ladderElements.Insert(0, CreateLadderEntity(0, 0, ProgramElementTypes.Null, string.Empty, Connections.None, ConversionFlag.None));
                        // Each branch of the following switch removes the placeholder again with
                        // RemoveAt(0); it is there only so that this Last search always finds a
                        // non-link element.
                        var lastElementType = ladderElements.Last(ld => ld.ElementType != ProgramElementTypes.Link).ElementType;

                        switch (lastElementType)
                        {
                            case ProgramElementTypes.NormallyOpenContact:
                            case ProgramElementTypes.NormallyClosedContact:
                            case ProgramElementTypes.RisingEdgeContact:
                            case ProgramElementTypes.FallingEdgeContact:
                            case ProgramElementTypes.NormallyOpenBitContact:
                            case ProgramElementTypes.NormallyClosedBitContact:
                            case ProgramElementTypes.NormallyOpenSystemContact:
                            case ProgramElementTypes.NormallyClosedSystemContact:
                            case ProgramElementTypes.FunctionBlockOutput:
                            case ProgramElementTypes.FunctionBlockNegatedOutput:
                            case ProgramElementTypes.UserFunctionBlock:
                            case ProgramElementTypes.UserFunction:
                            case ProgramElementTypes.Coil:
                            case ProgramElementTypes.NegatedCoil:
                            case ProgramElementTypes.SetCoil:
                            case ProgramElementTypes.ResetCoil:
                                ladderElements.RemoveAt(0);
                                // The cell in column matrixColumnsForCurrentLd - 1 feeds the coil.
                                // It is created only when free; otherwise the element there, or
                                // the non-Null element sharing a Null filler's cell, gains Right.
                                if (!ladderElements.Any(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 1))
                                {
                                    // The row is wired from its logic to the link before the coil, as the other cases wire it; a coil
                                    // after a coil gets only the editor's vertical wire, joined up to the link before the coil above.
                                    var afterCoil = ProgramElementTypeHelper.IsAction(lastElementType);
                                    for (var linkColumn = matrixColumnsForCurrentLd - 2; !afterCoil && !ladderElements.Any(ld => ld.Row == row && ld.Column == linkColumn) && linkColumn >= column; linkColumn--)
                                    {
                                        ladderElements.Add(CreateLadderEntity(row, linkColumn, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                    }
                                    ladderElements.Add(CreateLadderEntity(row, matrixColumnsForCurrentLd - 1, afterCoil ? ProgramElementTypes.VerticalConnector : ProgramElementTypes.Link, string.Empty, afterCoil ? Connections.Up | Connections.Right : Connections.Left | Connections.Right, ConversionFlag.Id));
                                }
                                else if (ladderElements.First(ld1 => ld1.Row == row && ld1.Column == matrixColumnsForCurrentLd - 1).ElementType == ProgramElementTypes.Null)
                                {
                                    ladderElements.First(ld1 => ld1.Row == row && ld1.Column == matrixColumnsForCurrentLd - 1 && ld1.ElementType != ProgramElementTypes.Null).ChosenConnection += (int)Connections.Right;
                                }
                                else
                                {
                                    ladderElements.First(ld1 => ld1.Row == row && ld1.Column == matrixColumnsForCurrentLd - 1).ChosenConnection |= Connections.Right;
                                }
                                break;

                            case ProgramElementTypes.OperationBlock:
                                // After an operation block, the cell left of the coil must be
                                // free; if it is taken, the overlong-logic warning is added
                                // instead, again only while _errors is empty.
                                ladderElements.RemoveAt(0);
                                if (!ladderElements.Any(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 1))
                                {
                                    ladderElements.Add(CreateLadderEntity(row, matrixColumnsForCurrentLd - 1, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right, ConversionFlag.Id));
                                }
                                else if (!_errors.Any())
                                {
                                    _errors.Add(new DebugMessageViewModelBase(
                                        string.Format(
                                            CultureInfo.CurrentCulture,
                                            LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong),
                                            -1,
                                            MessageLevel.Warning,
                                            MessageSource.Conversion,
                                            false,
                                            true,
                                            false));
                                    _conversionResult.NeedExtraColumn = true;
                                }

                                // The cell two columns before the coil joins the link in front of
                                // the coil. An empty cell gets a new Up | Right link, otherwise
                                // the last element there gains Right, skipping a Null filler; a
                                // cell holding only a filler is left unchanged.
                                var previousLdElements = ladderElements.Where(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 2);

                                if (!previousLdElements.Any())
                                {
                                    ladderElements.Add(CreateLadderEntity(row, matrixColumnsForCurrentLd - 2, ProgramElementTypes.Link, string.Empty, Connections.Up | Connections.Right, ConversionFlag.Id));
                                }
                                else
                                {
                                    var previousLdValue = previousLdElements.Last();
                                    if (previousLdValue.ElementType != ProgramElementTypes.Null)
                                    {
                                        previousLdValue.ChosenConnection |= Connections.Right;
                                    }
                                    else
                                    {
                                        var previousNotNullValue = ladderElements.LastOrDefault(ld => ld.Row == row && ld.Column == matrixColumnsForCurrentLd - 2 && ld.ElementType != ProgramElementTypes.Null);
                                        if (previousNotNullValue != null)
                                        {
                                            previousNotNullValue.ChosenConnection |= Connections.Right;
                                        }
                                    }
                                }
                                break;

                            default:
                                // For any other last element, the placeholder is removed and links
                                // run from the coil's left neighbour back toward column, stopping
                                // at the first used cell.
                                ladderElements.RemoveAt(0);
                                for (var linkColumn = matrixColumnsForCurrentLd - 1; !ladderElements.Any(ld => ld.Row == row && ld.Column == linkColumn) && linkColumn >= column; linkColumn--)
                                {
                                    ladderElements.Add(CreateLadderEntity(row, linkColumn, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                }
                                break;
                        }

                        // The coil is created with no connections and ConversionFlag.None, unlike
                        // series elements, which get Left | Right.
                        var currentLdValue = CreateLadderEntity(row, matrixColumnsForCurrentLd, GetElementType(instruction), instruction.Operand, Connections.None, ConversionFlag.None);
                        ladderElements.Add(currentLdValue);

                        // As in the Operation case, the row of the current stack entry is filled
                        // with links up to the cell before the coil.
                        if (_stackInstructions.Any() && row == _stackInstructions.First().StackRow)
                        {
                            for (var j = matrixColumnsForCurrentLd - 1; !ladderElements.Any(ld => ld.Row == row && ld.Column == j) && j >= column; --j)
                            {
                                ladderElements.Add(CreateLadderEntity(row, j, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                            }
                        }

                        if (_stackInstructions.Any() && _stackInstructions.First().MppReached)
                        {
                            _stackInstructions.RemoveAt(0);
                        }

                        row++;
                        break;
                    // Stacking management
                    case ILInstructions.Stack:
                        // MPS opens a branch point right after the rightmost cell of the current
                        // row, and MRD and MPP later start new rows from it. Entries are inserted
                        // at index 0, so First() is the most recently opened entry.
                        if (instruction.Operator == "MPS")
                        {
                            // An entry whose MPP was already handled is popped first, so the new
                            // branch point is not confused with it.
                            if (_stackInstructions.Any() && _stackInstructions.First().MppReached)
                            {
                                _stackInstructions.RemoveAt(0);
                            }

                            // Example: cells on row 0 at columns 0 and 1 give colMax 1, so column
                            // and StackColumn become 2. With no cell on the row yet, a link is
                            // placed at column so the branch point has a cell to attach to, and
                            // colMax stays at column.
                            var colMax = column;
                            if (ladderElements.Any(ld => ld.Row == row))
                            {
                                colMax = ladderElements.Where(ld => ld.Row == row).Max(ld => ld.Column);
                            }
                            else
                            {
                                ladderElements.Add(CreateLadderEntity(row, colMax, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                            }

                            // Following series elements start at the branch point with a fresh
                            // offset.
                            column = colMax + 1;
                            addedColumn = 0;

                            _stackInstructions.Insert(0, new StackHelper() { StackColumn = colMax + 1, StackRow = row, MppReached = false });

                            addedRow = 0;
                        }
                        else if (instruction.Operator == "MRD" || instruction.Operator == "MPP")
                        {
                            // MRD or MPP with no open stack entry changes nothing.
                            if (_stackInstructions.Any())
                            {
                                int newRow;
                                if (ladderElements.Any())
                                {
                                    // The new row is one below the deepest cell at or right of
                                    // StackColumn, so the new branch clears all earlier branches
                                    // of this stack. Example: StackColumn 2 with cells there on
                                    // rows 0 and 1 gives row 2.
                                    if (ladderElements.Any(ld => ld.Column >= _stackInstructions.First().StackColumn))
                                    {
                                        newRow = ladderElements.Where(ld => ld.Column >= _stackInstructions.First().StackColumn).Max(ld => ld.Row) + 1;
                                    }
                                    else if (isInputBlock)
                                    {
                                        // In an input block with nothing yet at or right of the
                                        // stack column, the branch goes right under the stack row,
                                        // but never above rowToConnectInputBlock.
                                        newRow = _stackInstructions.First().StackRow + 1;

                                        if (newRow < rowToConnectInputBlock)
                                        {
                                            newRow = rowToConnectInputBlock;
                                        }
                                    }
                                    else
                                    {
                                        newRow = row;
                                    }
                                }
                                else
                                {
                                    // When this call has no cells of its own yet, the same search
                                    // runs on _tmpResult, the cells parked by enclosing calls.
                                    if (_tmpResult.Any(ld => ld.Column >= _stackInstructions.First().StackColumn))
                                    {
                                        newRow = _tmpResult.Where(ld => ld.Column >= _stackInstructions.First().StackColumn).Max(ld => ld.Row) + 1;
                                    }
                                    else if (isInputBlock)
                                    {
                                        newRow = _stackInstructions.First().StackRow + 1;

                                        if (newRow < rowToConnectInputBlock)
                                        {
                                            newRow = rowToConnectInputBlock;
                                        }
                                    }
                                    else
                                    {
                                        newRow = row;
                                    }
                                }

                                // Outside input blocks, row only moves down. Inside one, row is
                                // set to newRow when that is at least rowToConnectInputBlock, and
                                // otherwise raised to StackRow + 1 when newRow is below it.
                                if (newRow > row)
                                {
                                    row = newRow;
                                }
                                else if (newRow >= rowToConnectInputBlock && isInputBlock)
                                {
                                    row = newRow;
                                }
                                else if (isInputBlock && newRow < _stackInstructions.First().StackRow + 1)
                                {
                                    row = _stackInstructions.First().StackRow + 1;
                                }

                                // The new branch starts at the stack column. The latest cell in
                                // that column, or the non-Null element sharing a filler's cell,
                                // gains Right if it lacks it.
                                column = _stackInstructions.First().StackColumn;

                                if (ladderElements.Any(ld => ld.Column == column))
                                {
                                    if (ladderElements.Last(ld => ld.Column == column).ElementType == ProgramElementTypes.Null)
                                    {
                                        if (ladderElements.Any(ld => ld.Column == column && ld.ElementType != ProgramElementTypes.Null))
                                        {
                                            if ((ladderElements.Last(ld => ld.Column == column && ld.ElementType != ProgramElementTypes.Null).ChosenConnection & Connections.Right) != Connections.Right)
                                            {
                                                ladderElements.Last(ld => ld.Column == column && ld.ElementType != ProgramElementTypes.Null).ChosenConnection |= Connections.Right;
                                            }
                                        }
                                    }
                                    else if ((ladderElements.Last(ld => ld.Column == column).ChosenConnection & Connections.Right) != Connections.Right)
                                    {
                                        ladderElements.Last(ld => ld.Column == column).ChosenConnection |= Connections.Right;
                                    }
                                }

                                addedColumn = 0;
                                addedRow = 0;

                                // Draws the vertical rail in column StackColumn - 1 from just
                                // below the stack row down to the new row: Up | Down in between
                                // and Up | Right at the bottom, plus Left when a cell already
                                // occupies the bottom. Example: StackRow 0 and row 2 give Up |
                                // Down at row 1 and Up | Right at row 2.
                                for (var j = _stackInstructions.First().StackRow + 1; j <= row; ++j)
                                {
                                    Func<LadderEntity, bool> isAtStackLink = ld => ld.Row == j && ld.Column == column - 1;
                                    Func<LadderEntity, bool> isNotNullAtStackLink = ld => ld.Row == j && ld.Column == column - 1 && ld.ElementType != ProgramElementTypes.Null;

                                    var hasExistingElement = false;
                                    Connections stackLinkConnections;
                                    if (j == row)
                                    {
                                        if (ladderElements.Any(isAtStackLink) || _tmpResult.Any(isAtStackLink))
                                        {
                                            hasExistingElement = true;
                                            stackLinkConnections = Connections.Up | Connections.Left | Connections.Right;
                                        }
                                        else
                                        {
                                            stackLinkConnections = Connections.Up | Connections.Right;
                                        }
                                    }
                                    else
                                    {
                                        stackLinkConnections = Connections.Up | Connections.Down;
                                    }

                                    // An existing Link in a rail cell only gains Up; a non-link
                                    // element at the bottom gains Up and Right, found here or in
                                    // _tmpResult and skipping a Null filler.
                                    var existingLinks = ladderElements.Where(ld => ld.Row == j && ld.Column == column - 1 && ld.ElementType == ProgramElementTypes.Link);
                                    if (existingLinks.Any())
                                    {
                                        if ((existingLinks.First().ChosenConnection & Connections.Up) != Connections.Up)
                                        {
                                            existingLinks.First().ChosenConnection |= Connections.Up;
                                        }
                                    }
                                    else if (!hasExistingElement)
                                    {
                                        ladderElements.Add(CreateLadderEntity(j, column - 1, ProgramElementTypes.Link, string.Empty, stackLinkConnections));
                                    }
                                    else
                                    {
                                        var existingElement = ladderElements.FirstOrDefault(isAtStackLink);
                                        if (existingElement == null)
                                        {
                                            existingElement = _tmpResult.FirstOrDefault(isAtStackLink);
                                            if (existingElement != null && existingElement.ElementType == ProgramElementTypes.Null)
                                            {
                                                existingElement = _tmpResult.FirstOrDefault(isNotNullAtStackLink);
                                            }
                                        }
                                        else if (existingElement.ElementType == ProgramElementTypes.Null)
                                        {
                                            existingElement = ladderElements.FirstOrDefault(isNotNullAtStackLink);
                                        }

                                        if (existingElement != null)
                                        {
                                            existingElement.ChosenConnection |= Connections.Up;
                                            existingElement.ChosenConnection |= Connections.Right;
                                        }
                                    }
                                }

                                // An input block made of a lone MRD or MPP still gets one link
                                // cell at the start of its branch.
                                if (isInputBlock && instructionsList.Count() == 1)
                                {
                                    if (instructionsList.FirstOrDefault().Operator == "MPP" || instructionsList.FirstOrDefault().Operator == "MRD")
                                    {
                                        ladderElements.Add(CreateLadderEntity(row, column, ProgramElementTypes.Link, string.Empty, Connections.Left | Connections.Right));
                                    }
                                }

                                // A Null placeholder at (0, 0) is appended here as well.
                                ladderElements.Add(CreateLadderEntity(0, 0, ProgramElementTypes.Null, string.Empty, Connections.None, ConversionFlag.None));

                                // StackRow moves to the branch just opened, so the next MRD or MPP
                                // draws its rail only from here down, and the stack-row fills in
                                // the output cases apply to this row.
                                _stackInstructions.First().StackRow = row;
                                if (instruction.Operator == "MPP")
                                {
                                    _stackInstructions.First().MppReached = true;
                                    // After MPP, column returns to 0 and addedColumn takes the
                                    // stack column, so following elements still land at
                                    // StackColumn, while an OR now tests column 0 and draws no
                                    // joining cell.
                                    addedColumn = column;
                                    column = 0;
                                }
                            }
                        }
                        break;
                }
            }

            // Duplicates are removed using the default equality of LadderEntity before the list is
            // returned; LINQ's Distinct keeps the order in which elements first appear.
            return ladderElements.Distinct().ToList();
        }
    }
}
