using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
	/// <summary>
	/// The ProgramConverter class is used to convert ladder program
	/// in other languages.
	/// </summary>
	public static partial class ProgramConverter
	{
		/// <summary>
		/// Metthod that load the function block out put's lines items inside the lists
		/// </summary>
		/// <param name="functionBlock">function blocl</param>
		/// <param name="items">LadderElementViewModel collection</param>
		/// <param name="finalElementsDecomposition">Final Elements Decomposition list</param>
		/// <param name="blockColumn">Block column</param>
		/// <param name="outputRow">Output row</param>
		/// <param name="writeTempAddress">if set to <c>true</c> [write temporary address].</param>
		/// <param name="errorMessage">Error message out parametter.</param>
		/// <param name="tempValue">if set to <c>true</c> [contains no temporary value].</param>
		/// <returns>LadderElementViewModel collection</returns>
		private static List<LadderElementViewModel> GetFunctionBlocksOutputRowItems(
			LadderFunctionBlockViewModel functionBlock,
			IEnumerable<LadderElementViewModel> items,
			List<FinalElementsDecomposition> finalElementsDecomposition,
			int blockColumn, int outputRow,
			bool writeTempAddress,
			out string errorMessage,
			out bool tempValue)
		{
			var convertedElements = items.ToList();

			tempValue = false;
			errorMessage = null;

			// Get the sibling
			var sibling = convertedElements.FirstOrDefault(
				x => !x.IsVertical && x.Column.Equals(blockColumn + 1) && x.Row.Equals(outputRow));

			var siblingFB = sibling as LadderFunctionBlockViewModel;
			// A function block sibling only connects when the output row falls within its input
			// rows. For example, a block at row 4 with 2 inputs accepts rows 4 and 5 only.
			bool blockOuputAreNotConnectable = siblingFB != null
												&& (outputRow < siblingFB.Row || outputRow >= siblingFB.Row + siblingFB.Inputs.Count);

			// If no sibling is found no possible convertion
			if ((sibling == null || (sibling.IsVertical && !sibling.IsLeftConnected)) || blockOuputAreNotConnectable)
			{
				return new List<LadderElementViewModel>();
			}

			// Ok a function with only one output and a common element after it, Add the sibling in the list
			var outputRowItems = new List<LadderElementViewModel> { sibling };

			// Next incremental search for the output support
			IncrementalRightSearch(convertedElements, outputRowItems, sibling, Connections.Left, false, writeTempAddress);

			var outputCoordinates = new List<Point>();

			for (var i = 0; i < functionBlock.Outputs.Count; i++)
			{
				// Output pins sit on the column just past the block's right edge, one row per
				// output starting at the block's top row.
				var outputCoordinate = new Point(functionBlock.Column + functionBlock.Width, functionBlock.Row + i);

				outputCoordinates.Add(outputCoordinate);
			}

			// Outputs count as wired together when at least two output coordinates each have at
			// least one collected item starting there. With 3 outputs, one item starting at each
			// of two points is enough.
			bool functionBlocksOutputsConnectedTogether = outputCoordinates.Count(outputCoordinate => outputRowItems.Count(item => item.IsStartAt(outputCoordinate)) > 0) > 1;
			if (functionBlocksOutputsConnectedTogether)
			{
				errorMessage = LocalizationResources.LadderFunctionBlockOutputsConnectedTogether;
			}

			// Multi block is supported
			if (writeTempAddress)
			{
				if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel.SupportsMultiFbInParallal())
				{
					// Now check if there is a FBK and a final element
					if (outputRowItems.Any(o => o.IsFunctionBlock))
					{
						if (outputRowItems.Any(o => o.IsFinal && !o.IsFunctionBlock))
						{
							// There are multiple final elements, their elements between function blocks and final elements should reside in the same decomposition
							foreach (var finalElement in outputRowItems.Where(o => o.IsFinal && !o.IsFunctionBlock))
							{
								var indexOfFinalItem = outputRowItems.IndexOf(finalElement);
								// Function blocks are split by their position in the collected
								// list relative to this final element, so the list order set by
								// the right search decides which side a block lands on.
								var functionBlockDecompositionsBefore = outputRowItems.OfType<LadderFunctionBlockViewModel>().Where(item => outputRowItems.IndexOf(item) < indexOfFinalItem)
														  .Select(fb => ((EntityId)fb.Entity).Id)
														  .ToList();

								var functionBlockDecompositionsAfter = outputRowItems.OfType<LadderFunctionBlockViewModel>().Where(item => outputRowItems.IndexOf(item) > indexOfFinalItem)
														 .Select(fb => ((EntityId)fb.Entity).Id)
														 .ToList();

								// A final element joins an existing decomposition only when both
								// the before and after id lists match exactly in order, so the
								// same blocks found in a different order make a new decomposition.
								var finalElementsDecompositionValidForFinalElement = finalElementsDecomposition.FirstOrDefault(
									(decomposition) => decomposition.FunctionBlockDecompositionJustBefore.SequenceEqual(functionBlockDecompositionsBefore)
													   && decomposition.FunctionBlockDecompositionJustAfter.SequenceEqual(functionBlockDecompositionsAfter));

								if (finalElementsDecompositionValidForFinalElement != null)
								{
									// When a matching decomposition refuses the element, the
									// element is dropped and no new decomposition is made for it.
									if (finalElementsDecompositionValidForFinalElement.CanFinalElementBeAdded(finalElement))
									{
										finalElementsDecompositionValidForFinalElement.AddFinalElement(finalElement);
									}
								}
								else
								{
									var newFinalElementsDecomposition = new FinalElementsDecomposition(functionBlockDecompositionsBefore, functionBlockDecompositionsAfter);

									newFinalElementsDecomposition.AddFinalElement(finalElement);
									finalElementsDecomposition.Add(newFinalElementsDecomposition);
								}
							}
						}

						// Clear the output row, add is already done
						outputRowItems.Clear();
						tempValue = true;
					}
					else if (outputRowItems.Any(o => o.IsFinal))
					{
						var finalElement = outputRowItems.First(o => o.IsFinal);

						// Now we can procced, add the final element if exists
						var sentence = new List<LadderElementViewModel> { finalElement };

						// The left search starts from the first final element only, so the
						// function blocks feeding later final elements on the row are not
						// collected for the before list.
						IncrementalLeftSearch(convertedElements, sentence, finalElement, Connections.Left, false, false);
						// The left search can add the same element more than once, and duplicates
						// would inflate the function block count tested next.
						sentence = sentence.Distinct().ToList();

						// We want to avoid the case of one simple FB if the constraint TM7/TVDA/Management level is set.
						if ((ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel.SupportsAlwaysMultiFbConversion()
							 || sentence.Count(item => item.IsFunctionBlock) > 1))
						{
							var functionBlockDecompositionsBefore = sentence.OfType<LadderFunctionBlockViewModel>().Select(fb => ((EntityId)fb.Entity).Id).ToList();
							var functionBlockDecompositionsAfter = new List<Guid>();

							// function blocks after in the sentence
							var maxColumnSentence = outputRowItems.Max((o) => o.Column + o.Width - 1);
							var minRowSentence = outputRowItems.Min((c) => c.Row);
							var maxRowSentence = outputRowItems.Max((c) => c.Row + c.Height - 1);

							// Search the FBK After the ladder final element in the Ladder Sentence
							for (int i = 0; i <= maxColumnSentence; i++)
							{
								// Blocks ending left of the source block's column are added to the
								// before list when they are not already in it.
								var functionBlocksInColumnBefore = from fb in items.OfType<LadderFunctionBlockViewModel>() where fb.Column == i && fb.Column + fb.Width - 1 < blockColumn && fb.Row >= minRowSentence && fb.Row <= maxRowSentence select ((EntityId)fb.Entity).Id;
								foreach (var fbInColumnBefore in functionBlocksInColumnBefore)
								{
									if (functionBlockDecompositionsBefore.Contains(fbInColumnBefore).Equals(false))
									{
										functionBlockDecompositionsBefore.Add(fbInColumnBefore);
									}
								}

								// Blocks starting right of the source block's column go to the
								// after list only when neither list holds them, so no id appears
								// on both sides.
								var functionBlocksInColumnAfter = from fb in items.OfType<LadderFunctionBlockViewModel>() where fb.Column == i && fb.Column > blockColumn && fb.Row >= minRowSentence && fb.Row <= maxRowSentence select ((EntityId)fb.Entity).Id;
								foreach (var fbInColumnAfter in functionBlocksInColumnAfter)
								{
									if (functionBlockDecompositionsBefore.Contains(fbInColumnAfter).Equals(false)
										&& functionBlockDecompositionsAfter.Contains(fbInColumnAfter).Equals(false))
									{
										functionBlockDecompositionsAfter.Add(fbInColumnAfter);
									}
								}
							}

							// Finalize the new final element decomposition with all the ladder elements of the sentence.
							foreach (var finalLadderElements in outputRowItems.Where((o) => o.IsFinal))
							{
								var validFinalElementsDecomposition = finalElementsDecomposition.FirstOrDefault((decomposition) => decomposition.FunctionBlockDecompositionJustBefore.SequenceEqual(functionBlockDecompositionsBefore)
									&& decomposition.FunctionBlockDecompositionJustAfter.SequenceEqual(functionBlockDecompositionsAfter));

								if (validFinalElementsDecomposition != null)
								{
									if (validFinalElementsDecomposition.CanFinalElementBeAdded(finalLadderElements))
									{
										validFinalElementsDecomposition.AddFinalElement(finalLadderElements);
									}
								}
								else
								{
									var newDecomposition = new FinalElementsDecomposition(functionBlockDecompositionsBefore, functionBlockDecompositionsAfter);

									newDecomposition.AddFinalElement(finalLadderElements);
									finalElementsDecomposition.Add(newDecomposition);
								}
							}

							outputRowItems.Clear();
							tempValue = true;
						}
					}
				}
				else if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel.SupportsMultiFbInSerial())
				{
					// Now check if there is a FB
					if (outputRowItems.Any(o => o.IsFunctionBlock))
					{
						outputRowItems.Clear();
						tempValue = true;
					}
				}
			}

			return outputRowItems;
		}
	}
}
