/*
 * Reports, as a CopyType, the most specific clipboard operation currently available for copy, cut
 * and paste. Each getter walks a fixed priority list and returns the first kind its CanCopy,
 * CanCut or CanPaste check accepts. If none is accepted it returns Nothing. For rungs it also
 * tells a single rung from several: copy and cut count the selected rungs, while paste looks at
 * the type stored on the clipboard.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder
{
    public partial class IlLadderController
    {
        public override CopyType GetHighestCopyType
        {
            get
            {
                CopyType answer = CopyType.Nothing;
                // Copy ranks ladder elements above instructions, matching Copy(); cut and paste
                // rank instructions first, matching their own methods.
                if (CanCopy(CopyType.CopyLadderElements))
                {
                    answer = CopyType.CopyLadderElements;
                }
                else if (CanCopy(CopyType.CopyInstructions))
                {
                    answer = CopyType.CopyInstructions;
                }
                else if (CanCopy(CopyType.CopyRung))
                {
                    // Exactly one selected rung gives CopyRung. Any other count gives CopyRungs,
                    // including zero, because the rung copy check only requires the selection
                    // collection to exist.
                    answer = _selectedRungs.Count == 1 ? CopyType.CopyRung : CopyType.CopyRungs;
                }
                return answer;
            }
        }

        public override CopyType GetHighestCutType
        {
            get
            {
                CopyType answer = CopyType.Nothing;
                if (CanCut(CopyType.CopyInstructions))
                {
                    answer = CopyType.CopyInstructions;    
                }
                else if (CanCut(CopyType.CopyLadderElements))
                {
                    answer = CopyType.CopyLadderElements;
                }
                else if (CanCut(CopyType.CopyRung))
                {
                    // Same rule as for copy: one selected rung gives CopyRung, any other count
                    // gives CopyRungs.
                    answer = _selectedRungs.Count == 1 ? CopyType.CopyRung :  CopyType.CopyRungs;
                }
                return answer;
            }
        }

        public override CopyType GetHighestPasteType
        {
            get
            {
                CopyType answer = CopyType.Nothing;
                if (CanPaste(CopyType.CopyInstructions))
                {
                    answer = CopyType.CopyInstructions;
                }
                else if (CanPaste(CopyType.CopyLadderElements))
                {
                    answer = CopyType.CopyLadderElements;
                }
                else if (CanPaste(CopyType.CopyRung))
                {
                    // The stored type decides, not the data. If it is neither RungEntity nor a
                    // list of them, the answer stays Nothing even though rung paste was allowed.
                    var rungClipboardType = ClipboardHelper<object>.GetClipboardType();
                    if (rungClipboardType == typeof(RungEntity))
                    {
                        answer = CopyType.CopyRung;
                    }
                    else if (rungClipboardType == typeof(List<RungEntity>))
                    {
                        answer = CopyType.CopyRungs;
                    }
                }
                return answer;
            }
        }
    }
}
