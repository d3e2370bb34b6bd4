namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet
{
    /// <summary>
    /// Constant needed for the Grafcet manipulation
    /// </summary>
    public static class GrafcetConstants
    {       
        #region Grafcet position

        /// <summary>
        ///     Diagram vertical offset
        /// </summary>
        public const int DiagramVerticalOffset = 180;

        /// <summary>
        ///     Diagram horizontal offset
        /// </summary>
        public const int DiagramHorizontalOffset = 20;
              
        #endregion

        #region Grafcet rendering constants

        /// <summary>
        /// Cell placement's error margin value (estimated to less than 1 cell)
        /// </summary>
        public const int ColumnsLost = 1;

        /// <summary>
        /// Cell placement's error margin value (estimated to less than 1 cell)
        /// </summary>
        public const int RowsLost = 1;

        /// <summary>
        ///     Column count in the grid
        /// </summary>
        public const int ColumnCount = 11;

        /// <summary>
        ///     Cell width
        /// </summary>
        public const int CellWidth = 220;

        /// <summary>
        ///     Cell height
        /// </summary>
        public const int CellHeight = 220;

        /// <summary>
        ///     Cell step height
        /// </summary>
        public const int CellStepHeight = 100;

        /// <summary>
        ///     Cell transition height
        /// </summary>
        public const int CellTransitionHeight = 120;

        /// <summary>
        /// Default grafcet node width (step, transition...)
        /// </summary>
        public const int DefaultNodeWidth = CellWidth;

        /// <summary>
        /// Cell height of the location spot
        /// </summary>
        public const int CellLocationSpotHeight = 50;

        /// <summary>
        /// Cell width of the location spot
        /// </summary>
        public const int CellLocationSpotWidth = 50;

        /// <summary>
        /// Column Lost workaround Offset
        /// </summary>
        public const int OperatorPositionOffset = -1;

        /// <summary>
        /// Column Lost workaround Offset
        /// </summary>
        public const int OperatorSizeOffset = 2;

        /// <summary>
        /// Amount of grafcet row
        /// </summary>
        public const int MaxGrafcetRow = 32;

        /// <summary>
        /// Amount of grafcet column
        /// </summary>
        public const int MaxGrafcetColumn = 32;
        #endregion                

        #region Grafcet size rendering constants

        /// <summary>
        ///     Grafcet's standard step height
        /// </summary>
        public const int GrafcetNodeStepHeight = 80;

        /// <summary>
        ///     Grafcet's standard step width
        /// </summary>
        public const int GrafcetNodeStepWidth = 200;

        /// <summary>
        ///     Grafcet's standard transition height
        /// </summary>
        public const int GrafcetNodeTransitionHeight = 10;

        /// <summary>
        ///     Grafcet's standard transition width
        /// </summary>
        public const int GrafcetNodeTransitionWidth = 40;

        /// <summary>
        ///     Grafcet's standard OR fork/junction height
        /// </summary>
        public const int GrafcetNodeOrForkHeight = 4;

        /// <summary>
        ///     Grafcet's standard AND fork/junction height
        /// </summary>
        public const int GrafcetNodeAndForkHeight = 8;

        /// <summary>
        /// Grafcet's standard OR fork/junction height
        /// </summary>
        public const int GrafcetNodeOrJunctionHeight = 4;

        /// <summary>
        /// Grafcet's standard AND fork/junction height
        /// </summary>
        public const int GrafcetNodeAndJunctionHeight = 8;        

        #endregion
    }
}
