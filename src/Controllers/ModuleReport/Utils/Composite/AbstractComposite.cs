/*
 * Holds a set of child components. Adding ignores null and duplicates, and removing ignores null
 * and absent children. The set does not keep insertion order.
 */
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Composite
{
    public abstract class AbstractComposite<TComponentType> : AbstractComponent where TComponentType : AbstractComponent
    {
        protected readonly HashSet<TComponentType> ChildrenComponent = new HashSet<TComponentType>();

        public void AddChild(TComponentType child)
        {
            if (child == null)
            {
                return;
            }

            if (ChildrenComponent.Contains(child))
            {
                return;
            }

            ChildrenComponent.Add(child);
        }

        public void RemoveChild(TComponentType child)
        {
            if (child == null)
            {
                return;
            }

            if (ChildrenComponent.Contains(child))
            {
                ChildrenComponent.Remove(child);
            }
        }
    }
}
