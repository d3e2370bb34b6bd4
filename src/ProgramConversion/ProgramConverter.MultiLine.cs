/*
 * Rearranges ladder items that are stacked on separate rows so they sit side by side on rows
 * starting at zero. It first splits the rows into layers. It then merges neighbouring layers by
 * comparing their connection counts. Finally it shifts every layer after the first to the right of
 * the earlier ones. The item view models are changed in place.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    public static partial class ProgramConverter
    {
        #region Private methods

        /// <summary>
        /// Requires a non-empty list, because Max throws on an empty sequence.
        /// </summary>
        private static void ProcessMultiLine(List<LadderElementViewModel> items)
        {
            // This is the row just past the lowest occupied row, and the scan below also visits
            // this row.
            var itemsMaxRow = items.Max(i => i.Row + i.Height);

            var layersIndices = new List<int>();
            for (var row = 0; row <= itemsMaxRow; row++)
            {
                if (items.Any(i => ((i.Row <= row) && ((i.Row + i.Height) > row))))
                {
                    // A row starts a layer when some item covers it and no item in that row at
                    // column 0 is left-connected.
                    if (!items.Any(i => ((i.Row == row) && (i.Column == 0) && i.IsLeftConnected)))
                    {
                        layersIndices.Add(row);
                    }
                }
            }

            //merge layers that are fed by the previous layer
            if (layersIndices.Count > 1)
            {
                // This is the right edge of the rows above the second layer start. It is computed
                // once, serves as the reference edge for the right-connection count, and is where
                // the second layer will be placed.
                var maxColumn = items.Where(i => i.Row < layersIndices[1]).Max(i => i.Column + i.Width);
                //
                for (var index = layersIndices.Count - 1; index > 0; index--)
                {
                    var previousLayerStartIndex = layersIndices[index - 1];
                    var layerStartIndex = layersIndices[index];
                    //
                    var layerStopIndex = itemsMaxRow;
                    // The last layer runs to itemsMaxRow.
                    if (index < (layersIndices.Count - 1))
                    {
                        layerStopIndex = layersIndices[index + 1];
                    }

                    var layerItems = items.Where(i => ((i.Row >= layerStartIndex) && (i.Row < layerStopIndex))).ToList();
                    var previousLayerItems = items.Where(i => ((i.Row >= previousLayerStartIndex) && (i.Row < layerStartIndex))).ToList();

                    var previousRightConnected = previousLayerItems.Count(i => ((i.Column + i.Width) >= maxColumn) && i.IsRightConnected);
                    var layerLeftConnected = layerItems.Count(e => (e.Column == 0) && e.IsLeftConnected);

                    // The layer may have more left-connected items at column 0 than the previous
                    // layer has right-connected items reaching maxColumn. If so, the previous
                    // layer's start is dropped and its rows join the layer before it.
                    if (layerLeftConnected > previousRightConnected)
                    {
                        //remove layer
                        layersIndices.RemoveAt(index - 1);
                        // The removal shifts the current layer down one slot, so the loop's own
                        // decrement checks it next against its new previous layer.
                    }
                }
                //place each remaining layer to the right of the previous ones
                for (var index = 1; index < layersIndices.Count; index++)
                {
                    var layerStartIndex = layersIndices[index];
                    //
                    var layerStopIndex = itemsMaxRow;
                    if (index < (layersIndices.Count - 1))
                    {
                        layerStopIndex = layersIndices[index + 1];
                    }

                    //
                    var items2 = items.Where(i => i.Row >= layerStartIndex && i.Row < layerStopIndex).ToList();
                    // The layer's width is measured before shifting.
                    var maxRightElements = items2.Max(e => e.Column + e.Width);
                    //
                    foreach (var item in items2)
                    {
                        item.Column += maxColumn;
                        // For example, with maxColumn 5, an item at row 4, column 0 in a layer
                        // starting at row 4 moves to row 0, column 5.
                        item.Row -= layerStartIndex;
                    }

                    // If the earlier layers span 5 columns and this layer's right edge is 3,
                    // maxColumn becomes 8, which is where the next layer begins.
                    maxColumn += maxRightElements;
                }
            }
        }

        #endregion
    }
}
