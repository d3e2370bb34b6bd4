namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    /// <summary>
    /// Define export or import format.
    /// Either be Xml or Xls.
    /// This Format is linked to the transformation file use.
    /// </summary>
    public enum ImportExportFormat
    {
        /// <summary>
        /// The explicit values keep each format tied to its transformation file even if members are
        /// reordered.
        /// </summary>
        Xml = 0,
        Xls = 1
    }
}
