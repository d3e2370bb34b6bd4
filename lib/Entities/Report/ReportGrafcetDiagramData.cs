using System.Windows;
using System.Windows.Media.Imaging;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The drawn diagram of a Grafcet POU: its picture, the size of one cell of the grid and the controller that
    /// drew it.
    /// </summary>
    public class ReportGrafcetDiagramData
    {
        /// <summary>Gets or sets the picture of the diagram.</summary>
        public WriteableBitmap ImageBuffer { get; set; }

        /// <summary>Gets or sets the size of one cell of the diagram's grid.</summary>
        public Size CellSize { get; set; }

        /// <summary>Gets or sets the controller that drew the diagram.</summary>
        public object Controller { get; set; }
    }
}
