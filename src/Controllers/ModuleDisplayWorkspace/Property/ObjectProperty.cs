using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// A property with no value check, used where an element exposes an object without editing
    /// rules.
    /// </summary>
    public class ObjectProperty : AbstractProperty
    {
        /// <summary>
        /// Constructeur d'une propriété Object
        /// </summary>
        /// <param name="name">Nom</param>
        public ObjectProperty(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="property"></param>
        public ObjectProperty(ObjectProperty property)
            : base(property)
        {
        }

        /// <summary>
        /// Function used to copy the object
        /// </summary>
        /// <returns></returns>
        public override AbstractProperty GetCopy()
        {
            // Copying goes through the copy constructor, so AbstractProperty alone decides which
            // state is carried over.
            return new ObjectProperty(this);
        }
        /// <summary>
        /// Vérification de la validité de la valeur
        /// </summary>
        public override void Valid()
        {
        }
    }
}
