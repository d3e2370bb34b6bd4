/*
 * Declares the comparison manager: four Compute calls for IL lines and for software, hardware and
 * display configuration, each with a matching diff property.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison
{
    public interface IProjectComparisonManager
    {
        IlLinesDiff IlLineDiffs { get; }

        SoftwareObjectsDiff SoftwareConfigurationDiffs { get; }

        HardwareObjectsDiff HardwareConfigurationDiffs { get; }

        DisplayObjectsDiff DisplayConfigurationDiffs { get; }

        void ComputeIlLines();

        void ComputeSoftwareConfiguration();

        void ComputeHardwareConfiguration();

        void ComputeDisplayConfiguration();
    }
}
