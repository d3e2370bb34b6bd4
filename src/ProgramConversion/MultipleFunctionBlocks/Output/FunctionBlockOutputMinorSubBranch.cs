/*
 * Sorts the ladder cells of one function block output sub branch into groups, then moves or
 * rebuilds them in place. The groups are an action element (the main output), an optional
 * connector in the leftmost column, the cells above that connector in the same column, and all
 * remaining cells. Shift methods move these groups one row down or one column right, and the
 * active variants also insert a Branch cell at or beside the connector. Other methods pad the
 * output out to a given column with Branch cells, replace the output with a Branch cell, or delete
 * a whole row or column. Steps that touch the connector run only if the constructor found one.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
	using System.Collections.Generic;
	using System.Linq;

	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program;
	using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

	/// <summary>
	/// The function block output branch minor sub branch.
	/// </summary>
	public class FunctionBlockOutputMinorSubBranch : IFunctionBlockOutputMinorSubBranch
	{
		/// <summary>
		/// Gets or sets the minor sub branch connector.
		/// </summary>
		private LadderElementViewModel MinorSubBranchConnector
		{
			// Null when no cell in the minimum column has both RightHorizontal and RightVertical
			// set.
			get;
			set;
		}

		/// <summary>
		/// Gets the minor sub branch vertical connectors.
		/// </summary>
		public IList<LadderElementViewModel> MinorSubBranchVerticalConnectors
		{
			// Starts as the cells above the connector in its column, and the active shifts append
			// their new Branch cell here, so a later passive shift moves that cell as well.
			get;
			private set;
		}

		/// <summary>
		/// Gets the main output.
		/// </summary>
		public FunctionBlockJunction MainOutput
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the ladder elements view model.
		/// </summary>
		public IList<LadderElementViewModel> LadderElementsViewModel
		{
			// Holds every cell, including Branch cells added later; RemoveColumn and RemoveRow
			// edit only this list.
			get;
			private set;
		}

		/// <summary>
		/// Gets the sub branch ladders view model.
		/// </summary>
		public IList<LadderElementViewModel> SubBranchLaddersViewModel
		{
			// Cells that are neither the connector, the main output, nor a vertical connector;
			// every shift method moves these along with the output.
			get;
			private set;
		}

		/// <summary>
		/// Gets the connection column.
		/// </summary>
		public int ConnectionColumn
		{
			get
			{
				return this.MinorSubBranchConnector.Column;
			}
		}

		/// <summary>
		/// Gets the sub branch index.
		/// </summary>
		public int SubBranchIndex
		{
			get;
			private set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionBlockOutputMinorSubBranch"/> class.
		/// </summary>
		/// <param name="subBranchIndex">
		/// The sub branch index.
		/// </param>
		/// <param name="ladderEntities">
		/// The ladder entities.
		/// </param>
		/// <param name="tempAddresses">
		/// The temporary addresses.
		/// </param>
		public FunctionBlockOutputMinorSubBranch(int subBranchIndex, IEnumerable<LadderEntity> ladderEntities, IEnumerable<string> tempAddresses)
		{
            this.SubBranchIndex = subBranchIndex;
			this.LadderElementsViewModel = new List<LadderElementViewModel>(ladderEntities.Select(l => new LadderElementViewModel(l, null, false)));
			this.MinorSubBranchVerticalConnectors = new List<LadderElementViewModel>();
			this.SubBranchLaddersViewModel = new List<LadderElementViewModel>();

			////finding the connection
		    var minColumn = this.LadderElementsViewModel.Min(l => l.Column);
			var mainOutput = this.LadderElementsViewModel.First(l => ProgramElementTypeHelper.IsAction(l.ElementType));
			// The junction is flagged when the output's descriptor appears among tempAddresses.
			this.MainOutput = new FunctionBlockJunction(mainOutput, tempAddresses.Contains(mainOutput.Entity.Descriptor));
			// Both flag tests must pass, so a leftmost cell with only RightHorizontal is not taken
			// as the connector; the first match wins.
			this.MinorSubBranchConnector = this.LadderElementsViewModel.FirstOrDefault(l => l.Column == minColumn && ((l.Connections & Connections.RightHorizontal) == Connections.RightHorizontal) && ((l.Connections & Connections.RightVertical) == Connections.RightVertical));

			if (this.MinorSubBranchConnector != null)
			{
				// Example: connector at row 3 in column 0; cells at rows 0 to 2 of column 0 become
				// vertical connectors, and cells below row 3 do not.
				foreach (LadderElementViewModel ladderElementViewModel in this.LadderElementsViewModel.Where(l => l.Column == minColumn && l.Row < this.MinorSubBranchConnector.Row))
				{
					this.MinorSubBranchVerticalConnectors.Add(ladderElementViewModel);
				}
			}

			foreach (LadderElementViewModel ladderViewModel in this.LadderElementsViewModel)
			{
				// Cells are matched by entity equality through the same Equals overload with false
				// in all three checks, not by view model reference.
				if (this.MinorSubBranchConnector != null && ladderViewModel.Entity.Equals(this.MinorSubBranchConnector.Entity, false))
					continue;
				if (this.MainOutput != null && this.MainOutput.Entity.Equals(ladderViewModel.Entity, false))
					continue;
				// A cell joins the sub branch list only if it equals none of the vertical
				// connectors.
				if (this.MinorSubBranchVerticalConnectors.All(v => !v.Entity.Equals(ladderViewModel.Entity, false)))
					this.SubBranchLaddersViewModel.Add(ladderViewModel);
			}
		}

		/// <summary>
		/// Shifts the vertical branch active action.
		/// </summary>
		public void ShiftVerticalBranchActiveAction()
		{
			if (this.MinorSubBranchConnector != null)
			{
				#region Create Last Sub Branch For Active Action

				// The new cell takes the connector's old position with both vertical links, and
				// the connector then moves down one row, so the column stays joined top to bottom.
				LadderEntity newSubBranchLadder = new LadderEntity
				{
					Row = this.MinorSubBranchConnector.Row,
					Column = this.MinorSubBranchConnector.Column,
					ElementType = ProgramElementTypes.Branch,
					ElementName = ProgramElementTypes.Branch.ToString().ToUpperInvariant(),
					ChosenConnection = Connections.LeftVertical | Connections.RightVertical
				};
				this.LadderElementsViewModel.Add(new LadderConnectorViewModel(newSubBranchLadder, null, false));

				this.MinorSubBranchVerticalConnectors.Add(this.LadderElementsViewModel.Last());

				#endregion

				this.MinorSubBranchConnector.Row += 1;
			}
			// Output and sub branch cells move down one row; unlike the passive variant, the
			// existing vertical connectors stay where they are.
			this.MainOutput.ViewModel.Row += 1;
			foreach (LadderElementViewModel ladder in this.SubBranchLaddersViewModel)
			{
				ladder.Row += 1;
			}
		}

		/// <summary>
		/// Shifts the vertical branch passive action.
		/// </summary>
		public void ShiftVerticalBranchPassiveAction()
		{
			if (this.MinorSubBranchConnector != null)
			{
				// Passive shift adds no cell and moves every group, connector included, down one
				// row.
				this.MinorSubBranchConnector.Row += 1;
			}
			this.MainOutput.ViewModel.Row += 1;
			foreach (LadderElementViewModel ladder in this.SubBranchLaddersViewModel)
			{
				ladder.Row += 1;
			}
			foreach (LadderElementViewModel ladderElement in this.MinorSubBranchVerticalConnectors)
			{
				ladderElement.Row += 1;
			}
		}

		/// <summary>
		/// Shifts the horizontal branch active action.
		/// </summary>
		public void ShiftHorizontalBranchActiveAction()
		{
			if (this.MinorSubBranchConnector != null)
			{
				#region Create Last Sub Branch For Active Action

				// The new horizontal Branch cell sits one column right of the connector, which
				// itself stays put, while the output and sub branch cells move right into line
				// behind it.
				LadderEntity newSubBranchLadder = new LadderEntity
				{
					Row = this.MinorSubBranchConnector.Row,
					Column = this.MinorSubBranchConnector.Column + 1,
					ElementType = ProgramElementTypes.Branch,
					ElementName = ProgramElementTypes.Branch.ToString().ToUpperInvariant(),
					ChosenConnection = Connections.LeftHorizontal | Connections.RightHorizontal
				};
				this.LadderElementsViewModel.Add(new LadderConnectorViewModel(newSubBranchLadder, null, false));

				this.MinorSubBranchVerticalConnectors.Add(this.LadderElementsViewModel.Last());

				#endregion
			}
			this.MainOutput.ViewModel.Column += 1;
			foreach (LadderElementViewModel ladder in this.SubBranchLaddersViewModel)
			{
				ladder.Column += 1;
			}
		}

		/// <summary>
		/// Shifts the horizontal branch passive action.
		/// </summary>
		public void ShiftHorizontalBranchPassiveAction()
		{
			if (this.MinorSubBranchConnector != null)
			{
				// Passive shift adds no cell and moves every group, connector included, one column
				// right.
				this.MinorSubBranchConnector.Column += 1;
			}
			this.MainOutput.ViewModel.Column += 1;
			foreach (LadderElementViewModel ladder in this.SubBranchLaddersViewModel)
			{
				ladder.Column += 1;
			}
			foreach (LadderElementViewModel ladderElement in this.MinorSubBranchVerticalConnectors)
			{
				ladderElement.Column += 1;
			}
		}

		/// <summary>
		/// Shifts the fixed main output in new column and complete.
		/// </summary>
		/// <param name="maxColumn">
		/// The max column.
		/// </param>
		public void ShiftFixedMainOutputInNewColumnAndComplete(int maxColumn)
		{

			int column = this.MainOutput.ViewModel.Column;
			int width = this.MainOutput.ViewModel.Width;
			// The output's right edge is column + width - 1. Example: column 2, width 1, maxColumn
			// 5 gives 2 < 5, so padding runs; when the edge already reaches maxColumn nothing
			// changes.
			if (column + width - 1 < maxColumn)
			{
				#region Create Fixed Sub Branch For Main Output - MUST BE PARTIAL

				// The first Branch cell keeps the output's own connections plus RightHorizontal,
				// so whatever joined the output now joins this cell.
				LadderEntity newSubBranchLadder = new LadderEntity
				{
					Row = this.MainOutput.ViewModel.Row,
					Column = column,
					ElementType = ProgramElementTypes.Branch,
					ElementName = ProgramElementTypes.Branch.ToString().ToUpperInvariant(),
					ChosenConnection = this.MainOutput.ViewModel.Connections
				};
				newSubBranchLadder.ChosenConnection |= Connections.RightHorizontal;
				this.LadderElementsViewModel.Add(new LadderConnectorViewModel(newSubBranchLadder, null, false));

				#endregion

				this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());
				// Places the output so its right edge lands on maxColumn; in the example it moves
				// to 5 - 1 + 1 = 5.
				this.MainOutput.ViewModel.Column = maxColumn - width + 1;

				// Last() is the Branch cell just added at the output's old column, so filling
				// starts one column to its right; in the example columns 3 and 4 get horizontal
				// Branch cells.
				int startColumn = this.LadderElementsViewModel.Last().Column + 1;
				for (var i = startColumn; i < this.MainOutput.ViewModel.Column; i++)
				{
					#region Create Fixed Sub Branch For Main Output - MUST BE PARTIAL

					LadderEntity newSubBranchLadder2 = new LadderEntity
					{
						Row = this.MainOutput.ViewModel.Row,
						Column = i,
						ElementType = ProgramElementTypes.Branch,
						ElementName = ProgramElementTypes.Branch.ToString().ToUpperInvariant(),
						ChosenConnection = Connections.LeftHorizontal | Connections.RightHorizontal
					};
					this.LadderElementsViewModel.Add(new LadderConnectorViewModel(newSubBranchLadder2, null, false));

					#endregion

					this.SubBranchLaddersViewModel.Add(this.LadderElementsViewModel.Last());
				}
			}
		}

		/// <summary>
		/// Converts the output junction.
		/// </summary>
		public void ConvertOutputJunction()
		{
			#region Create Output Branch

			// The Branch cell copies the output's position and connections plus RightHorizontal,
			// so the wiring through that cell remains after the output is taken out.
			LadderEntity newSubBranchLadder = new LadderEntity
			{
				Row = this.MainOutput.ViewModel.Row,
				Column = this.MainOutput.ViewModel.Column,
				ElementType = ProgramElementTypes.Branch,
				ElementName = ProgramElementTypes.Branch.ToString().ToUpperInvariant(),
				ChosenConnection = this.MainOutput.ViewModel.Connections | Connections.RightHorizontal
			};
			this.LadderElementsViewModel.Add(new LadderConnectorViewModel(newSubBranchLadder, null, false));

			#endregion
			// MainOutput still refers to the removed view model, so later calls that change its
			// Row or Column no longer affect LadderElementsViewModel.
			this.LadderElementsViewModel.Remove(this.MainOutput.ViewModel);
		}

		/// <summary>
		/// Removes the column.
		/// </summary>
		/// <param name="columnNumber">
		/// The column number.
		/// </param>
		public void RemoveColumn(int columnNumber)
		{
		    // The matches are copied to a list first because removing from LadderElementsViewModel
		    // while enumerating the Where query would throw.
		    var toRemove = this.LadderElementsViewModel.Where(l => l.Column == columnNumber).ToList();
			foreach (LadderElementViewModel l in toRemove)
			{
				this.LadderElementsViewModel.Remove(l);
			}
		    // Cells right of the removed column move left by one; example: removing column 2 moves
		    // a cell at column 3 to column 2.
		    var toUpdate = this.LadderElementsViewModel.Where(l => l.Column > columnNumber).ToList();
			foreach (LadderElementViewModel l in toUpdate)
			{
				l.Column -= 1;
			}
		}

		/// <summary>
		/// Removes the row.
		/// </summary>
		/// <param name="rowNumber">
		/// The row number.
		/// </param>
		public void RemoveRow(int rowNumber)
		{
			// Same pattern as RemoveColumn, applied to rows: remove the matching cells from a
			// copied list, then move the rows below up by one.
			var toRemove = this.LadderElementsViewModel.Where(l => l.Row == rowNumber).ToList();
			foreach (LadderElementViewModel l in toRemove)
			{
				this.LadderElementsViewModel.Remove(l);
			}
			var toUpdate = this.LadderElementsViewModel.Where(l => l.Row > rowNumber).ToList();
			foreach (LadderElementViewModel l in toUpdate)
			{
				l.Row -= 1;
			}
		}
	}
}
