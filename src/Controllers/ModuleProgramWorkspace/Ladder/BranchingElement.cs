namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder
{
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    /// <summary>
    /// This class represent a ladder element on which we must apply some modification in the context of a branching cut & drop operation.
    /// </summary>
    public class BranchingElement
    {
        #region Properties

        /// <summary>
        /// Gets the instance of the ladder element
        /// </summary>
        public LadderElementViewModel LadderItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating the initial connection of an existing ladder element
        /// </summary>
        public Connections InitialConnection
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the ladder element was created for the operation.
        /// </summary>
        public bool IsCreated
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating the ladder element up (if it exists) used to compute the correct connections when update is required.
        /// </summary>
        public LadderElementViewModel UpNeighbour
        {
            get;
            set;
        }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="BranchingElement" /> class.
        /// </summary>
        /// <param name="item">Instance of the ladder element</param>
        /// <param name="isCreated">Specify if the element exists or was created by the command.</param>
        public BranchingElement(LadderElementViewModel item, bool isCreated)
        {
            this.LadderItem = item;
            this.IsCreated = isCreated;

            // If the element is not created, store the initial state of connection
            if (isCreated == false)
            {
                // Only existing elements keep a snapshot, so for a created element
                // InitialConnection stays None and every restore or apply below leaves it alone.
                this.InitialConnection = this.LadderItem.Connections;
            }
        }

        /// <summary>
        /// Restore connections to their initial states.
        /// </summary>
        public void RestoreConnection()
        {
            if (this.IsCreated == false)
            {
                // If the element has lost its right link during the operation, the stored right
                // connect is dropped so the restore does not bring back a link that no longer
                // exists.
                if (this.LadderItem.IsRightConnected == false)
                {
                    this.LadderItem.Connections = this.InitialConnection & (~Connections.RightConnect);
                }
                else
                {
                    this.LadderItem.Connections = this.InitialConnection;

                    // Storing initializal connection additionally is a temporary workaround to remove the root cause of RestoreConnection nNot working issue while clearing cross branch element coonnection
                    this.LadderItem.StoreInitialConnection();
                }

                // Delete virtual connection on the item
                this.LadderItem.VirtualConnections = Connections.None;

                // The up neighbour is brought back into step after the restore, because its down
                // connect depends on this element's up connect.
                this.UpdateUpNeighbourConnection();
            }
        }

        /// <summary>
        /// Apply connection after computing.
        /// </summary>
        /// <param name="connection">The result of the connection computation on the input element</param>
        public void ApplyConnection(Connections connection)
        {
            if (this.IsCreated == false)
            {
                this.LadderItem.Connections = connection;

                // In case we apply a virtual left connect on a ladder element from a selected element,
                // in this case we must put its virtual connection to Left in order to have its left port grayed out in a multiple choices case,
                // use in the computation in order to determine top and bottom connect on its up and down neighbour
                if ((this.InitialConnection & Connections.LeftConnect) == Connections.None)
                {
                    this.LadderItem.VirtualConnections = Connections.LeftConnect;
                }

                // Update ladder element up neighbour connection
                this.UpdateUpNeighbourConnection();
            }
        }

        /// <summary>
        /// Validate the virtual connection
        /// </summary>
        public void ValidateConnection()
        {
            // Confirming the operation turns virtual links into nothing; the real Connections set
            // by ApplyConnection are kept.
            this.LadderItem.VirtualConnections = Connections.None;

            if (this.UpNeighbour != null)
            {
                this.UpNeighbour.VirtualConnections = Connections.None;
            }
        }

        /// <summary>
        /// Update the connection of up neighbour
        /// </summary>
        private void UpdateUpNeighbourConnection()
        {
            // Without an up neighbour, this element's up connect has nothing to pair with, so no
            // adjustment is made.
            if (this.UpNeighbour != null)
            {
                // If the moved element is no more connected to upper branch, and it has a neigbour up
                // We must restore the down connection of its up
                if (this.LadderItem.IsUpConnected && !this.UpNeighbour.IsDownConnected)
                {
                    // The up neighbour gets DownConnect only when it does not have it yet, so the
                    // neighbour's down connect keeps matching this element's up connect.
                    this.UpNeighbour.Connections |= Connections.DownConnect;
                }
                else if (!this.LadderItem.IsUpConnected && this.UpNeighbour.IsDownConnected)
                {
                    // If the moved element had a connection on top with its neighbour up without down, we must disabled this connection.
                    // For instance, when moving an element that is middle connected on a branch containing only a ladder element with two choices.
                    this.UpNeighbour.Connections &= ~Connections.DownConnect;
                    // The neighbour's virtual marks are cleared as well, because its down link has
                    // just been removed.
                    this.UpNeighbour.VirtualConnections = Connections.None;
                }
            }
        }
    }
}
