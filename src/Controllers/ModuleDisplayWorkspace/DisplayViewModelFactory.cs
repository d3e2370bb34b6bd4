using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// Produce view model depending of value off enum Tools type.
    /// </summary>
    public class DisplayViewModelFactory
    {
        /// <summary>
        /// Get the view model depending of the enum <c>ToolsType</c>
        /// </summary>
        /// <param name="tool">Tool type choice by the user.</param>
        /// <returns>View model that corresponds to the tool or null.</returns>
        public static DisplayGraphicsBaseViewModel GetViewModel(ToolsType tool)
        {
            // Only the drawing tools yield an element. None and Delete throw, and any value
            // outside the listed cases returns null, so callers must check for null before adding
            // the result to a canvas.
            switch (tool)
            {
                case ToolsType.None:
                    throw new NotImplementedException();
                case ToolsType.Delete:
                    throw new NotImplementedException();
                case ToolsType.HorizontalLine:
                    // Lines and rectangles start 2 units thick. The two line cases differ only in
                    // orientation.
                    return new LineViewModel(){Orientation = System.Windows.Controls.Orientation.Horizontal,Thickness= 2};
                case ToolsType.VerticalLine:
                    return new LineViewModel(){Orientation = System.Windows.Controls.Orientation.Vertical,Thickness= 2};
                case ToolsType.Rectangle:
                    return new RectangleViewModel(){Thickness= 2};
                case ToolsType.TextBox:
                    return new TextBoxViewModel();
                case ToolsType.IO:
                    return new IOBoxViewModel();
                case ToolsType.Memory:
                    return new MemoryBoxViewModel();
                case ToolsType.Content:
                    return new ContentBoxViewModel();
                case ToolsType.Scroll:
                    // A new scroll panel starts vertical, shows 5 elements at a time and holds one
                    // text or image per entry.
                    return new ScrollPanelViewModel(){NbDisplayedElements=5,Orientation=System.Windows.Controls.Orientation.Vertical,Composition=ScrollPanelViewModel.ScrollComposition.OneTextOrImage};
                default:
                    return null;
            }
        }
    }
}
