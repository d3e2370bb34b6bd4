/*
 * Holds a grafcet chart as a flat list of elements whose links point at each other, and deep
 * copies it. The copy constructor works in two passes: it first copies every element without links
 * and records each original against its copy, then rebuilds every link through that record. This
 * way the new chart never points at elements of the source. CloneUnit goes through this
 * constructor, and GetAllIlLadderPous collects the step and transition POUs from the current
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A POU written as a grafcet chart: steps, transitions, forks and junctions.
    /// </summary>
    [Serializable]
    public class GrafcetPou : ProgramOrganizationUnits
    {
        /// <summary>
        /// Never null: the Elements setter swaps null for an empty collection.
        /// </summary>
        private ObservableCollection<IGrafcetElement> _elements = new ObservableCollection<IGrafcetElement>();

        /// <summary>Creates an empty chart.</summary>
        public GrafcetPou()
        {
            // The copy constructor runs this first and then overwrites it with the source's
            // language type.
            LanguageType = LanguageType.Grafcet;
        }

        /// <summary>
        /// Deep copy of <paramref name="source"/> with new identities: every element is copied
        /// (with the POUs of steps and transitions) and the links join the copies.
        /// </summary>
        public GrafcetPou(GrafcetPou source)
            : this()
        {
            Name = source.Name;
            Comment = source.Comment;
            PouIndex = source.PouIndex;
            SectionNumber = source.SectionNumber;
            LanguageType = source.LanguageType;

            // All copies must exist before any link is rebuilt, because an element can link to one
            // that comes later in the list.
            var copies = new Dictionary<IGrafcetElement, IGrafcetElement>();
            foreach (var element in source.Elements)
            {
                var copy = CopyElement(element);
                copies[element] = copy;
                _elements.Add(copy);
            }
            // A link to an element that is not in source.Elements, or a null link, becomes null,
            // so the copy never keeps a reference into the source chart.
            Func<IGrafcetElement, IGrafcetElement> map = e => e != null && copies.ContainsKey(e) ? copies[e] : null;
            foreach (var element in source.Elements)
            {
                var copy = copies[element];
                // CopyElement returns the same concrete type as the original, so the copy
                // implements the same link interfaces and the casts below match.
                var singleIn = element as IGrafcetSingleInputElement;
                if (singleIn != null)
                {
                    ((IGrafcetSingleInputElement)copy).From = map(singleIn.From);
                }
                var singleOut = element as IGrafcetSingleOutputElement;
                if (singleOut != null)
                {
                    ((IGrafcetSingleOutputElement)copy).To = map(singleOut.To);
                }
                var multipleIn = element as IGrafcetMultipleInputsElement;
                if (multipleIn != null)
                {
                    // Every entry is added, unmapped ones as null, so the copy's lists keep the
                    // count and order of the source's lists.
                    foreach (var from in multipleIn.From)
                    {
                        ((IGrafcetMultipleInputsElement)copy).From.Add(map(from));
                    }
                }
                var multipleOut = element as IGrafcetMultipleOutputsElement;
                if (multipleOut != null)
                {
                    foreach (var to in multipleOut.To)
                    {
                        ((IGrafcetMultipleOutputsElement)copy).To.Add(map(to));
                    }
                }
            }
        }

        /// <summary>Elements of the chart.</summary>
        [XmlIgnore]
        public ObservableCollection<IGrafcetElement> Elements
        {
            get { return _elements; }
            set
            {
                // Replacing the collection raises a change for Elements as a whole; the old
                // collection's item events are not forwarded.
                _elements = value ?? new ObservableCollection<IGrafcetElement>();
                RaisePropertyChanged("Elements");
            }
        }

        /// <summary>The POUs of the steps and of the transitions.</summary>
        [XmlIgnore]
        public IEnumerable<IlLadderPou> GetAllIlLadderPous
        {
            get
            {
                // Lazy: each enumeration reads the current elements. Step POUs come first, then
                // transition POUs, each in element order, and null POUs are skipped.
                return _elements.OfType<GrafcetNodeStep>().Select(s => (IlLadderPou)s.StepIlLadderPou)
                                .Concat(_elements.OfType<GrafcetTransition>().Select(t => t.TransitionPou))
                                .Where(p => p != null);
            }
        }

        /// <inheritdoc/>
        protected override ProgramOrganizationUnits CloneUnit()
        {
            return new GrafcetPou(this);
        }

        /// <summary>
        /// Elements of the chart of type <typeparamref name="T"/>.
        /// </summary>
        public IEnumerable<T> GetElementsOfType<T>()
        {
            return _elements.OfType<T>();
        }

        /// <summary>
        /// Steps and transitions get fresh POU copies and fresh instruction lists, but the Guid
        /// keys of CompiledInstructions are kept unchanged. Forks and junctions are created bare,
        /// and their links are filled in by the caller.
        /// </summary>
        private static IGrafcetElement CopyElement(IGrafcetElement element)
        {
            var step = element as GrafcetNodeStep;
            if (step != null)
            {
                return new GrafcetNodeStep(step.Row, step.Column, 0)
                {
                    Index = step.Index,
                    IsInitialStep = step.IsInitialStep,
                    StepIlLadderPou = step.StepIlLadderPou == null ? null : new GrafcetStepPou(step.StepIlLadderPou),
                    CompiledInstructions = step.CompiledInstructions.ToDictionary(p => p.Key, p => new List<string>(p.Value))
                };
            }
            var transition = element as GrafcetTransition;
            if (transition != null)
            {
                return new GrafcetTransition(transition.Row, transition.Column)
                {
                    Index = transition.Index,
                    LabelIndex = transition.LabelIndex,
                    TransitionPou = transition.TransitionPou == null ? null : transition.TransitionPou.Clone(),
                    CompiledInstructions = transition.CompiledInstructions.ToDictionary(p => p.Key, p => new List<string>(p.Value))
                };
            }
            if (element is GrafcetOrFork) return new GrafcetOrFork();
            if (element is GrafcetAndFork) return new GrafcetAndFork();
            if (element is GrafcetOrJunction) return new GrafcetOrJunction();
            if (element is GrafcetAndJunction) return new GrafcetAndJunction();
            // Any element kind not tested above stops the whole chart copy.
            throw new NotSupportedException(string.Format("Grafcet element of kind {0} cannot be copied", element.ElementType));
        }
    }
}
