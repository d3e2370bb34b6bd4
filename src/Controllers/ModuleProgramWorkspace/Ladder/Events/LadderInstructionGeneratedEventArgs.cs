/*
 * Two immutable event payloads: one carries a single descriptor string, and the other a list of
 * binary instructions built from one instruction or from a sequence that is copied when
 * constructed.
 */
using System.Collections.Generic;

using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events
{
   public class DescriptorEventArgs : System.EventArgs
   {
      private readonly string _descriptor;
      public DescriptorEventArgs(string descriptor)
      {
         _descriptor = descriptor;
      }

      public string Descriptor
      {
         get { return _descriptor; }
      }

   }

   public class InstructionEventArgs : System.EventArgs
   {
      private readonly List<BinaryInstruction> _instructions;
      public InstructionEventArgs(BinaryInstruction instruction)
      {
         // A null instruction still yields a one-element list holding null.
         _instructions = new List<BinaryInstruction>() { instruction };
      }

      public InstructionEventArgs(IEnumerable<BinaryInstruction> instructions)
      {
         // The copy enumerates the source once, so later changes to the caller's collection don't
         // appear here; a null sequence throws ArgumentNullException.
         _instructions = new List<BinaryInstruction>(instructions);
      }

      public IEnumerable<BinaryInstruction> Instructions
      {
         get { return _instructions; }
      }
   }
}
