/*
 * Builds IL lines for subroutine POUs, titling each line with "SR" plus the subroutine number and
 * with the current rung before pushing it. The event variant also appends its address to the POU
 * title, while the fast and free variants keep the base titles unchanged.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder
{
    public abstract class SubroutineIlCodeBuilder : PouIlCodeBuilder
    {
        public string SubroutineNumber { get; private set; }

        protected SubroutineIlCodeBuilder(int sectionNumber, string subroutineNumber) : base(sectionNumber)
        {
            SubroutineNumber = subroutineNumber;
        }

        public override void AddIlLadderIlLine(string ilLine)
        {
            IlLine = ilLine;
            // The subroutine number is used exactly as given, so subroutine "5" yields the POU
            // title "SR5".
            PouTitle = string.Format("SR{0}", SubroutineNumber);
            RungTitle = string.Format("{0} {1}", JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Rung, CurrentRungIndex);
            PushIlLine();
        }
    }

    public class EventPouIlCodeBuilder : SubroutineIlCodeBuilder
    {
        public string Address { get; private set; }

        public EventPouIlCodeBuilder(int sectionNumber, string subroutineNumber, string address) : base(sectionNumber, subroutineNumber)
        {
            Address = address;
        }

        public override void AddIlLadderIlLine(string ilLine)
        {
            IlLine = ilLine;
            // An event subroutine "5" with address A gives "SR5 - A"; the rung title is built as
            // in the base class.
            PouTitle = string.Format("SR{0} - {1}", SubroutineNumber, Address);
            RungTitle = string.Format("{0} {1}", JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Rung, CurrentRungIndex);
            PushIlLine();
        }
    }

    public class FastPouIlCodeBuilder : SubroutineIlCodeBuilder
    {
        public FastPouIlCodeBuilder(int sectionNumber, string subroutineNumber) : base(sectionNumber, subroutineNumber)
        {
        }
    }

    public class FreePouIlCodeBuilder : SubroutineIlCodeBuilder
    {
        public FreePouIlCodeBuilder(int sectionNumber, string subroutineNumber) : base(sectionNumber, subroutineNumber)
        {
        }
    }
}
