using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// Base of every program organization unit (POU): name, comment, place in the program.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(IlLadderPou))]
    [XmlInclude(typeof(GrafcetPou))]
    public abstract class ProgramOrganizationUnits : EntityId
    {
        private string _name;
        private string _comment;
        private int _pouIndex;
        private int _sectionNumber;
        private LanguageType _languageType;

        /// <summary>
        /// Creates a POU with a new identity.
        /// </summary>
        protected ProgramOrganizationUnits()
        {
            _name = string.Empty;
            _comment = string.Empty;
        }

        /// <summary>
        /// Creates a POU with the given identity.
        /// </summary>
        protected ProgramOrganizationUnits(Guid id)
            : base(id)
        {
            _name = string.Empty;
            _comment = string.Empty;
        }

        /// <summary>Name of the POU.</summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }

        /// <summary>Comment of the POU.</summary>
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, "Comment"); }
        }

        /// <summary>Position of the POU in its list (1-based where shown).</summary>
        public int PouIndex
        {
            get { return _pouIndex; }
            set { SetProperty(ref _pouIndex, value, "PouIndex"); }
        }

        /// <summary>Section number of the POU in the compiled program.</summary>
        public int SectionNumber
        {
            get { return _sectionNumber; }
            set { SetProperty(ref _sectionNumber, value, "SectionNumber"); }
        }

        /// <summary>Language of the POU.</summary>
        public LanguageType LanguageType
        {
            get { return _languageType; }
            set { SetProperty(ref _languageType, value, "LanguageType"); }
        }

        /// <summary>True when the POU is password protected.</summary>
        [XmlIgnore]
        public virtual bool IsProtected
        {
            get { return false; }
        }

        /// <summary>
        /// True for the POUs of the master task: every POU that is neither a free subroutine nor a user function (block).
        /// </summary>
        public bool IsMastPou()
        {
            return !(this is FreePou) && !(this is UserFunctionPou) && !(this is UserFunctionBlockPou);
        }

        /// <summary>
        /// Deep copy of the POU with a new identity.
        /// </summary>
        public ProgramOrganizationUnits Clone()
        {
            return CloneUnit();
        }

        /// <summary>
        /// Deep copy of the POU with a new identity, as its own kind.
        /// </summary>
        protected abstract ProgramOrganizationUnits CloneUnit();

        /// <summary>
        /// Moves the POU to <paramref name="pouIndex"/>.
        /// </summary>
        public virtual void UpdatePouIndex(int pouIndex)
        {
            PouIndex = pouIndex;
        }
    }
}
