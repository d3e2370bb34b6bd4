using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison.DisplayDecorators
{
    /// <summary>
    /// Turns a display page of the DoubleBarGraph template into the key and value pairs two projects are
    /// compared on.
    /// </summary>
    internal class DisplayDoubleBarGraphPageDataDecorator : DisplayPageDataDecoratorBase
    {
        /// <summary>
        /// Creates the decorator of <paramref name="pageData"/>.
        /// </summary>
        public DisplayDoubleBarGraphPageDataDecorator(ReportDisplayPageDoubleBarGraphData pageData)
            : base(pageData)
        {
        }
    }
}
