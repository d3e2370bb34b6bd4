using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult
{
    /// <summary>
    /// Store Conversion result state.
    /// </summary>
    public class ConversionResult
    {
        /// <summary>
        /// Global ladder errors.
        /// </summary>
        protected readonly List<DebugMessageViewModelBase> _errors;

        /// <summary>
        /// Global ladder warnings.
        /// </summary>
        protected readonly List<DebugMessageViewModelBase> _warnings;

        /// <summary>
        /// Gets errors.
        /// </summary>
        public virtual List<DebugMessageViewModelBase> Errors
        {
            get { return _errors; }
        }

        /// <summary>
        /// Gets warnings.
        /// </summary>
        public virtual List<DebugMessageViewModelBase> Warnings
        {
            get { return _warnings; }
        }

        /// <summary>
        /// Is the conversion a success.
        /// </summary>
        public bool Success
        {
            get
            {
                // Warnings never affect success; only an empty error list counts as a successful
                // conversion.
                return Errors.Count == 0;
            }
        }

        /// <summary>
        /// Create an instance of <see cref="ConversionResult"/>.
        /// </summary>
        public ConversionResult()
        {
            // Both lists are created once and never replaced, so the Errors and Warnings getters
            // always hand out the same live lists that callers may add to.
            _errors = new List<DebugMessageViewModelBase>();
            _warnings = new List<DebugMessageViewModelBase>();
        }
    }
}
