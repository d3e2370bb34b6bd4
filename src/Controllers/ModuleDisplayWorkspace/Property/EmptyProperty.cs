namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// A named placeholder property that holds no value of its own. Valid therefore has nothing to
    /// check.
    /// </summary>
    public class EmptyProperty : AbstractProperty
    {
        /// <summary>
        /// Constructeur d'une propriété empty
        /// </summary>
        /// <param name="name">Nom</param>
        public EmptyProperty(string name)
            : base(name)
        {

        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="property"></param>
        public EmptyProperty(EmptyProperty property)
            : base(property)
        {
        }

        /// <summary>
        /// Function used to copy the object
        /// </summary>
        /// <returns></returns>
        public override AbstractProperty GetCopy()
        {
            // The copy keeps only what the AbstractProperty copy constructor carries over.
            return new EmptyProperty(this);
        }

        /// <summary>
        /// No value to verify
        /// </summary>
        public override void Valid()
        {
        }
    }
}
