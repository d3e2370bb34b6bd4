/*
 * Gathers program-line and memory usage figures from the code generator service and exposes them
 * as bindable properties. UpdateMemoryConsumptionValues makes two calls one after the other,
 * program line info and then application memory usage, and blocks on each until it completes. Each
 * successful result is copied into the properties, and every setter raises change notifications.
 * The metadata figures also drive two computed properties, MetadataAvailable and MetadataExceeds,
 * so their setters notify those names as well. The compilation manager passed to the constructor
 * supplies the mandatory metadata size that is subtracted from the reported metadata use.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.MemoryConsumption
{
    /// <summary>
    /// All figures start at zero and keep their previous values whenever a later update fails or is
    /// skipped.
    /// </summary>
    public class MemoryConsumptionController : ViewModelBase
    {
        /// <summary>
        /// Code generator proxy to fetch Memory Consumption values.
        /// </summary>
        private readonly IAsyncCodeGeneratorService _codeGeneratorService;

        /// <summary>
        /// protected reference to compilationManager
        /// </summary>
        private readonly ICompilationManager _compilationManager;

        #region Properties

        public ProjectDescriptor CurrentProject
        {
            // Read from the shared context on every access and never cached, so it always reflects
            // the context's current project.
            get { return SoMachineBasicContext.Instance.CurrentProject; }
        }

        public IApplicationContext ApplicationContext
        {
            get { return SoMachineBasicContext.Instance.ApplicationContext; }
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged;
        /// the other setters behave the same way.
        /// </summary>
        public int ProgramLinesUsed
        {
            get { return _programLinesUsed; }
            set
            {
                _programLinesUsed = value;
                OnPropertyChanged("ProgramLinesUsed");
            }
        }

        public int ProgramLinesAvailable
        {
            get { return _programLinesAvailable; }
            set
            {
                _programLinesAvailable = value;
                OnPropertyChanged("ProgramLinesAvailable");
            }
        }

        public double FastProgramData
        {
            get { return _fastProgramData; }
            set
            {
                _fastProgramData = value;
                OnPropertyChanged("FastProgramData");
            }
        }

        public double FastConfigurationSystemData
        {
            get { return _fastConfigurationSystemData; }
            set
            {
                _fastConfigurationSystemData = value;
                OnPropertyChanged("FastConfigurationSystemData");
            }
        }

        public double FastDataMemoryAvailable
        {
            get { return _fastDataMemoryAvailable; }
            set
            {
                _fastDataMemoryAvailable = value;
                OnPropertyChanged("FastDataMemoryAvailable");
            }
        }

        public double ProgramData
        {
            get { return _programData; }
            set
            {
                _programData = value;
                OnPropertyChanged("ProgramData");
            }
        }

        public double ObjectsConfiguration
        {
            get { return _objectsConfiguration; }
            set
            {
                _objectsConfiguration = value;
                OnPropertyChanged("ObjectsConfiguration");
            }
        }

        public double SimpleObjects
        {
            get { return _simpleObjects; }
            set
            {
                _simpleObjects = value;
                OnPropertyChanged("SimpleObjects");
            }
        }

        public double Display
        {
            get { return _display; }
            set
            {
                _display = value;
                OnPropertyChanged("Display");
            }
        }

        public double DataMemoryAvailable
        {
            get { return _dataMemoryAvailable; }
            set
            {
                _dataMemoryAvailable = value;
                OnPropertyChanged("DataMemoryAvailable");
            }
        }

        /// <summary>
        /// MetadataAvailable and MetadataExceeds have no backing fields and are computed from the
        /// metadata fields, so their notifications are raised here too, or bound views would show
        /// stale values.
        /// </summary>
        public double Metadata
        {
            get { return _metadata; }
            set
            {
                _metadata = value;
                OnPropertyChanged("Metadata");
                OnPropertyChanged("MetadataAvailable");
                OnPropertyChanged("MetadataMandatory");
                OnPropertyChanged("MetadataExceeds");
            }
        }

        public double MetadataUsed
        {
            get { return _metadataUsed; }
            set
            {
                _metadataUsed = value;
                OnPropertyChanged("MetadataUsed");
                OnPropertyChanged("MetadataAvailable");
                OnPropertyChanged("MetadataMandatory");
                OnPropertyChanged("MetadataExceeds");
            }
        }

        /// <summary>
        /// Raises the same four metadata notifications as MetadataUsed, because both derived
        /// properties read _metadataMandatory.
        /// </summary>
        public double MetadataMandatory
        {
            get { return _metadataMandatory; }
            set
            {
                _metadataMandatory = value;
                OnPropertyChanged("MetadataUsed");
                OnPropertyChanged("MetadataAvailable");
                OnPropertyChanged("MetadataMandatory");
                OnPropertyChanged("MetadataExceeds");
            }
        }

        /// <summary>
        /// Subtracts the mandatory size first, and subtracts used only when the remainder is
        /// strictly larger. For example, metadata 1000, mandatory 200 and used 300 give 800 and
        /// then 500; with used 900, the 800 is not greater than 900, so 800 is returned.
        /// </summary>
        public double MetadataAvailable
        {
            get
            {
                double result = _metadata - _metadataMandatory;
                if (result > _metadataUsed)
                {
                    result -= _metadataUsed;
                }
                return result;
            }
        }

        public Boolean MetadataExceeds
        {
            // True when mandatory plus used is larger than the total. For example, 200 + 900 >
            // 1000 gives true, while 200 + 800 = 1000 gives false.
            get { return _metadata < (_metadataMandatory + _metadataUsed); }
        }

        /// <summary>
        /// private members for properties
        /// </summary>
        private int _programLinesUsed;
        private int _programLinesAvailable;
        private double _fastProgramData;
        private double _fastConfigurationSystemData;
        private double _fastDataMemoryAvailable;
        private double _programData;
        private double _objectsConfiguration;
        private double _simpleObjects;
        private double _display;
        private double _metadata;
        private double _metadataUsed;
        private double _metadataMandatory;
        private double _dataMemoryAvailable;
        #endregion

        /// <summary>
        /// The code generator service is resolved through the service locator, so the locator must
        /// be configured before this controller is built.
        /// </summary>
        public MemoryConsumptionController(ICompilationManager compilationManager)
        {
            // Store the compilation manager
            _compilationManager = compilationManager;

            // Grab a reference to the code generator proxy
            _codeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
        }

        /// <summary>
        /// Returns false without querying anything while an application operation is in progress.
        /// Otherwise it returns true only when both service calls succeed.
        /// </summary>
        protected bool UpdateMemoryConsumptionValues()
        {
            if (ApplicationContext.OperationInProgress)
            {
                return false;
            }

            // Ask for Program Line Info
            IAsyncResult asyncProgramLineInfoResult = _codeGeneratorService.BeginGetProgramLineInfo((t => { }), null);
            // The callback passed to Begin does nothing, so the result is gathered here by
            // blocking the calling thread on the wait handle before End is called.
            asyncProgramLineInfoResult.AsyncWaitHandle.WaitOne();

            ActionResult programLineInfoResult = _codeGeneratorService.EndGetProgramLineInfo(asyncProgramLineInfoResult);
            AsyncHelper.TestActionResult(programLineInfoResult);

            if (programLineInfoResult.Success)
            {
                // The result is expected to be a uint array holding the maximum line count at
                // index 0 and the used line count at index 1. Any other type leaves the line
                // properties untouched.
                uint[] programLineIfo = programLineInfoResult.Result as uint[];
                if (programLineIfo != null)
                {
                    var maxLines = programLineIfo[0];
                    var usedLines = programLineIfo[1];

                    // Used lines are capped at the maximum. For example, max 500 and used 620 give
                    // 500 used and 0 available, so the available count never goes negative.
                    ProgramLinesUsed = (int)Math.Min(usedLines, maxLines);
                    ProgramLinesAvailable = (int)(maxLines - ProgramLinesUsed);
                }
            }

            // Ask for memory usage
            IAsyncResult memoryResult = _codeGeneratorService.BeginGetAppMemUsage((t => { }), null);
            memoryResult.AsyncWaitHandle.WaitOne();

            var appMemoryResult = _codeGeneratorService.EndGetAppMemUsage(memoryResult);
            AsyncHelper.TestActionResult(appMemoryResult);


            if (appMemoryResult.Success)
            {
                // A direct cast, so a result of any other type throws InvalidCastException instead
                // of being skipped.
                ApplicationMemoryUsages memoryUsages = (ApplicationMemoryUsages)appMemoryResult.Result;
                FastProgramData = (int)memoryUsages.SizeIntFastUserLogic;
                FastConfigurationSystemData = memoryUsages.SizeIntConfigTable;
                FastDataMemoryAvailable = memoryUsages.SizeIntModBuffer;
                ProgramData = memoryUsages.SizeExtMastUserLogic;
                // Six external-memory sizes are summed into one figure, and the next property sums
                // seven more.
                ObjectsConfiguration = memoryUsages.SizeExtLabels + memoryUsages.SizeExtSrTable +
                                       memoryUsages.SizeExtFbProcessing + memoryUsages.SizeExtGrafcetSteps +
                                       memoryUsages.SizeExtObjectsRtCfg + memoryUsages.SizeExtBackupTable;
                SimpleObjects = memoryUsages.SizeExtMemBits + memoryUsages.SizeExtMemBitsEdges +
                                memoryUsages.SizeExtMemWords + memoryUsages.SizeExtConstantWords +
                                memoryUsages.SizeExtUdfParams + memoryUsages.SizeExtUdfVars +
                                memoryUsages.SizeExtUdfRets;
                Display = memoryUsages.SizeExtDisplay;
                Metadata = memoryUsages.SizeExtMetaData;
                // The mandatory size must be set before MetadataUsed, because MetadataUsed reads
                // it back. For example, 1200 reported used minus a mandatory size of 200 gives
                // 1000. Reversing the order would subtract the previous update's mandatory size.
                MetadataMandatory = _compilationManager.LightMatadataSize;
                MetadataUsed = memoryUsages.SizeExtMetaDataUsed - MetadataMandatory;
                DataMemoryAvailable = memoryUsages.SizeExtModBuffer;
            }

            return (programLineInfoResult.Success && appMemoryResult.Success);
        }
    }
}
