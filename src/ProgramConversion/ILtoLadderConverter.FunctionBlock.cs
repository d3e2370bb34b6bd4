/*
 * Lays out one IL function block as ladder grid entities: each input's logic goes to the left of
 * the block, the block sits at a computed column on row 0, and each output's logic goes to its
 * right. Inputs are placed top-down, then wired to their pin rows in reverse with horizontal links
 * and vertical bends in margin columns, and that wiring fixes the block's column. Outputs are
 * placed next, then realigned bottom-up so that any output starting below its pin climbs to it
 * through a margin column. The code reads and changes converter state in _functionBlock,
 * _tmpResult, _stackInstructions, _errors and _conversionResult, and checks the result against
 * _columnCount. Layout overflow adds at most one too-long error while the error list is empty, and
 * records the columns needed in _conversionResult.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    #region ILtoLadderConverter
    public partial class ILtoLadderConverter
    {
        #region Private methods
        /// <summary>
        /// Returns every entity for the current _functionBlock: wired inputs first, from the bottom
        /// input up, then the block itself, then outputs in output order. parenthesisArray is
        /// passed unchanged to TreatArrayOfStrings for each input and output. If no input yields
        /// any entity, the list returned is empty and the outputs are never laid out.
        /// </summary>
        private List<LadderEntity> TreatFunctionBlock(string[] parenthesisArray)
        {
            // Holds the first-pass input entities, which serve only to compute the block column.
            // The list is then replaced and rebuilt from the wired input programs, the block and
            // the outputs.
            var res = new List<LadderEntity>();
            // One list per output, in output order. Empty lists are kept as well, so the position
            // in the list still matches the output's pin row during the reversed passes.
            var rightContacts = new List<List<LadderEntity>>();
            // Starts at -1 so that the first input's index, 0, always replaces it. After that it
            // holds the next free row below everything already placed.
            var rowToStartInput = -1;
            // Next free row for output layout. It is raised to each output's pin index and moved
            // below the rows each output used.
            var rowToStartOutput = 0;
            // Reused in three phases, with a reset between them. It first counts inputs that need
            // their own margin column, then counts bend columns taken while wiring inputs, then
            // counts the margin columns taken by outputs that start below their pin.
            var rightMarginCounter = 0;
            // Counts inputs during the first pass. Reduced by one, it becomes the last input
            // index. In the reversed wiring loop it equals the pin row of the input being wired.
            var currentRow = 0;
            // Counts outputs, then is reduced to the last output index. During the reversed
            // realignment loop it equals the pin row of the output being processed.
            var nbOfOutputs = 0;
            // True when the previous input started below its pin row. Two such inputs in a row
            // then do not both claim the same free space upstream.
            bool spaceOnTheLeft = false;
            TreatFunctionBlockInputsStacking();

            foreach (var input in _functionBlock.Inputs)
            {
                // Incremented for every input, empty or not, so after the loop it equals the
                // number of inputs.
                currentRow++;
                // Key position of this input, which is also the block row of its pin. For example,
                // the third key gives pin row 2.
                var indexCurrentInput = _functionBlock.Inputs.Keys.ToList().IndexOf(input.Key);

                // An input starts at the later of its own pin row and the first row below earlier
                // inputs. For example, if input 1 follows an input 0 that used rows 0 to 2, it
                // starts at row 3.
                if (rowToStartInput < indexCurrentInput)
                {
                    rowToStartInput = indexCurrentInput;
                }

                // Input logic is laid out from column 0 at the chosen start row. The input's
                // operations first pass through TreatStackingWithoutStackInstructions, and the pin
                // index goes in as the last argument.
                List<LadderEntity> inputResult = TreatArrayOfStrings(parenthesisArray,
                                                                     TreatStackingWithoutStackInstructions(input.Value.OperationList),
                                                                     0,
                                                                     rowToStartInput,
                                                                     true,
                                                                     indexCurrentInput);

                // When this input's operations include an operator containing "MPP" and the first
                // pending stack instruction has MppReached set, that entry is dropped. Later
                // inputs then start from the next entry.
                if (input.Value.OperationList.Any(il => il.Operator.Contains("MPP")) && _stackInstructions.Any() && _stackInstructions.First().MppReached)
                {
                    _stackInstructions.RemoveAt(0);
                }

                // Only real elements count here. Right rails, right horizontal and vertical rails,
                // and None placeholders are ignored, so an input made only of rail pieces takes
                // the else branch.
                if (inputResult.Any(ld => ld.ElementType != ProgramElementTypes.RightVerticalPowerRail && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail && ld.ElementType != ProgramElementTypes.RightPowerRail && ld.ElementType != ProgramElementTypes.None))
                {
                    // The topmost real element sits below the pin row, so the rung cannot reach
                    // its pin on a straight line. It needs a vertical rail rising to the pin,
                    // which NeedMargin records.
                    if (inputResult.Where(ld => ld.ElementType != ProgramElementTypes.RightVerticalPowerRail && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail && ld.ElementType != ProgramElementTypes.RightPowerRail && ld.ElementType != ProgramElementTypes.None).Min(ld => ld.Row) > indexCurrentInput)
                    {
                        input.Value.NeedMargin = true;
                        // Whether an existing column can hold the vertical rail is only checked
                        // when earlier content exists in _tmpResult. _tmpResult accumulates every
                        // input placed so far.
                        if (_tmpResult.Any(ld => ld.ElementType != ProgramElementTypes.RightPowerRail && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail && ld.ElementType != ProgramElementTypes.None))
                        {
                            var treatmentOk = true;
                            // Despite its name, this is the rightmost column of this input's real
                            // elements. Every earlier row crossed by the rising rail must stay
                            // left of it.
                            var columnMin = inputResult.Where(ld => ld.ElementType != ProgramElementTypes.RightPowerRail && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail && ld.ElementType != ProgramElementTypes.None).Max(ld => ld.Column);

                            // Checks each row from just above the start row down to the pin row,
                            // and stops at the first conflict. With pin 1 and start row 4, rows 3,
                            // 2 and 1 are checked, and an earlier element at or right of columnMin
                            // on any of them rules the space out.
                            for (var i = rowToStartInput - 1; i >= indexCurrentInput && treatmentOk != false; i--)
                            {
                                if (_tmpResult.Where(ld => ld.Row == i).Max(ld => ld.Column) >= columnMin)
                                {
                                    treatmentOk = false;
                                }
                            }

                            if (treatmentOk)
                            {
                                // Marks that the rail can rise right of this input's logic without
                                // pushing the block one more column to the right.
                                input.Value.HasSpaceUpstream = true;

                                // If earlier content reaches at least as far right as this input
                                // and the previous input also needed a margin, the space is
                                // withdrawn. The two inputs then do not rely on the same column.
                                if (_tmpResult.Max(ld => ld.Column) >= inputResult.Where(ld => ld.ElementType != ProgramElementTypes.RightPowerRail && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail && ld.ElementType != ProgramElementTypes.None).Max(ld => ld.Column))
                                {
                                    if (spaceOnTheLeft)
                                    {
                                        input.Value.HasSpaceUpstream = false;
                                    }
                                }
                            }
                        }
                        // Remembered for the next input's check at the withdrawal step above.
                        spaceOnTheLeft = true;
                    }
                    else
                    {
                        // This input reaches its pin row directly, so the next input does not
                        // inherit a margin claim.
                        spaceOnTheLeft = false;
                    }

                    // The next input starts below this input's lowest row, or below earlier
                    // content if that reaches lower. This keeps the inputs from overlapping.
                    rowToStartInput = inputResult.Max(ld => ld.Row) + 1;
                    
                    if (_tmpResult.Any())
                    {
                        var maxRow = _tmpResult.Max(ld => ld.Row) + 1;

                        if (maxRow > rowToStartInput)
                        {
                            rowToStartInput = _tmpResult.Max(ld => ld.Row) + 1;
                        }
                    }
                }
                else
                {
                    // An input with no real elements breaks any run of margin-needing inputs.
                    spaceOnTheLeft = false;
                }

                // Stored on the input for the wiring pass, and appended to both res and the shared
                // _tmpResult. Later inputs test their free space against _tmpResult.
                input.Value.LadderProgram = inputResult;
                res.AddRange(inputResult);
                _tmpResult.AddRange(inputResult);
            }

            // Each input that needs a bend but has no free column upstream pushes the block one
            // more column to the right.
            if (res.Any())
            {
                foreach (var input in _functionBlock.Inputs)
                {
                    if (input.Value.NeedMargin && !input.Value.HasSpaceUpstream)
                    {
                        rightMarginCounter++;
                    }
                }
            }

            // currentRow now equals the last input index, which is the first pin row handled by
            // the reversed loop.
            currentRow -= 1;

            if (res.Any())
            {
                // The block's program element supplies the type, name, Width and Height used for
                // placement and for the later overlap checks.
                var functionBlockElement = (LadderProgramElement)_functionBlock.LadderFunctionBlockProgramElement;
                // The block sits one column past the rightmost input element, plus one column for
                // each margin counted. For example, inputs reaching column 3 with one margin give
                // fbColumn 5.
                var fbColumn = res.Max(ld => ld.Column + 1) + rightMarginCounter;
                res = new List<LadderEntity>();
                rightMarginCounter = 0;

                // Inputs are wired from the bottom up. Each bend takes column fbColumn minus the
                // running counter, so the lowest bent input uses the column nearest the block and
                // higher ones move further left.
                foreach (var input in _functionBlock.Inputs.AsEnumerable().Reverse())
                {
                    if (input.Value.LadderProgram.Any())
                    {
                        int rightPowerRailRow;
                        // The row that connects to the block is the topmost row holding something
                        // other than a None placeholder or a horizontal link. If only those exist,
                        // the lowest row is used.
                        if (input.Value.LadderProgram.Any(ld => ld.ElementType != ProgramElementTypes.None && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail))
                        {
                            rightPowerRailRow = input.Value.LadderProgram.Where(ld => ld.ElementType != ProgramElementTypes.None && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail).Min(ld => ld.Row);
                        }
                        else
                        {
                            rightPowerRailRow = input.Value.LadderProgram.Max(ld => ld.Row);
                        }

                        // Rightmost column of this input, where the connecting links or the bend
                        // begin.
                        var rightPowerRailColumn = input.Value.LadderProgram.Max(ld => ld.Column);
                        var treatmentOk = true;
                        // The connecting row lies below the pin, so a bend is needed. The counter
                        // grows only when the next bend column is not left of the input's end.
                        // With fbColumn 6, counter 0 and the input ending at column 4, 5 is at
                        // least 4, so the counter becomes 1 and the bend goes at column 5.
                        if (rightPowerRailRow > currentRow)
                        {
                            treatmentOk = false;
                            if (fbColumn - (rightMarginCounter + 1) >= rightPowerRailColumn)
                            {
                                rightMarginCounter++;
                            }
                        }
                        if (treatmentOk)
                        {
                            // Straight case: links fill the connecting row from just after the
                            // input's end to the column before the block.
                            for (var j = rightPowerRailColumn + 1; j < fbColumn; j++)
                            {
                                //Horizontal power rail
                                input.Value.LadderProgram.Add(CreateLadderEntity(rightPowerRailRow, j, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.None));
                            }
                        }
                        else
                        {
                            var verticalOutlineCreated = false;
                            // Bend case: walks from the input's end to the bend column, filling
                            // empty cells of the connecting row with links. verticalOutlineCreated
                            // records whether any link was added.
                            for (var j = rightPowerRailColumn; j <= fbColumn - rightMarginCounter; j++)
                            {
                                if (!input.Value.LadderProgram.Any(ld => ld.Column == j && ld.Row == rightPowerRailRow))
                                {
                                    input.Value.LadderProgram.Add(CreateLadderEntity(rightPowerRailRow, j, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.None));
                                    verticalOutlineCreated = true;
                                }
                                // At the bend column, the corner element that turns the rung
                                // upward is chosen.
                                if (j == (fbColumn - rightMarginCounter))
                                {
                                    // When the last entity is a None placeholder, all None
                                    // placeholders are dropped from this input before the corner
                                    // is picked.
                                    if (input.Value.LadderProgram.Last().ElementType == ProgramElementTypes.None)
                                    {
                                        input.Value.LadderProgram.RemoveAll(ld => ld.ElementType == ProgramElementTypes.None);
                                    }
                                    if (input.Value.LadderProgram.Any())
                                    {
                                        // The corner candidate is the last entity in the top row
                                        // at the rightmost column.
                                        var maxCol = input.Value.LadderProgram.Max(ld => ld.Column);
                                        var minRow = input.Value.LadderProgram.Min(ld => ld.Row);

                                        if (input.Value.LadderProgram.LastOrDefault(ld => ld.Column == maxCol && ld.Row == minRow && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail) != null)
                                        {
                                            // If that cell holds a None placeholder right of a
                                            // CompareBlock, the corner moves one column left, onto
                                            // the compare block itself.
                                            var comparaisonShift = 0;

                                            if (input.Value.LadderProgram.Any(ld => ld.Column == maxCol && ld.Row == minRow && ld.ElementType == ProgramElementTypes.None))
                                            {
                                                if (input.Value.LadderProgram.Any(ld => ld.Column == maxCol - 1 && ld.Row == minRow && ld.ElementType == ProgramElementTypes.CompareBlock))
                                                {
                                                    comparaisonShift = 1;
                                                }
                                            }

                                            // The corner gains Top and Left and loses Right, so
                                            // the rung turns up into the vertical rail instead of
                                            // running on.
                                            input.Value.LadderProgram.Last(ld => ld.Column == maxCol - comparaisonShift && ld.Row == minRow).ChosenConnection |= Connections.Top;
                                            input.Value.LadderProgram.Last(ld => ld.Column == maxCol - comparaisonShift && ld.Row == minRow).ChosenConnection |= Connections.Left;
                                            input.Value.LadderProgram.Last(ld => ld.Column == maxCol - comparaisonShift && ld.Row == minRow).ChosenConnection &= ~Connections.Right;
                                        }
                                        else if (!verticalOutlineCreated && input.Value.LadderProgram.LastOrDefault(ld => ld.Column == rightPowerRailColumn && ld.Row == rightPowerRailRow && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail) != null)
                                        {
                                            // Used when no links were added and the input's own
                                            // last cell on the connecting row is a real element.
                                            // The same compare-block shift applies at the
                                            // connecting row.
                                            var comparaisonShift = 0;

                                            if (input.Value.LadderProgram.Any(ld => ld.Column == rightPowerRailColumn && ld.Row == rightPowerRailRow && ld.ElementType == ProgramElementTypes.None))
                                            {
                                                if (input.Value.LadderProgram.Any(ld => ld.Column == rightPowerRailColumn - 1 && ld.Row == rightPowerRailRow && ld.ElementType == ProgramElementTypes.CompareBlock))
                                                {
                                                    comparaisonShift = 1;
                                                }
                                            }

                                            input.Value.LadderProgram.Last(ld => ld.Column == rightPowerRailColumn - comparaisonShift && ld.Row == rightPowerRailRow).ChosenConnection |= Connections.Top;
                                            input.Value.LadderProgram.Last(ld => ld.Column == rightPowerRailColumn - comparaisonShift && ld.Row == rightPowerRailRow).ChosenConnection |= Connections.Left;
                                            input.Value.LadderProgram.Last(ld => ld.Column == rightPowerRailColumn - comparaisonShift && ld.Row == rightPowerRailRow).ChosenConnection &= ~Connections.Right;
                                        }
                                        else
                                        {
                                            // Fallback: the most recently added entity becomes the
                                            // corner, with Top and Left connections.
                                            input.Value.LadderProgram.Last().ChosenConnection = Connections.Top | Connections.Left;
                                        }
                                    }

                                    // Builds the vertical rail in bend column j, from the row
                                    // above the corner up to this input's pin row.
                                    for (var r = rightPowerRailRow - 1; r >= currentRow; r--)
                                    {
                                        var crossing = false;
                                        // A crossing exists when row r is another input's pin and
                                        // that input has an entity just right of the rail. The
                                        // segment then also connects Right. For example, if input
                                        // 2's program occupies row 2 at column j + 1, the segment
                                        // at row 2 links to it.
                                        if (r <= _functionBlock.Inputs.Count - 1)
                                        {
                                            if (_functionBlock.Inputs.ElementAt(r).Value.LadderProgram.Any(ld => ld.Row == r && ld.Column == j + 1))
                                            {
                                                crossing = true;
                                            }
                                        }

                                        if (crossing)
                                        {
                                            input.Value.LadderProgram.Add(CreateLadderEntity(r, j, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Top | Connections.Bottom | Connections.Right, ConversionFlag.None));
                                        }
                                        else
                                        {
                                            input.Value.LadderProgram.Add(CreateLadderEntity(r, j, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Top | Connections.Bottom, ConversionFlag.None));
                                        }

                                        // At the pin row, the top segment turns right, and links
                                        // run from the next column up to the block.
                                        if (r == currentRow)
                                        {
                                            input.Value.LadderProgram.Last().ChosenConnection = Connections.Bottom | Connections.Right;
                                            for (var k = j + 1; k < fbColumn; k++)
                                            {
                                                input.Value.LadderProgram.Add(CreateLadderEntity(r, k, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.None));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Appended for every input, so res ends up with the bottom input first.
                    res.AddRange(input.Value.LadderProgram);
                    // Decremented even for inputs with an empty program, so it stays equal to the
                    // pin row of the next input up.
                    currentRow--;
                }

                if (res.Any())
                {
                    // The block is placed on row 0 at fbColumn and spans Width columns, so output
                    // logic starts at fbColumn + Width.
                    res.Add(new LadderEntity
                    {
                        Column = fbColumn,
                        Row = 0,
                        ElementType = functionBlockElement.ElementType,
                        ElementName = functionBlockElement.ElementName,
                        Descriptor = _functionBlock.Descriptor
                    });
                    var outputColumn = fbColumn + functionBlockElement.Width;

                    foreach (var output in _functionBlock.Outputs)
                    {
                        nbOfOutputs++;
                        // Key position of the output, which is its pin row on the block.
                        var indexCurrentOutput = _functionBlock.Outputs.Keys.ToList().IndexOf(output.Key);

                        if (rowToStartOutput < indexCurrentOutput)
                        {
                            rowToStartOutput = indexCurrentOutput;
                        }

                        // Output logic is laid out from the first column right of the block, with
                        // the flag false and 0 as the last argument.
                        List<LadderEntity> outputResult = TreatArrayOfStrings(parenthesisArray,
                                                                              TreatStackingWithoutStackInstructions(output.Value.OperationList),
                                                                              outputColumn,
                                                                              rowToStartOutput,
                                                                              false,
                                                                              0);

                        if (outputResult.Any())
                        {
                            // maxColumnBeforeAction is the rightmost non-action element. Links
                            // count only when they have neither a Left nor a Right connection.
                            // columnBeforeActionElement is the leftmost action column.
                            var hasSpaceBeforeAction = false;
                            var maxColumnBeforeAction = 0;
                            var columnBeforeActionElement = 0;

                            if (outputResult.Any(ld => !ProgramElementTypeHelper.IsAction(ld.ElementType) && (ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail || (ld.ChosenConnection & (Connections.Left | Connections.Right)) == 0)))
                            {
                                maxColumnBeforeAction = outputResult.Where(ld => !ProgramElementTypeHelper.IsAction(ld.ElementType) && (ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail || (ld.ChosenConnection & (Connections.Left | Connections.Right)) == 0)).Max(ld => ld.Column);

                                if (outputResult.Any(ld => ProgramElementTypeHelper.IsAction(ld.ElementType)))
                                {
                                    columnBeforeActionElement = outputResult.Where(ld => ProgramElementTypeHelper.IsAction(ld.ElementType)).Min(ld => ld.Column);
                                }

                                if (outputResult.Any(ld => ld.ConversionFlag == ConversionFlag.MarginRight))
                                {
                                    // A MarginRight entity left of the first action takes that
                                    // action's place as the limit, one column after it.
                                    var minColumnMarginRight = outputResult.Where(ld => ld.ConversionFlag == ConversionFlag.MarginRight).Min(ld => ld.Column);
                                    if (minColumnMarginRight < columnBeforeActionElement)
                                    {
                                        columnBeforeActionElement = minColumnMarginRight + 1;
                                    }
                                }
                            }

                            // There is free space when at least one empty column separates the
                            // last non-action element from the action.
                            if (maxColumnBeforeAction + 1 < columnBeforeActionElement)
                            {
                                hasSpaceBeforeAction = true;
                            }

                            // A real element pressed against the block's right edge is pushed one
                            // column right. If there is free space before the action, the link
                            // just before the action is removed instead of moved, which absorbs
                            // the shift.
                            if (outputResult.Any(ld => ld.Column == outputColumn && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail))
                            {
                                var linkToRemove = new LadderEntity();
                                foreach (var entity in outputResult.Where(ld => !ProgramElementTypeHelper.IsAction(ld.ElementType)))
                                {
                                    if (hasSpaceBeforeAction && entity.Column == columnBeforeActionElement - 1 && entity.ElementType == ProgramElementTypes.RightHorizontalPowerRail && (entity.ChosenConnection & (Connections.Left | Connections.Right)) != 0)
                                    {
                                        linkToRemove = entity;
                                    }
                                    else
                                    {
                                        entity.Column += 1;
                                    }
                                }

                                // The link is removed only when one was chosen. Otherwise
                                // linkToRemove is still the fresh entity created above.
                                if (linkToRemove.ElementType != ProgramElementTypes.None)
                                {
                                    outputResult.Remove(linkToRemove);
                                }

                                // The new link fills the freed cell at the block edge. It is
                                // inserted at the front, which later steps read through
                                // output.First().
                                outputResult.Insert(0, CreateLadderEntity(rowToStartOutput, outputColumn, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.None));
                            }
                        }

                        // Outputs with content move the next start row below them. Empty outputs
                        // are still added, to keep positions aligned.
                        if (outputResult.Any())
                        {
                            rowToStartOutput = outputResult.Max(ld => ld.Row) + 1;
                            rightContacts.Add(outputResult);
                        }
                        else
                        {
                            rightContacts.Add(outputResult);
                        }
                    }

                    // Now the last output index, the pin row of the first output handled in
                    // reverse.
                    nbOfOutputs--;
                    rightMarginCounter = 0;
                    // Outputs are processed from the bottom up in the next passes, and the order
                    // is restored afterwards.
                    rightContacts.Reverse();
                    var previousOutputAligned = true;
                    var columnBeforeConnection = -1;
                    var rowBeforeConnection = -1;
                    // Starts at 30 and ends as the smallest first column of real elements across
                    // all outputs.
                    var minColumn = 30;
                    foreach (var output in rightContacts)
                    {
                        if (output.Any(ld => !(ld.ElementType == ProgramElementTypes.None)))
                        {
                            var minColumnTemp = output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Column);
                            if (minColumnTemp < minColumn)
                            {
                                minColumn = minColumnTemp;
                            }
                        }
                    }

                    // First column right of the block. Output content left of it would overlap the
                    // block.
                    var rightColumnIndex = fbColumn + functionBlockElement.Width;

                    // Overlapping outputs are pushed right one column per step, for at most as
                    // many steps as the overlap and as the free columns before the action.
                    if (minColumn < rightColumnIndex)
                    {
                        foreach (var output in rightContacts)
                        {
                            if (output.Any(ld => !(ld.ElementType == ProgramElementTypes.None)))
                            {
                                var tempMinColumn = output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Column);
                                if (tempMinColumn < rightColumnIndex)
                                {
                                    var maxColumnFB = 0;
                                    var columnBeforeActionElement = 0;
                                    var marginRightBeforeAction = false;

                                    if (output.Any(ld => !ProgramElementTypeHelper.IsAction(ld.ElementType) && (ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail || (ld.ChosenConnection & (Connections.Left | Connections.Right)) == 0)))
                                    {
                                        maxColumnFB = output.Where(ld => !ProgramElementTypeHelper.IsAction(ld.ElementType) && (ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail || (ld.ChosenConnection & (Connections.Left | Connections.Right)) == 0)).Max(ld => ld.Column);

                                        if (output.Any(ld => ProgramElementTypeHelper.IsAction(ld.ElementType)))
                                        {
                                            columnBeforeActionElement = output.Where(ld => ProgramElementTypeHelper.IsAction(ld.ElementType)).Min(ld => ld.Column);
                                        }

                                        if (output.Any(ld => ld.ConversionFlag == ConversionFlag.MarginRight))
                                        {
                                            var minColumnNoneVertical = output.Where(ld => ld.ConversionFlag == ConversionFlag.MarginRight).Min(ld => ld.Column);
                                            if (minColumnNoneVertical < columnBeforeActionElement)
                                            {
                                                columnBeforeActionElement = minColumnNoneVertical + 1;
                                                marginRightBeforeAction = true;
                                            }
                                        }
                                    }

                                    // Number of free columns between the last non-action element
                                    // and the action. For example, 8 and 12 give 3. It is one less
                                    // when a MarginRight entity set the limit.
                                    var rightHorizontalPowerRail = columnBeforeActionElement - (maxColumnFB + 1);
                                    if (marginRightBeforeAction)
                                    {
                                        rightHorizontalPowerRail--;
                                    }

                                    for (int i = rightColumnIndex - minColumn, j = rightHorizontalPowerRail; j > 0 && i > 0; i--, j--)
                                    {
                                        // Each step takes one link before the action. When none is
                                        // left, the shift stops.
                                        var linkBeforeAction = output.FirstOrDefault(ld => ld.Column == columnBeforeActionElement - 1 && ld.ElementType == ProgramElementTypes.RightHorizontalPowerRail && (ld.ChosenConnection & (Connections.Left | Connections.Right)) != 0);
                                        if (linkBeforeAction == null)
                                        {
                                            break;
                                        }
                                        if (linkBeforeAction.ElementType != ProgramElementTypes.None)
                                        {
                                            output.Remove(linkBeforeAction);
                                        }

                                        //on incrémente les colonnes de chaque élément sauf les actions et les contacts droits virtuels
                                        foreach (var entity in output.Where(ld => !ProgramElementTypeHelper.IsAction(ld.ElementType) && !(ld.ConversionFlag == ConversionFlag.MarginRight)))
                                        {
                                            entity.Column += 1;
                                        }
                                        // Topmost row of real elements, where the new edge link
                                        // goes.
                                        var rowVerticalPowerRail = output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Row);

                                        // Placed at the block edge and at the front of the list,
                                        // so later steps treat this output as already shifted.
                                        output.Insert(0, CreateLadderEntity(rowVerticalPowerRail, rightColumnIndex, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.None));
                                    }
                                }
                            }
                        }
                    }

                    foreach (var output in rightContacts)
                    {
                        // None placeholders are kept only as the second cell of a CompareBlock.
                        // Any other placeholder is dropped.
                        var orphanPlaceholders = new List<LadderEntity>();
                        foreach (var placeholder in output.Where(ld => ld.ElementType == ProgramElementTypes.None))
                        {
                            if (!output.Any(ld => ld.Row == placeholder.Row && ld.Column == placeholder.Column - 1 && ld.ElementType == ProgramElementTypes.CompareBlock))
                            {
                                orphanPlaceholders.Add(placeholder);
                            }
                        }

                        foreach (var placeholder in orphanPlaceholders)
                        {
                            output.Remove(placeholder);
                        }

                        if (output.Any(ld => !(ld.ElementType == ProgramElementTypes.None)))
                        {
                            // The output starts below its pin row, so it needs a vertical rail in
                            // a margin column right of the block. Each such output from the bottom
                            // up takes the next column to the right.
                            if (output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Row) > nbOfOutputs)
                            {
                                previousOutputAligned = false;
                                rightMarginCounter++;
                                var movedEntities = new List<LadderEntity>();
                                var shift = rightMarginCounter;

                                // If the output already begins with an edge link, that link
                                // provides one column, so the shift is reduced by one.
                                if (output.First().ElementType == ProgramElementTypes.RightHorizontalPowerRail)
                                {
                                    shift--;
                                }
                                else
                                {
                                    // Otherwise, up to rightMarginCounter leading elements of the
                                    // top row are moved up to the pin row, and each move reduces
                                    // the shift needed.
                                    for (var k = rightMarginCounter; k > 0; k--)
                                    {
                                        var firstColumn = output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Column);
                                        var firstRow = output.Where(ld => ld.Column == firstColumn && ld.ElementType != ProgramElementTypes.None).Min(ld => ld.Row);

                                        // Stops at a branch, where the first column holds several
                                        // rows, or when nothing follows on that row.
                                        if (output.Any(ld => ld.Column == firstColumn && ld.Row != firstRow && ld.ElementType != ProgramElementTypes.None) || !output.Any(ld => ld.Column > firstColumn && ld.Row == firstRow))
                                        {
                                            break;
                                        }

                                        // Stops when only one real element remains, so the output
                                        // keeps content in its own rows.
                                        if (output.Count(ld => !(ld.ElementType == ProgramElementTypes.None)) <= 1)
                                        {
                                            break;
                                        }

                                        movedEntities.Add(output.First(ld => ld.Column == firstColumn && ld.Row == firstRow && ld.ElementType != ProgramElementTypes.None));
                                        output.Remove(movedEntities.Last());

                                        // A CompareBlock moves together with its following cell
                                        // and counts as two columns. The margin counter grows if
                                        // it is narrower than the moved width.
                                        if (movedEntities.Last().ElementType == ProgramElementTypes.CompareBlock)
                                        {
                                            movedEntities.Add(output.First(ld => ld.Column == firstColumn + 1 && ld.Row == firstRow));
                                            output.Remove(movedEntities.Last());
                                            var movedWidth = movedEntities.Max(ld => ld.Column) - movedEntities.Min(ld => ld.Column) + 1;
                                            if (rightMarginCounter < movedWidth)
                                            {
                                                rightMarginCounter++;
                                            }
                                            k--;
                                            shift--;
                                            if (shift == 0)
                                            {
                                                break;
                                            }
                                        }

                                        shift--;
                                        if (shift == 0)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // The remaining shift moves all entities except MarginRight
                                // pieces. For example, counter 2 with one contact moved leaves a
                                // shift of 1.
                                foreach (var entity in output.Where(ld => !(ld.ConversionFlag == ConversionFlag.MarginRight)))
                                {
                                    entity.Column += shift;
                                }

                                // Walks from the top content row up to the pin row and builds the
                                // margin rail, one cell per row.
                                for (var row = output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Row); row >= nbOfOutputs; row--)
                                {
                                    if (row == output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Row))
                                    {
                                        // Margin column = fbColumn + Width + counter - 1. Block
                                        // column 5, width 2 and counter 1 give column 7, the first
                                        // column right of the block.
                                        var rightColumnIndexWithMargin = fbColumn + functionBlockElement.Width + rightMarginCounter - 1;
                                        var bottomCorner = output.FirstOrDefault(ld => ld.Row == row && ld.Column == rightColumnIndexWithMargin);
                                        // An entity already in the corner cell is reused as the
                                        // bottom corner. Otherwise a new corner link is added.
                                        if (bottomCorner != null)
                                        {
                                            bottomCorner.ChosenConnection = Connections.Top | Connections.Right;
                                            bottomCorner.ConversionFlag = ConversionFlag.MarginRight;
                                        }
                                        else
                                        {
                                            output.Add(CreateLadderEntity(row, rightColumnIndexWithMargin, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Top | Connections.Right, ConversionFlag.MarginRight));
                                        }
                                    }
                                    else if (row == nbOfOutputs)
                                    {
                                        var marginColumn = fbColumn + functionBlockElement.Width + rightMarginCounter - 1;
                                        // On the pin row, the corner at the margin column turns
                                        // down, and links fill the counter's columns leftwards to
                                        // the block.
                                        for (var column = marginColumn; column > marginColumn - rightMarginCounter; column--)
                                        {
                                            if (column == marginColumn)
                                            {
                                                output.Add(CreateLadderEntity(row, column, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Bottom | Connections.Left, ConversionFlag.MarginRight));
                                                // Records the cell just right of the corner so that
                                                // aligned outputs above can measure the gap to their
                                                // content.
                                                columnBeforeConnection = column + 1;
                                                rowBeforeConnection = row;
                                            }
                                            else
                                            {
                                                output.Add(CreateLadderEntity(row, column, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.MarginRight));
                                            }
                                        }

                                        // Moved elements are placed on the pin row from the block
                                        // edge onward. Each one replaces the entity already in
                                        // that cell and takes over its connection.
                                        var actualColumn = fbColumn + functionBlockElement.Width;
                                        foreach (var movedEntity in movedEntities.Where(ld => !(ld.ElementType == ProgramElementTypes.None)))
                                        {
                                            var replacedEntity = output.FirstOrDefault(ld => ld.Row == row && ld.Column == actualColumn);
                                            var replacedPlaceholder = new LadderEntity();
                                            if (movedEntity.ElementType == ProgramElementTypes.CompareBlock)
                                            {
                                                replacedPlaceholder = output.FirstOrDefault(ld => ld.Row == row && ld.Column == actualColumn + 1);
                                            }

                                            var connection = Connections.None;
                                            if (replacedEntity != null)
                                            {
                                                connection = replacedEntity.ChosenConnection;
                                                output.Remove(replacedEntity);
                                            }
                                            // A compare block also replaces a non-placeholder in
                                            // the next cell, and inherits that cell's connection
                                            // instead.
                                            if (replacedPlaceholder != null && replacedPlaceholder.ElementType != ProgramElementTypes.None)
                                            {
                                                connection = replacedPlaceholder.ChosenConnection;
                                                output.Remove(replacedPlaceholder);
                                            }

                                            output.Add(movedEntity);
                                            output.Last().Column = actualColumn;
                                            output.Last().Row = nbOfOutputs;
                                            output.Last().ChosenConnection = connection;

                                            // A compare block takes two cells, with a None
                                            // placeholder in the second, so the next element goes
                                            // two columns further right.
                                            if (movedEntity.ElementType == ProgramElementTypes.CompareBlock)
                                            {
                                                output.Add(CreateLadderEntity(nbOfOutputs, actualColumn + 1, ProgramElementTypes.None, string.Empty, Connections.None, ConversionFlag.None));
                                                actualColumn += 2;
                                            }
                                            else
                                            {
                                                actualColumn++;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var verticalColumn = fbColumn + functionBlockElement.Width + rightMarginCounter - 1;
                                        // Rows between the corner and the pin get vertical margin
                                        // segments.
                                        output.Add(CreateLadderEntity(row, verticalColumn, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Top | Connections.Bottom, ConversionFlag.MarginRight));
                                    }
                                }
                            }
                            else
                            {
                                // Above a misaligned output, an aligned output whose element
                                // touches the block edge needs one more column.
                                if (!previousOutputAligned)
                                {
                                    if (output.Any(ld => ld.Column == fbColumn + functionBlockElement.Width && ld.ElementType != ProgramElementTypes.RightHorizontalPowerRail))
                                    {
                                        rightMarginCounter++;
                                    }
                                }

                                // Shifts the output past the margin columns used by lower outputs'
                                // rails.
                                foreach (var entity in output.Where(ld => !(ld.ConversionFlag == ConversionFlag.MarginRight)))
                                {
                                    entity.Column += rightMarginCounter;
                                }

                                // Distance on the recorded connection row from the recorded column
                                // to the first real element at or after it.
                                var gapBeforeConnection = 0;
                                if (output.Any(ld => ld.Row == rowBeforeConnection && ld.Column >= columnBeforeConnection && ld.ElementType != ProgramElementTypes.None))
                                {
                                    gapBeforeConnection = output.Where(ld => ld.Row == rowBeforeConnection && ld.Column >= columnBeforeConnection && ld.ElementType != ProgramElementTypes.None).Min(ld => ld.Column) - columnBeforeConnection;
                                }

                                var lastMarginColumn = fbColumn + functionBlockElement.Width + rightMarginCounter - 1;
                                // Empty cells of this output's pin row within the margin columns
                                // get links.
                                for (var column = lastMarginColumn; column > lastMarginColumn - rightMarginCounter; column--)
                                {
                                    if (!output.Any(ld => ld.Row == nbOfOutputs && ld.Column == column))
                                    {
                                        output.Add(CreateLadderEntity(nbOfOutputs, column, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.None));
                                    }
                                }

                                var rightColumnIndexFb = fbColumn + functionBlockElement.Width;
                                // While the gap is positive, removes the edge link on the pin row
                                // and shifts the output one column back left. The number of steps
                                // is limited to the margin count.
                                for (var column = rightColumnIndexFb; column < rightColumnIndexFb + rightMarginCounter && gapBeforeConnection > 0; column++)
                                {
                                    if (output.Any(ld => ld.Row == nbOfOutputs && ld.Column == rightColumnIndexFb && ld.ElementType == ProgramElementTypes.RightHorizontalPowerRail))
                                    {
                                        output.RemoveAll(ld => ld.Row == nbOfOutputs && ld.Column == rightColumnIndexFb && ld.ElementType == ProgramElementTypes.RightHorizontalPowerRail);
                                        foreach (var entity in output.Where(ld => !(ld.ConversionFlag == ConversionFlag.MarginRight)))
                                        {
                                            entity.Column -= 1;
                                        }
                                    }

                                    if (output.Any(ld => ld.Row == rowBeforeConnection && ld.Column >= columnBeforeConnection && ld.ElementType != ProgramElementTypes.None))
                                    {
                                        gapBeforeConnection = output.Where(ld => ld.Row == rowBeforeConnection && ld.Column >= columnBeforeConnection && ld.ElementType != ProgramElementTypes.None).Min(ld => ld.Column) - columnBeforeConnection;
                                    }
                                }

                                previousOutputAligned = true;
                            }
                        }

                        // Decremented for every output, empty ones included, so it stays equal to
                        // the next output's pin row.
                        nbOfOutputs--;
                    }

                    rightContacts.Reverse();

                    // Furthest column any output needs, starting at the block's right edge.
                    var maxOutputColumn = fbColumn + functionBlockElement.Width;
                    foreach (var output in rightContacts)
                    {
                        if (output.Any())
                        {
                            var initMaxIndexOutput = output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Max(ld => ld.Column);
                            var lastOutputColumn = initMaxIndexOutput;
                            var hasActionAtEnd = output.Any(ld => ld.Column == initMaxIndexOutput && ProgramElementTypeHelper.IsAction(ld.ElementType));
                            // A trailing action counts one extra column, or two for an
                            // OperateBlock. A trailing CompareBlock adds one.
                            if (hasActionAtEnd)
                            {
                                if (output.Any(ld => ld.Column == initMaxIndexOutput && ld.ElementType == ProgramElementTypes.OperateBlock))
                                {
                                    lastOutputColumn++;
                                }
                                lastOutputColumn++;
                            }

                            if (output.Any(ld => ld.Column == initMaxIndexOutput && ld.ElementType == ProgramElementTypes.CompareBlock))
                            {
                                lastOutputColumn++;
                            }

                            if (maxOutputColumn < lastOutputColumn)
                            {
                                maxOutputColumn = lastOutputColumn;
                            }
                        }
                    }

                    foreach (var output in rightContacts)
                    {
                        // Actions are moved to the last grid column, and an OperateBlock to the
                        // second-to-last.
                        foreach (var action in output.Where(ld => ProgramElementTypeHelper.IsAction(ld.ElementType)))
                        {
                            if (action.ElementType != ProgramElementTypes.OperateBlock)
                            {
                                action.Column = _columnCount - 1;
                            }
                            else
                            {
                                action.Column = _columnCount - 2;
                            }
                        }
                    }

                    // Recomputed after realignment to detect any remaining overlap with the block.
                    minColumn = 30;
                    foreach (var output in rightContacts)
                    {
                        if (output.Any())
                        {
                            var minColumnDI = output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)).Min(ld => ld.Column);
                            if (minColumnDI < minColumn)
                            {
                                minColumn = minColumnDI;
                            }
                        }
                    }

                    rightColumnIndex = fbColumn + functionBlockElement.Width;

                    // Remaining overlap adds the too-long error and requests an extra column. All
                    // real elements then shift right by the overlap unless that would reach 30.
                    if (minColumn < rightColumnIndex)
                    {
                        // The error is added only while _errors is empty. Every later check
                        // follows the same pattern.
                        var messageToApeend = !_errors.Any();
                        if (messageToApeend)
                        {
                            _errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong), -1, MessageLevel.Error, MessageSource.Conversion, false, true, false));
                            _conversionResult.NeedExtraColumn = true;
                        }
                        var rightMarginToApply = rightColumnIndex - minColumn;
                        foreach (var output in rightContacts)
                        {
                            foreach (var entity in output.Where(ld => !(ld.ElementType == ProgramElementTypes.None)))
                            {
                                if (entity.Column + rightMarginToApply < 30)
                                {
                                    entity.Column += rightMarginToApply;
                                }
                            }

                            var gap = new List<LadderEntity>();
                            // Each rail piece with a Left connection gets links in the vacated
                            // columns to its left, one per shifted column.
                            foreach (var link in output.Where(ld => ld.ElementType == ProgramElementTypes.RightHorizontalPowerRail && (ld.ChosenConnection & Connections.Left) != 0))
                            {
                                for (var i = 1; i <= rightMarginToApply; i++)
                                {
                                    gap.Add(CreateLadderEntity(link.Row, link.Column - i, ProgramElementTypes.RightHorizontalPowerRail, string.Empty, Connections.Left | Connections.Right, ConversionFlag.None));
                                }
                            }
                            
                            if (gap.Count != 0)
                            {
                                output.AddRange(gap);
                            }
                        }
                    }

                    foreach (var output in rightContacts)
                    {
                        // Outputs are appended after the block, in output order.
                        res.AddRange(output);
                    }

                    foreach (var operateBlock in res.Where(ld => ld.ElementType == ProgramElementTypes.OperateBlock))
                    {
                        // Anything directly right of an OperateBlock means overflow.
                        // MinColumnNeeded is set even when an error already exists.
                        if (res.Any(ld => ld.Row == operateBlock.Row && ld.Column == operateBlock.Column + 1))
                        {
                            var messageToApeend = !_errors.Any();
                            if (messageToApeend)
                            {
                                _errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong), -1, MessageLevel.Error, MessageSource.Conversion, false, true, false));
                                _conversionResult.NeedExtraColumn = true;
                            }
                            _conversionResult.MinColumnNeeded = maxOutputColumn + 1;
                        }
                    }

                    // Links past the last grid column are discarded.
                    res.RemoveAll(ld => ld.ElementType == ProgramElementTypes.RightHorizontalPowerRail && ld.Column > _columnCount - 1);

                    // Anything other than a non-OperateBlock action or a link at or beyond the
                    // last column means overflow.
                    if (res.Any(ld => ld.Column >= _columnCount - 1 && (!ProgramElementTypeHelper.IsAction(ld.ElementType) || ld.ElementType == ProgramElementTypes.OperateBlock) && !(ld.ElementType == ProgramElementTypes.RightHorizontalPowerRail)))
                    {
                        var messageToApeend = !_errors.Any();
                        if (messageToApeend)
                        {
                            _errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong), -1, MessageLevel.Error, MessageSource.Conversion, false, true, false));
                            _conversionResult.NeedExtraColumn = true;
                        }
                        _conversionResult.MinColumnNeeded = maxOutputColumn + 1;
                    }

                    // On rows holding MarginRight pieces, two entities in the same cell mean
                    // overflow.
                    var rowsWithRightContact = res.Where(ld => ld.ConversionFlag == ConversionFlag.MarginRight).Select(ld => ld.Row).Distinct();

                    foreach (var row in rowsWithRightContact)
                    {
                        var columnMax = res.Where(ld => ld.Row == row).Select(ld => ld.Column).Distinct();

                        foreach (var column in columnMax)
                        {
                            if (res.Count(ld => ld.Column == column && ld.Row == row) > 1)
                            {
                                var messageToApeend = !_errors.Any();
                                if (messageToApeend)
                                {
                                    _errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong), -1, MessageLevel.Error, MessageSource.Conversion, false, true, false));
                                    _conversionResult.NeedExtraColumn = true;
                                }
                                _conversionResult.MinColumnNeeded = maxOutputColumn + 1;
                            }
                        }
                    }

                    // width is the first column right of the block, and height is the block's last
                    // row.
                    var width = fbColumn + functionBlockElement.Width;
                    var height = functionBlockElement.Height - 1;

                    // Overflow when an action shares the block's rows and fbColumn > _columnCount
                    // - 3, when an OperateBlock does with fbColumn > _columnCount - 4, or when
                    // anything lies inside the block's area.
                    if ((res.Any(ld => ld.Row <= height && ProgramElementTypeHelper.IsAction(ld.ElementType)) && fbColumn > _columnCount - 3)
                        || (res.Any(ld => ld.Row <= height && ld.ElementType == ProgramElementTypes.OperateBlock) && fbColumn > _columnCount - 4)
                        || res.Any(ld => ld.Row <= height && ld.Column > fbColumn && ld.Column < width))
                    {
                        var messageToApeend = !_errors.Any();
                        if (messageToApeend)
                        {
                            _errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_LadderLogicTooLong), -1, MessageLevel.Error, MessageSource.Conversion, false, true, false));
                            _conversionResult.NeedExtraColumn = true;
                        }
                        _conversionResult.MinColumnNeeded = maxOutputColumn + 1;
                    }
                }
            }
            // Empty when no input produced entities. Otherwise holds inputs, block and outputs in
            // that order.
            return res;
        }
        #endregion
    }
}
    #endregion
