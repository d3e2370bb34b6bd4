/*
 * Base for options that carry an insertion order, set once in the constructor and exposed
 * read-only. It does no sorting or validation itself.
 */
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public abstract class OrderedOptionViewModel : ViewModelBase
    {
        private readonly int _insertionOrder;

        public int InsertionOrder
        {
            get { return _insertionOrder; }
        }

        public OrderedOptionViewModel(int insertionOrder)
        {
            _insertionOrder = insertionOrder;
        }
    }
}
