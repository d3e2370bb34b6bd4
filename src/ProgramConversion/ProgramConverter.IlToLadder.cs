/*
 * Turns a rung written as instruction list (IL) text into ladder entities laid out on a grid of
 * columns. A first pass drops blank and NOP lines, checks that BLK/OUT_BLK/END_BLK and their UDFB
 * forms nest correctly, and counts MULTIFB markers. A rung with exactly two MULTIFB lines is
 * unwrapped and cut into segments. Each segment is converted by calling this method again with a
 * growing column count until a round trip through ConvertLadderToIL reproduces its IL, and
 * MultiFbConverter then merges the segment results. Any other rung goes to ILtoLadderConverter,
 * with wider grids tried up to 30 columns, and overlapping entities are then pruned.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    public static partial class ProgramConverter
    {
        /// <summary>
        /// Nesting errors end the method at once through UnexpectedInstructionError or the
        /// incoherent-block message, with no ladder built. columnCount is the first width tried:
        /// overrideColumnMinCount true uses it as given, and false clamps it into 11..30.
        /// rungController must be a RungController, because the MULTIFB path casts it to build view
        /// models for the round-trip check.
        /// </summary>
        public static LadderConversionResult ConvertILToLadder(IEnumerable<string> instructionList, int columnCount, bool overrideColumnMinCount, IRungController rungController)
        {
            var conversionResult = new LadderConversionResult();


            // Working copy of the rung: every line that is neither empty nor NOP, kept untrimmed
            // and in order. Both branches trim and convert this list, so instructionList itself is
            // never modified.
            var multifbIl = new List<string>();


            // Nesting state for function blocks. The allowed paths are NotStarted → Blk → (OutBlk)
            // → NotStarted for BLK/OUT_BLK/END_BLK, and NotStarted → BlkUdfb → (OutBlkUdfb) →
            // NotStarted for the UDFB forms, so blocks cannot nest and the OUT section is
            // optional.
            var fbInIlCheck = FbInIlCheck.NotStarted;

            var multifbLines = 0;
            var blkLines = 0;
            // Index into instructionList, advanced for every entry including skipped blank and NOP
            // lines, so an error reported with it points at the caller's own line position.
            int cplt = 0;
            // Temporary memory addresses from the parser engine; they are handed to
            // MultiFbConverter when the segment results of a MULTIFB rung are merged.
            var multiFbTempMemoryAddresses = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFbTempMemoryAddresses;
            var regexMultiFbTempMemoryAddresses = string.Join("|", multiFbTempMemoryAddresses);
            var defaultCpltRegex = new Regex(string.Format("^\\s*LD\\s*({0})\\s*$", regexMultiFbTempMemoryAddresses));

            foreach (var instruction in instructionList)
            {
                var trimmedInstruction = instruction.Trim();
                // Keyword tests use the trimmed text, but the untrimmed line is what gets stored,
                // so later prefix checks on multifbIl see any leading spaces as written.
                if (!string.IsNullOrEmpty(instruction) && !trimmedInstruction.Equals("NOP"))
                {
                    multifbIl.Add(instruction);

                    // Check if there is valid FB from IL
                    if (trimmedInstruction.StartsWith("MULTIFB"))
                    {
                        // Only a count of exactly two selects the MULTIFB path below; one, three
                        // or more lines fall through to the single-rung conversion.
                        multifbLines++;
                    }
                    else if (trimmedInstruction.StartsWith("BLK") && !trimmedInstruction.StartsWith("BLK_UDFB"))
                    {
                        // A plain BLK opens a block only from NotStarted, so a second BLK before
                        // its END_BLK, or one inside a BLK_UDFB, is rejected at this line's
                        // position. Excluding BLK_UDFB keeps that form for its own branch further
                        // down.
                        if (fbInIlCheck != FbInIlCheck.NotStarted)
                        {
                            return UnexpectedInstructionError(cplt);
                        }

                        fbInIlCheck = FbInIlCheck.Blk;
                    }
                    else if (trimmedInstruction.StartsWith("OUT_BLK") && !trimmedInstruction.StartsWith("OUT_BLK_UDFB"))
                    {
                        // OUT_BLK is accepted only straight after BLK; a repeated OUT_BLK fails
                        // because the state is already OutBlk.
                        if (fbInIlCheck != FbInIlCheck.Blk)
                        {
                            return UnexpectedInstructionError(cplt);
                        }

                        fbInIlCheck = FbInIlCheck.OutBlk;
                    }
                    else if (trimmedInstruction.StartsWith("END_BLK") && !trimmedInstruction.StartsWith("END_BLK_UDFB"))
                    {
                        // END_BLK closes a block with or without an OUT_BLK section and returns
                        // the state to NotStarted, so another block may follow.
                        if (fbInIlCheck != FbInIlCheck.Blk && fbInIlCheck != FbInIlCheck.OutBlk)
                        {
                            return UnexpectedInstructionError(cplt);
                        }

                        fbInIlCheck = FbInIlCheck.NotStarted;
                        blkLines++;
                    }
                    else if (trimmedInstruction.StartsWith("BLK_UDFB"))
                    {
                        // BLK_UDFB follows the same rules as BLK with its own states, so mixing
                        // the two families, such as BLK_UDFB closed by END_BLK or BLK closed by
                        // END_BLK_UDFB, is rejected.
                        if (fbInIlCheck != FbInIlCheck.NotStarted)
                        {
                            return UnexpectedInstructionError(cplt);
                        }

                        fbInIlCheck = FbInIlCheck.BlkUdfb;
                    }
                    else if (trimmedInstruction.StartsWith("OUT_BLK_UDFB"))
                    {
                        if (fbInIlCheck != FbInIlCheck.BlkUdfb)
                        {
                            return UnexpectedInstructionError(cplt);
                        }

                        fbInIlCheck = FbInIlCheck.OutBlkUdfb;
                    }
                    else if (trimmedInstruction.StartsWith("END_BLK_UDFB"))
                    {
                        if (fbInIlCheck != FbInIlCheck.BlkUdfb && fbInIlCheck != FbInIlCheck.OutBlkUdfb)
                        {
                            return UnexpectedInstructionError(cplt);
                        }

                        fbInIlCheck = FbInIlCheck.NotStarted;
                        blkLines++;
                    }
                }

                cplt++;
            }

            // A block still open after the last line means openings and closings do not match. A
            // fresh result carrying only that major error is returned, with -1 in place of a line
            // index.
            if (fbInIlCheck != FbInIlCheck.NotStarted)
            {
                conversionResult = new LadderConversionResult();
                conversionResult.Errors.Add(new DebugMessageViewModelBase(
                    string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                  LocalizationResources.IncoherentBlkEndblkNumber), -1, MessageLevel.ErrorMajor, MessageSource.Conversion, true, true, false));
                return conversionResult;
            }

            // Cases when we are dealing with a MULTIFB rung
            if (multifbLines == 2)
            {
                // One conversion result per segment, in IL order, for the final merge.
                var result = new List<LadderConversionResult>();
                var collector = new List<string>();

                // Cut "LD 1" and "MULTIFB" instructions from beginning of the IL
                if (multifbIl.Count > 0)
                {
                    // The rung must open with an LD whose operand ends in " 1", follow it with a
                    // MULTIFB line and close with MULTIFB; these three wrapper lines are removed
                    // before segmentation. For example LD 1, MULTIFB, LD A, ST B, MULTIFB leaves
                    // LD A, ST B.
                    if (multifbIl.ElementAt(0).StartsWith("LD") && multifbIl.ElementAt(0).EndsWith(" 1"))
                    {
                        multifbIl.RemoveAt(0);
                    }
                    else
                    {
                        return UnexpectedInstructionError(0);
                    }
                }
                else
                {
                    return UnexpectedInstructionError(0);
                }

                if (multifbIl.Count > 0)
                {
                    // Compared with Equals, so the marker must be exactly MULTIFB with no
                    // surrounding spaces; a mismatch is reported at position 1, the second line.
                    if (multifbIl.ElementAt(0).Equals("MULTIFB"))
                    {
                        multifbIl.RemoveAt(0);
                    }
                    else
                    {
                        return UnexpectedInstructionError(1);
                    }
                }
                else
                {
                    return UnexpectedInstructionError(0);
                }

                if (multifbIl.Count > 0)
                {
                    // The closing marker is also matched exactly and must be the last kept line.
                    if (multifbIl.ElementAt(multifbIl.Count - 1).Equals("MULTIFB"))
                    {
                        multifbIl.RemoveAt(multifbIl.Count - 1);
                    }
                    else
                    {
                        // Reported at the caller's last line, where the closing marker was
                        // expected.
                        return UnexpectedInstructionError(instructionList.Count() - 1);
                    }
                }
                else
                {
                    return UnexpectedInstructionError(0);
                }

                // True between a BLK line and its END_BLK, so LD lines inside a block stay in the
                // block's segment instead of starting a new one.
                var badFb = false;
                for (int idx = 0; idx < multifbIl.Count; idx++)
                {
                    var fbLine = multifbIl[idx];

                    // StartsWith("BLK") also matches BLK_UDFB. Lines gathered before the block
                    // form their own segment and are converted first, then the block starts a
                    // fresh collector.
                    if (fbLine.StartsWith("BLK"))
                    {
                        if (collector.Any())
                        {
                            // Column search: start at 2 and add one column after each failed
                            // attempt until the segment converts, needs no more than the columns
                            // offered, and converts back to the same IL. For example, if two
                            // columns fail and three round-trip, the segment is kept at three.
                            var columNeedTotalFb = 2;

                            var resultArchitecture = new LadderConversionResult();

                            var isColumnCountOk = false;
                            while (isColumnCountOk == false)
                            {
                                // The collector holds no MULTIFB lines, so the recursive call
                                // takes the single-rung branch; passing true keeps the small trial
                                // width instead of raising it to 11.
                                resultArchitecture = ProgramConverter.ConvertILToLadder(collector, columNeedTotalFb, true, rungController);

                                if (resultArchitecture.Success == true)
                                {
                                    // If the inner conversion only succeeded by widening past the
                                    // offered count, this width is too small and the next one is
                                    // tried.
                                    if (columNeedTotalFb >= resultArchitecture.MinColumnNeeded)
                                    {
                                        var fbLadderEntityList = resultArchitecture.LadderEntities;

                                        // Entities become view models through RungController for
                                        // ConvertLadderToIL. Select is lazy, so the cast, which
                                        // throws for any other IRungController, happens when
                                        // ConvertLadderToIL enumerates them.
                                        var fbViewModels = fbLadderEntityList.Select(l => ((RungController)rungController).CreateLadderElementViewModel(l, false, false, false));


                                        // HackUdfb is a static flag of ProgramConverter, raised
                                        // only for this round-trip call and lowered right after;
                                        // being static, it is shared by every caller.
                                        ProgramConverter.HackUdfb = true;

                                        var tempResultReConvertion = ConvertLadderToIL(fbViewModels, columNeedTotalFb, null, false, false);

                                        ProgramConverter.HackUdfb = false;
                                        // Enter condition only if valid control has been made
                                        if (tempResultReConvertion.Success == true && collector.Count() == tempResultReConvertion.Instructions.Count())
                                        {
                                            // Counts are checked first, then lines are compared
                                            // pairwise with IgnoreWhiteSpaceComparer, so a segment
                                            // is accepted only if the ladder at this width
                                            // regenerates its IL line for line.
                                            if (collector.SequenceEqual(tempResultReConvertion.Instructions.Select(inst => inst.Instruction), IgnoreWhiteSpaceComparer.Instance))
                                            {
                                                isColumnCountOk = true;
                                            }
                                            else
                                            {
                                                columNeedTotalFb++;
                                            }

                                        }
                                        else
                                        {
                                            columNeedTotalFb++;
                                        }
                                    }
                                    else
                                    {
                                        columNeedTotalFb++;
                                    }
                                }
                                else
                                {
                                    columNeedTotalFb++;
                                }

                                // Widths 2 to 30 are tried. When 30 fails, the count becomes 31, a
                                // too-complex warning is added to the last failed result, and the
                                // search stops.
                                if (columNeedTotalFb > 30)
                                {
                                    resultArchitecture.Errors.Add(
                                            new DebugMessageViewModelBase(
                                                String.Format(
                                                    CultureInfo.CurrentCulture,
                                                    LocalizationResources.LadderToIlConversionError_TooComplexLadder),
                                                    -1,
                                                    MessageLevel.WarningMinor,
                                                    MessageSource.Conversion,
                                                    true,
                                                    true,
                                                    false));
                                    break;
                                }
                            }


                            // The result is kept whether or not the search succeeded, so a failed
                            // segment carries its errors into the merge.
                            result.Add(resultArchitecture);
                            collector.Clear();
                        }
                        badFb = true;

                        collector.Add(fbLine);
                    }
                    else if (fbLine.StartsWith("LD") && !badFb)
                    {
                        // Any line starting with LD (LDN included) outside a block starts a new
                        // network. The lines gathered so far are flushed as one segment with the
                        // same column search, then the LD opens the next collector. Example: LD A,
                        // ST B, LD C, ST D gives segments [LD A, ST B] and [LD C, ST D].
                        if (collector.Any())
                        {
                            var columNeedTotalGlobal = 2;

                            var resultGlobal = new LadderConversionResult();

                            var isColumnCountOk = false;
                            while (isColumnCountOk == false)
                            {
                                resultGlobal = ProgramConverter.ConvertILToLadder(collector, columNeedTotalGlobal, true, rungController);

                                if (resultGlobal.Success == true)
                                {
                                    if (columNeedTotalGlobal >= resultGlobal.MinColumnNeeded)
                                    {
                                        var fbLadderEntityList = resultGlobal.LadderEntities;

                                        var fbViewModels = fbLadderEntityList.Select(l => ((RungController)rungController).CreateLadderElementViewModel(l, false, false, false));

                                        ProgramConverter.HackUdfb = true;

                                        var tempResultReConvertion = ConvertLadderToIL(fbViewModels, columNeedTotalGlobal, null, false, false);

                                        ProgramConverter.HackUdfb = false;
                                        // Enter condition only if valid control has been made
                                        if (tempResultReConvertion.Success == true && collector.Count() == tempResultReConvertion.Instructions.Count())
                                        {
                                            if (collector.SequenceEqual(tempResultReConvertion.Instructions.Select(inst => inst.Instruction), IgnoreWhiteSpaceComparer.Instance))
                                            {
                                                isColumnCountOk = true;
                                            }
                                            else
                                            {
                                                columNeedTotalGlobal++;
                                            }

                                        }
                                        else
                                        {
                                            columNeedTotalGlobal++;
                                        }
                                    }
                                    else
                                    {
                                        columNeedTotalGlobal++;
                                    }
                                }
                                else
                                {
                                    columNeedTotalGlobal++;
                                }

                                if (columNeedTotalGlobal > 30)
                                {
                                    resultGlobal.Errors.Add(
                                            new DebugMessageViewModelBase(
                                                String.Format(
                                                    CultureInfo.CurrentCulture,
                                                    LocalizationResources.LadderToIlConversionError_TooComplexLadder),
                                                    -1, MessageLevel.WarningMinor,
                                                    MessageSource.Conversion,
                                                    true,
                                                    true,
                                                    false));
                                    break;
                                }
                            }

                            // Stored even when the column search ran out of widths, with the
                            // warning attached.
                            result.Add(resultGlobal);
                            collector.Clear();
                        }
                        collector.Add(fbLine);
                    }
                    else if (fbLine.StartsWith("END_BLK") || fbLine.StartsWith("END_BLK_UDFB"))
                    {
                        // END_BLK or END_BLK_UDFB closes the block: the line joins its segment,
                        // the segment is converted at once, and badFb drops so that following LD
                        // lines may start new segments again.
                        badFb = false;
                        collector.Add(fbLine);

                        // Convert Standard Fb into ladder and back to IL in order to determine if Ladder CAN represent the IL.
                        // We can't only determine row number as we dont know if two parts of the IL link to the same energetic 
                        // node (Branching). We can either determine the minimum column number.
                        var columNeedTotalFb = 2;

                        var resultArchitecture = new LadderConversionResult();

                        var isColumnCountOk = false;
                        while (isColumnCountOk == false)
                        {
                            resultArchitecture = ProgramConverter.ConvertILToLadder(collector, columNeedTotalFb, true, rungController);

                            if (resultArchitecture.Success == true)
                            {
                                if (columNeedTotalFb >= resultArchitecture.MinColumnNeeded)
                                {
                                    var fbLadderEntityList = resultArchitecture.LadderEntities;

                                    var fbViewModels = fbLadderEntityList.Select(l => ((RungController)rungController).CreateLadderElementViewModel(l, false, false, false));


                                    ProgramConverter.HackUdfb = true;

                                    var tempResultReConvertion = ConvertLadderToIL(fbViewModels, columNeedTotalFb, null, false, false);

                                    ProgramConverter.HackUdfb = false;
                                    // Enter condition only if valid control has been made
                                    if (tempResultReConvertion.Success == true && collector.Count() == tempResultReConvertion.Instructions.Count())
                                    {
                                        if (collector.SequenceEqual(tempResultReConvertion.Instructions.Select(inst => inst.Instruction), IgnoreWhiteSpaceComparer.Instance))
                                        {
                                            isColumnCountOk = true;
                                        }
                                        else
                                        {
                                            columNeedTotalFb++;
                                        }

                                    }
                                    else
                                    {
                                        columNeedTotalFb++;
                                    }
                                }
                                else
                                {
                                    columNeedTotalFb++;
                                }
                            }
                            else
                            {
                                columNeedTotalFb++;
                            }

                            if (columNeedTotalFb > 30)
                            {
                                resultArchitecture.Errors.Add(
                                        new DebugMessageViewModelBase(
                                            String.Format(
                                                CultureInfo.CurrentCulture,
                                                LocalizationResources.LadderToIlConversionError_TooComplexLadder),
                                                -1,
                                                MessageLevel.WarningMinor,
                                                MessageSource.Conversion,
                                                true,
                                                true,
                                                false));
                                break;
                            }
                        }


                        // The block's result is stored and the collector cleared, so the
                        // end-of-list flush below does not convert it again.
                        result.Add(resultArchitecture);
                        collector.Clear();
                    }
                    else
                    {
                        // Any other line, including an LD inside a block, extends the current
                        // segment.
                        collector.Add(fbLine);
                    }

                    // If loop terminate and we stil have items inside the collector
                    if (idx == multifbIl.Count - 1 && collector.Any())
                    {
                        // Convert Standard Fb into ladder and back to IL in order to determine if Ladder CAN represent the IL.
                        // We can't only determine row number as we dont know if two parts of the IL link to the same energetic 
                        // node (Branching). We can either determine the minimum column number.
                        var columNeedTotalFb = 2;

                        // After the last line, whatever remains in the collector, such as a
                        // trailing network after the final END_BLK, becomes the last segment with
                        // the same width search.
                        var resultArchitecture = new LadderConversionResult();

                        var isColumnCountOk = false;
                        while (isColumnCountOk == false)
                        {
                            resultArchitecture = ProgramConverter.ConvertILToLadder(collector, columNeedTotalFb, true, rungController);

                            if (resultArchitecture.Success == true)
                            {
                                if (columNeedTotalFb >= resultArchitecture.MinColumnNeeded)
                                {
                                    var fbLadderEntityList = resultArchitecture.LadderEntities;

                                    var fbViewModels = fbLadderEntityList.Select(l => ((RungController)rungController).CreateLadderElementViewModel(l, false, false, false));


                                    ProgramConverter.HackUdfb = true;

                                    var tempResultReConvertion = ConvertLadderToIL(fbViewModels, columNeedTotalFb, null, false, false);

                                    ProgramConverter.HackUdfb = false;
                                    // Enter condition only if valid control has been made
                                    if (tempResultReConvertion.Success == true && collector.Count() == tempResultReConvertion.Instructions.Count())
                                    {
                                        if (collector.SequenceEqual(tempResultReConvertion.Instructions.Select(inst => inst.Instruction), IgnoreWhiteSpaceComparer.Instance))
                                        {
                                            isColumnCountOk = true;
                                        }
                                        else
                                        {
                                            columNeedTotalFb++;
                                        }

                                    }
                                    else
                                    {
                                        columNeedTotalFb++;
                                    }
                                }
                                else
                                {
                                    columNeedTotalFb++;
                                }
                            }
                            else
                            {
                                columNeedTotalFb++;
                            }

                            if (columNeedTotalFb > 30)
                            {
                                resultArchitecture.Errors.Add(
                                        new DebugMessageViewModelBase(
                                            String.Format(
                                                CultureInfo.CurrentCulture,
                                                LocalizationResources.LadderToIlConversionError_TooComplexLadder),
                                                -1,
                                                MessageLevel.WarningMinor,
                                                MessageSource.Conversion,
                                                true,
                                                true,
                                                false));
                                break;
                            }
                        }


                        result.Add(resultArchitecture);
                        collector.Clear();
                    }
                }

                // Merges the per-segment results in order, using the temporary memory addresses
                // and the caller's column count; the merged result is what the method returns.
                conversionResult = MultiFbConverter.AppendLocalLadderConversionResult(result, multiFbTempMemoryAddresses, columnCount);
            }
            else
            {
                // Check if this is not single FB IL conversion. Fix added so the MULTIFB runngs get parsed correctly.
                if (multifbIl.Count > 0 && multifbIl.ElementAt(0).StartsWith("LD")
                    && multifbIl.ElementAt(0).EndsWith(" 1") && multifbIl.Count > 1
                    && multifbIl.ElementAt(1).StartsWith("BLK_UDFB"))
                {
                    // Only the LD line is dropped, so a BLK_UDFB rung opened with LD ... 1 is
                    // converted from the BLK_UDFB line onward.
                    multifbIl.RemoveAt(0);
                }

                // When the conversion fails, increment the ladder number of columns until it succeeds with a max limit of
                // 30 columns
                int requestedLadderColumns;
                // With overrideColumnMinCount, the caller's count is used as is, as in the
                // recursive segment calls. Otherwise it is clamped into 11..30, so 5 becomes 11,
                // 15 stays 15 and 40 becomes 30.
                if (overrideColumnMinCount == true)
                {
                    requestedLadderColumns = columnCount;
                }
                else
                {
                    requestedLadderColumns = Math.Min(Math.Max(columnCount, 11), 30);
                }

                int startColumnCount = requestedLadderColumns;

                do
                {
                    // After a failed attempt at 30 columns the count reaches 31; the warning is
                    // added to that last failed result and the loop ends with Success still false.
                    if (requestedLadderColumns == 31)
                    {
                        conversionResult.Errors.Add(new DebugMessageViewModelBase(string.Format(CultureInfo.CurrentCulture, LocalizationResources.ILtoLadderConversionError_ConversionFailedWithExtraColumn), -1, MessageLevel.WarningMinor, MessageSource.Conversion, true, true, false));
                        break;
                    }

                    // Each attempt builds a new result from a new converter. The count is advanced
                    // after the call, so on exit it is one past the last width tried.
                    conversionResult = new ILtoLadderConverter().ConvertILtoLadder(multifbIl, requestedLadderColumns, 2);

                    requestedLadderColumns++;
                }
                while (conversionResult.Success == false);

                if (conversionResult.Success == true)
                {
                    // Trace: starting at 11, failures at 11 and 12 and success at 13 leave the
                    // count at 14, so 13 differs from 11 and MinColumnNeeded becomes 13. Success
                    // at the first try leaves 12, 12 - 1 equals 11, and no flag is set. The
                    // MULTIFB column search compares its trial width against this MinColumnNeeded.
                    if (startColumnCount != requestedLadderColumns - 1)
                    {
                        conversionResult.NeedExtraColumn = true;
                        conversionResult.MinColumnNeeded = requestedLadderColumns - 1;
                    }
                }
                else
                {
                    // The failed result, carrying the extra-column warning, is returned without
                    // the overlap pruning below.
                    return conversionResult; // in error
                }

                var clearedEntities = new List<LadderEntity>();
                // LINQ OrderBy is stable, so the second OrderBy makes the right edge (Column plus
                // width) the sort key and keeps row order for ties. Entities are visited from the
                // smallest right edge to the largest, top to bottom within equal edges.
                foreach (var ladderEntity in conversionResult.LadderEntities.OrderBy(e => e.Row).OrderBy(e => e.Column + ProgramElementTypeHelper.GetWidth(e.ElementType)))
                {
                    // Parallel block connections with no chosen connection are left out of the
                    // output.
                    if (ladderEntity.ChosenConnection == Connections.None
                        && ladderEntity.ElementType == ProgramElementTypes.ParallelBlockConnection)
                    {
                        continue;
                    }

                    var elementWidth = ProgramElementTypeHelper.GetWidth(ladderEntity.ElementType);
                    // Width comes from the element type, while height needs an element built by
                    // the validator manager's factory from type and name.
                    var elementHeight = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElementFactory(ladderEntity.ElementType, ladderEntity.ElementName).Height;

                    // An earlier kept entity is removed when both its column span and its row span
                    // overlap the current one's. Example: with heights of at least one, a kept
                    // entity at column 2 with width 3 and a current one at column 4 with width 2
                    // on the same row overlap, since 4 - 2 = 2 is less than 3, so the earlier
                    // entity is dropped.
                    var elementsToRemove = clearedEntities.Where(e => (e.Column - ladderEntity.Column < elementWidth && e.Column - ladderEntity.Column >= 0) ||
                        (ladderEntity.Column - e.Column < ProgramElementTypeHelper.GetWidth(e.ElementType) && ladderEntity.Column - e.Column >= 0))
                        .Where(e => (e.Row - ladderEntity.Row >= 0 && e.Row - ladderEntity.Row < elementHeight) ||
                        (ladderEntity.Row - e.Row < ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElementFactory(e.ElementType, e.ElementName).Height && ladderEntity.Row - e.Row >= 0));

                    // ToList snapshots the lazy query before removing from the list it reads;
                    // otherwise enumeration would fail on modification.
                    foreach (var element in elementsToRemove.ToList())
                    {
                        clearedEntities.Remove(element);
                    }

                    // The current entity is kept at this point, so on overlap the one visited
                    // later wins.
                    clearedEntities.Add(ladderEntity);
                }

                foreach (var fb in clearedEntities)
                {
                    // Runs only after the overlap pass has settled the final set, with each kept
                    // entity passed along with the full kept list.
                    UpdateNeighbourConnection(clearedEntities, fb);
                }

                var preciseLadderEntities = clearedEntities;

                // The result's own LadderEntities collection is cleared and refilled rather than
                // replaced, so it ends up holding exactly the kept entities in their visiting
                // order.
                conversionResult.LadderEntities.Clear();
                foreach (var entity in preciseLadderEntities)
                {
                    conversionResult.LadderEntities.Add(entity);
                }
            }

            // Reached with the merged MULTIFB result or a successful single-rung conversion; error
            // paths return earlier.
            return conversionResult;
        }
    }
}
