using System;
using System.Windows;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonControls
{
    /// <summary>
    /// Event arguments of a mouse move over a drawing surface: the point the mouse is at.
    /// </summary>
    public class MousePointEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MousePointEventArgs"/> class.
        /// </summary>
        /// <param name="mousePoint">The point the mouse is at</param>
        public MousePointEventArgs(Point mousePoint)
        {
            MousePoint = mousePoint;
        }

        /// <summary>
        /// Gets the point the mouse is at.
        /// </summary>
        public Point MousePoint { get; private set; }
    }
}
