namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// What is dragged onto a program element: the address (descriptor) it is to take.
    /// </summary>
    public class DragableDatas
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DragableDatas"/> class.
        /// </summary>
        /// <param name="address">The dragged address.</param>
        public DragableDatas(string address)
        {
            Address = address;
        }

        /// <summary>
        /// Gets the dragged address.
        /// </summary>
        public string Address { get; private set; }
    }
}
