using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// An IL/ladder POU that is a numbered subroutine (SRn), possibly run on an event.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(FreePou))]
    [XmlInclude(typeof(EventPou))]
    [XmlInclude(typeof(PeriodicPou))]
    public abstract class Subroutine : IlLadderPou
    {
        private int _number;
        private string _linkedEvent;

        /// <summary>Creates an empty subroutine.</summary>
        protected Subroutine()
        {
        }

        /// <summary>Creates an empty subroutine with a name.</summary>
        protected Subroutine(string name)
            : base(name)
        {
        }

        /// <summary>Creates an empty subroutine with a number.</summary>
        protected Subroutine(int number)
        {
            _number = number;
        }

        /// <summary>
        /// <paramref name="source"/> turned into this kind of subroutine: same identity, values and
        /// rungs; a subroutine keeps its number and linked event.
        /// </summary>
        protected Subroutine(IlLadderPou source)
            : base(source.Id)
        {
            CopyValues(source);
            foreach (var rung in source.RungEntities)
            {
                RungEntities.Add(rung);
            }
            CopySubroutine(source);
        }

        /// <summary>Deep copy of <paramref name="source"/> with the identity <paramref name="id"/>.</summary>
        protected Subroutine(IlLadderPou source, Guid id)
            : base(source, id)
        {
            CopySubroutine(source);
        }

        /// <summary>Number n of the subroutine SRn.</summary>
        public int Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value, "Number"); }
        }

        /// <summary>Address of the object whose event runs the subroutine (empty: none).</summary>
        public string LinkedEvent
        {
            get { return _linkedEvent; }
            set { SetProperty(ref _linkedEvent, value, "LinkedEvent"); }
        }

        private void CopySubroutine(IlLadderPou source)
        {
            var subroutine = source as Subroutine;
            if (subroutine != null)
            {
                _number = subroutine.Number;
                _linkedEvent = subroutine.LinkedEvent;
            }
        }
    }
}
