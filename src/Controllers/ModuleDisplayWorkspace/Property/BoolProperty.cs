/*
 * Holds a named boolean value, read and written through a typed view of the base value.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    public class BoolProperty : AbstractProperty
    {
        /// <summary>
        /// Starts as true when no value is given.
        /// </summary>
        public BoolProperty(string name)
            : this(name, true)
        {
        }

        public BoolProperty(string name, bool value)
            : base(name)
        {
            this.Value = value;
        }

        public BoolProperty(BoolProperty property)
            : base(property)
        {
        }

        public new bool Value
        {
            // Fails if the base value holds anything other than a bool.
            get { return (bool) base.Value; }
            set { base.Value = value; }
        }

        public override AbstractProperty GetCopy()
        {
            return new BoolProperty(this);
        }

        /// <summary>
        /// Empty because any bool is valid.
        /// </summary>
        public override void Valid()
        {
        }
    }
}
