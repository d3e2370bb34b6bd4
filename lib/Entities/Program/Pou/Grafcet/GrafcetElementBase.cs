using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// Common part of the grafcet elements: identity, change notification and the walks along the links.
    /// </summary>
    [Serializable]
    public abstract class GrafcetElementBase : EntityId, IGrafcetElement
    {
        /// <summary>Creates an element with a new identity.</summary>
        protected GrafcetElementBase()
        {
        }

        /// <summary>Kind of the element.</summary>
        public abstract GrafcetElementType ElementType { get; }

        object IGrafcetElement.From
        {
            get { return LinksFrom; }
        }

        object IGrafcetElement.To
        {
            get { return LinksTo; }
        }

        /// <summary>Element or list of elements linked above.</summary>
        protected abstract object LinksFrom { get; }

        /// <summary>Element or list of elements linked below.</summary>
        protected abstract object LinksTo { get; }

        /// <summary>
        /// Elements of kind <paramref name="typeToFind"/> reached by following the links below
        /// (through every branch); the walk stops on each element found.
        /// </summary>
        public IList<IGrafcetElement> FindElementsTo(GrafcetElementType typeToFind, bool skipSelf)
        {
            var result = new List<IGrafcetElement>();
            if (!skipSelf && ElementType == typeToFind)
            {
                result.Add(this);
                return result;
            }
            foreach (var next in Linked(LinksTo))
            {
                Walk(next, typeToFind, true, result, new HashSet<IGrafcetElement>());
            }
            return result;
        }

        /// <summary>
        /// Elements of kind <paramref name="typeToFind"/> reached by following the links above
        /// (through every branch); the walk stops on each element found.
        /// </summary>
        public IList<IGrafcetElement> FindElementsFrom(GrafcetElementType typeToFind, bool skipSelf)
        {
            var result = new List<IGrafcetElement>();
            if (!skipSelf && ElementType == typeToFind)
            {
                result.Add(this);
                return result;
            }
            foreach (var previous in Linked(LinksFrom))
            {
                Walk(previous, typeToFind, false, result, new HashSet<IGrafcetElement>());
            }
            return result;
        }

        /// <summary>
        /// The forks and junctions met below the element before the next step or transition.
        /// </summary>
        public IList<IGrafcetElement> GetOperatorsLinkedTo()
        {
            return Operators(true);
        }

        /// <summary>
        /// The forks and junctions met above the element before the previous step or transition.
        /// </summary>
        public IList<IGrafcetElement> GetOperatorsLinkedFrom()
        {
            return Operators(false);
        }

        /// <summary>
        /// True for forks and junctions.
        /// </summary>
        internal static bool IsOperator(IGrafcetElement element)
        {
            return element is IGrafcetMultipleInputsElement || element is IGrafcetMultipleOutputsElement;
        }

        /// <summary>
        /// The elements one link holds: none, one, or the list of a fork or junction.
        /// </summary>
        internal static IEnumerable<IGrafcetElement> Linked(object link)
        {
            var single = link as IGrafcetElement;
            if (single != null)
            {
                return new[] { single };
            }
            var many = link as IEnumerable<IGrafcetElement>;
            return many != null ? many.Where(e => e != null) : Enumerable.Empty<IGrafcetElement>();
        }

        private List<IGrafcetElement> Operators(bool down)
        {
            var result = new List<IGrafcetElement>();
            var current = Linked(down ? LinksTo : LinksFrom).FirstOrDefault();
            while (current != null && IsOperator(current) && !result.Contains(current))
            {
                result.Add(current);
                current = Linked(down ? current.To : current.From).FirstOrDefault();
            }
            return result;
        }

        private static void Walk(IGrafcetElement element, GrafcetElementType typeToFind, bool down, List<IGrafcetElement> result, HashSet<IGrafcetElement> visited)
        {
            if (!visited.Add(element))
            {
                return;
            }
            if (element.ElementType == typeToFind)
            {
                result.Add(element);
                return;
            }
            foreach (var next in Linked(down ? element.To : element.From))
            {
                Walk(next, typeToFind, down, result, visited);
            }
        }
    }
}
