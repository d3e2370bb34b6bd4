using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Base of the copied program parts (rungs, POUs, watch lists): the project they come from,
    /// the objects their code uses (constants, function blocks, symbols) and the user functions
    /// and function blocks they call.
    /// </summary>
    [Serializable]
    public abstract class ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        protected ProgramCopyPaste()
        {
            CustomSymbols = new List<CustomSymbol>();
            ConstantWords = new List<ConstantWord>();
            ConstantDoubleWords = new List<ConstantDoubleWord>();
            ConstantMemoryFloats = new List<ConstantFloat>();
            Timers = new List<TimerTM>();
            MessageBlocks = new List<MessageBlock>();
            Counters = new List<Counter>();
            Drums = new List<Drum>();
            ShiftBitRegisters = new List<ShiftBitRegister>();
            StepCounters = new List<StepCounter>();
            FastCounters = new List<FastCounter>();
            Pids = new List<Pid>();
            Registers = new List<Register>();
            GenericFunctionBlocks = new List<FunctionBlockBase>();
            UserFunctionBlockDefinitionPous = new List<NestedUdfb>();
            UserFunctionDefinitionPous = new List<NestedUdf>();
        }

        #region Properties
        /// <summary>Project the content was copied from.</summary>
        public Guid ProjectId { get; set; }

        /// <summary>Symbols of the objects used.</summary>
        public List<CustomSymbol> CustomSymbols { get; set; }

        /// <summary>Constant words used.</summary>
        public List<ConstantWord> ConstantWords { get; set; }

        /// <summary>Constant double words used.</summary>
        public List<ConstantDoubleWord> ConstantDoubleWords { get; set; }

        /// <summary>Constant floats used.</summary>
        public List<ConstantFloat> ConstantMemoryFloats { get; set; }

        /// <summary>Timers used.</summary>
        public List<TimerTM> Timers { get; set; }

        /// <summary>Message blocks used.</summary>
        public List<MessageBlock> MessageBlocks { get; set; }

        /// <summary>Counters used.</summary>
        public List<Counter> Counters { get; set; }

        /// <summary>Drums used.</summary>
        public List<Drum> Drums { get; set; }

        /// <summary>Shift bit registers used.</summary>
        public List<ShiftBitRegister> ShiftBitRegisters { get; set; }

        /// <summary>Step counters used.</summary>
        public List<StepCounter> StepCounters { get; set; }

        /// <summary>Fast counters used.</summary>
        public List<FastCounter> FastCounters { get; set; }

        /// <summary>PIDs used.</summary>
        public List<Pid> Pids { get; set; }

        /// <summary>Registers used.</summary>
        public List<Register> Registers { get; set; }

        /// <summary>Other function blocks used (user function block instances, …).</summary>
        public List<FunctionBlockBase> GenericFunctionBlocks { get; set; }

        /// <summary>User function block definitions the content needs.</summary>
        public List<NestedUdfb> UserFunctionBlockDefinitionPous { get; set; }

        /// <summary>User function definitions the content needs.</summary>
        public List<NestedUdf> UserFunctionDefinitionPous { get; set; }

        /// <summary>Every rung of the content, those of the carried definitions included.</summary>
        [XmlIgnore]
        public IEnumerable<RungEntity> RungEntities
        {
            get
            {
                return OwnRungs()
                    .Concat(UserFunctionDefinitionPous.Where(n => n.UserFunctionPou != null).SelectMany(n => n.UserFunctionPou.RungEntities))
                    .Concat(UserFunctionBlockDefinitionPous.Where(n => n.UserFunctionBlockPou != null).SelectMany(n => n.UserFunctionBlockPou.RungEntities))
                    .Where(r => r != null);
            }
        }
        #endregion

        /// <summary>
        /// Repairs the content read back from the clipboard or a file: drops empty entries and
        /// gives the rungs of each POU their indexes again.
        /// </summary>
        public virtual void SanitizeBeforePasting()
        {
            foreach (var pou in OwnPous().Concat(UserFunctionDefinitionPous.Select(n => (IlLadderPou)n.UserFunctionPou))
                                          .Concat(UserFunctionBlockDefinitionPous.Select(n => (IlLadderPou)n.UserFunctionBlockPou))
                                          .Where(p => p != null))
            {
                foreach (var nullRung in pou.RungEntities.Where(r => r == null).ToList())
                {
                    pou.RungEntities.Remove(nullRung);
                }
                pou.UpdateRungIndexes();
            }
            foreach (var rung in RungEntities)
            {
                foreach (var nullLine in rung.InstructionLines.Where(l => l == null).ToList())
                {
                    rung.InstructionLines.Remove(nullLine);
                }
                foreach (var nullCell in rung.LadderElements.Where(l => l == null).ToList())
                {
                    rung.LadderElements.Remove(nullCell);
                }
            }
            UserFunctionDefinitionPous.RemoveAll(n => n == null || n.UserFunctionPou == null);
            UserFunctionBlockDefinitionPous.RemoveAll(n => n == null || n.UserFunctionBlockPou == null);
            GenericFunctionBlocks.RemoveAll(fb => fb == null);
            CustomSymbols.RemoveAll(s => s == null);
        }

        /// <summary>
        /// Drops the instances (and the carried definition) of the user function block <paramref name="pouName"/>.
        /// </summary>
        public void RemoveUdfbInstance(string pouName)
        {
            GenericFunctionBlocks.RemoveAll(fb =>
            {
                var instance = fb as UserDefineFunctionBlock;
                return instance != null && string.Equals(instance.UserDefineFunctionPouName, pouName, StringComparison.OrdinalIgnoreCase);
            });
            UserFunctionBlockDefinitionPous.RemoveAll(n => n.UserFunctionBlockPou != null && string.Equals(n.UserFunctionBlockPou.Name, pouName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Points the instances of user function block <paramref name="oldName"/> (objects and
        /// their addresses %oldNameN in the code) to <paramref name="newName"/>.
        /// </summary>
        public void ReplaceUdfbInstance(string oldName, string newName)
        {
            foreach (var instance in GenericFunctionBlocks.OfType<UserDefineFunctionBlock>()
                                                          .Where(i => string.Equals(i.UserDefineFunctionPouName, oldName, StringComparison.OrdinalIgnoreCase)))
            {
                instance.UserDefineFunctionPouName = newName;
            }
            ReplaceInCode(new Regex("%" + Regex.Escape(oldName) + @"(?=\d)", RegexOptions.IgnoreCase), "%" + newName);
        }

        /// <summary>
        /// Points the calls of user function <paramref name="oldName"/> in the code to <paramref name="newName"/>.
        /// </summary>
        public void ReplaceUdfCall(string oldName, string newName)
        {
            ReplaceInCode(new Regex(@"(?<![\w%])" + Regex.Escape(oldName) + @"(?!\w)", RegexOptions.IgnoreCase), newName);
        }

        /// <summary>Rungs directly held by the payload.</summary>
        protected virtual IEnumerable<RungEntity> OwnRungs()
        {
            return OwnPous().SelectMany(p => p.RungEntities);
        }

        /// <summary>IL/ladder POUs directly held by the payload.</summary>
        protected virtual IEnumerable<IlLadderPou> OwnPous()
        {
            return Enumerable.Empty<IlLadderPou>();
        }

        private void ReplaceInCode(Regex pattern, string replacement)
        {
            foreach (var rung in RungEntities)
            {
                foreach (var line in rung.InstructionLines.Where(l => !string.IsNullOrEmpty(l.InstructionLine)))
                {
                    line.InstructionLine = pattern.Replace(line.InstructionLine, replacement);
                }
                foreach (var cell in rung.LadderElements)
                {
                    if (!string.IsNullOrEmpty(cell.Descriptor)) cell.Descriptor = pattern.Replace(cell.Descriptor, replacement);
                    if (!string.IsNullOrEmpty(cell.OperationExpression)) cell.OperationExpression = pattern.Replace(cell.OperationExpression, replacement);
                    if (!string.IsNullOrEmpty(cell.ComparisonExpression)) cell.ComparisonExpression = pattern.Replace(cell.ComparisonExpression, replacement);
                }
            }
        }
    }
}
