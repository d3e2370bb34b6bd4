/*
 * Immutable event payload that pairs a descriptor string with a symbol string; both are fixed at
 * construction and exposed read-only.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
   public class SymbolAssociationEventArgs : System.EventArgs
   {
      private readonly string _descriptor;
      private readonly string _symbol;
      /// <summary>
      /// Stores both arguments as given, with no null or empty check.
      /// </summary>
      public SymbolAssociationEventArgs(string descriptor, string symbol)
      {
         _descriptor = descriptor;
         _symbol = symbol;
      }

      public string Symbol
      {
         get { return _symbol; }
      }

      public string Descriptor
      {
         get { return _descriptor; }
      }
   }
}
