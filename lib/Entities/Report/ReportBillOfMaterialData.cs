using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The bill of material of the project's hardware: its controller, cartridges, modules and bus couplers.
    /// </summary>
    public class ReportBillOfMaterialData
    {
        /// <summary>
        /// Gets the title of the bill of material.
        /// </summary>
        public static string Title
        {
            get { return "Bill of material"; }
        }

        /// <summary>Gets the controllers.</summary>
        public HashSet<CpuData> Cpu { get; set; }

        /// <summary>Gets the cartridges (null when there is none).</summary>
        public HashSet<CartridgeData> Cartridges { get; set; }

        /// <summary>Gets the modules (null when there is none).</summary>
        public HashSet<ModuleData> Modules { get; set; }

        /// <summary>Gets the bus couplers (null when there is none).</summary>
        public HashSet<BusCouplerData> BusCouplers { get; set; }

        /// <summary>Title of the controllers' part.</summary>
        public static string ControllerTitle(bool plural)
        {
            return plural ? "Controllers" : "Controller";
        }

        /// <summary>Title of the cartridges' part.</summary>
        public static string CartridgeTitle(bool plural)
        {
            return plural ? "Cartridges" : "Cartridge";
        }

        /// <summary>Title of the modules' part.</summary>
        public static string ModuleTitle(bool plural)
        {
            return plural ? "Expansion modules" : "Expansion module";
        }

        /// <summary>Title of the bus couplers' part.</summary>
        public static string BusCouplerTitle(bool plural)
        {
            return plural ? "Bus couplers" : "Bus coupler";
        }

        /// <summary>
        /// A device of the bill of material.
        /// </summary>
        public abstract class DeviceData
        {
            /// <summary>Gets or sets the path of the device's picture.</summary>
            public string ImagePath { get; set; }

            /// <summary>Gets or sets the device's catalogue reference.</summary>
            public string Reference { get; set; }

            /// <summary>Gets or sets the device's description.</summary>
            public string Description { get; set; }
        }

        /// <summary>A controller.</summary>
        public class CpuData : DeviceData
        {
            /// <summary>Gets or sets the power the controller supplies.</summary>
            public string PowerCapacity { get; set; }
        }

        /// <summary>A cartridge.</summary>
        public class CartridgeData : DeviceData
        {
        }

        /// <summary>An expansion module.</summary>
        public class ModuleData : DeviceData
        {
            /// <summary>Gets or sets the power the module consumes.</summary>
            public string PowerConsumption { get; set; }

            /// <summary>Gets or sets the power the module supplies.</summary>
            public string PowerCapacity { get; set; }

            /// <summary>Gets or sets whether the module is an expander.</summary>
            public bool IsExpander { get; set; }

            /// <summary>Gets or sets the optional-module label (empty when the module isn't optional).</summary>
            public string Optional { get; set; }
        }

        /// <summary>A bus coupler.</summary>
        public class BusCouplerData : DeviceData
        {
        }
    }
}
