// Stand-in for the code generator and the controller link (outside code and a device that can't be had
// here): it implements the program's IAsyncCodeGeneratorService over a SimulatedController in memory and
// the IlCompiler check. Each BeginX runs its work on the thread pool and ends its AsyncResultWithProgress;
// EndX waits for it. Every answer comes from what the program sent: the project opened, the IL handed
// over, the application, metadata, clock and objects written, the link configured. Nothing leaves the
// process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Helpers;

namespace Stubs.CodeGenerator
{
    /// <summary>
    /// Code generator and controller link simulated in memory.
    /// </summary>
    public class SimulatedCodeGeneratorService : IAsyncCodeGeneratorService
    {
        #region Fields

        /// <summary>Error code of a call made without a connection.</summary>
        public const int NotConnectedError = 10;

        /// <summary>Error code of a call that needs an application the controller doesn't hold.</summary>
        public const int NoApplicationError = 20;

        /// <summary>Error code of a call that needs a compiled application.</summary>
        public const int NotCompiledError = 30;

        /// <summary>Error code of a link that can't be configured with the given parameters.</summary>
        public const int InvalidLinkError = 40;

        /// <summary>Error code of a value the controller refuses.</summary>
        public const int InvalidValueError = 50;

        /// <summary>Error code of an application too large for the controller.</summary>
        public const int CapacityError = 47;

        private readonly SimulatedController _controller;
        private readonly IlCompiler _compiler = new IlCompiler();
        private readonly TypeSerializerProvider _serializerProvider = new TypeSerializerProvider();
        private readonly object _generatorLock = new object();
        private readonly List<string> _readList = new List<string>();
        private ProjectDescriptor _openedProject;
        private Version _catalogVersion;
        private List<IlSection> _sections = new List<IlSection>();
        private List<ProgramOrganizationUnits> _pouSectionsOrdering = new List<ProgramOrganizationUnits>();
        private List<CompilationError> _lastMessages = new List<CompilationError>();
        private bool _isCompiled;
        private byte[] _compiledMetadata;
        private int _onlineChangeIndex;

        #endregion

        /// <summary>
        /// Creates the service over a controller of <paramref name="programCapacity"/> IL lines and
        /// <paramref name="memorySize"/> bytes of application memory.
        /// </summary>
        public SimulatedCodeGeneratorService(int programCapacity, int memorySize)
            : this(new SimulatedController(programCapacity, memorySize))
        {
        }

        /// <summary>
        /// Creates the service over <paramref name="controller"/>.
        /// </summary>
        public SimulatedCodeGeneratorService(SimulatedController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Gets the simulated controller (its run/stop switch, memory and clock).
        /// </summary>
        public SimulatedController Controller
        {
            get { return _controller; }
        }

        #region Synchronous members

        /// <summary>
        /// Gets the POUs in the order of the sections last handed over.
        /// </summary>
        public IList<ProgramOrganizationUnits> PouSectionsOrdering
        {
            get { return _pouSectionsOrdering; }
        }

        /// <summary>
        /// Reads the status of the controller.
        /// </summary>
        public PlcStatusInfo ReadPlcStatus()
        {
            lock (_controller.SyncRoot)
            {
                var status = new PlcStatusInfo { IsConnected = _controller.IsConnected };
                if (!_controller.IsConnected)
                {
                    status.State = PlcStates.Disconnected;
                    return status;
                }

                var application = _controller.Application;
                status.State = application == null ? PlcStates.CONFIGURATION : _controller.State;
                status.CpuReference = _controller.CpuReference;
                status.IsApplicationSynchronized = application != null && _isCompiled && SameCode(application.Code, _sections);
                status.IsHardwareConsistent = GetExpanderIndex() == -1;
                foreach (var word in _controller.ClockWords().Concat(_controller.StatusWords()))
                {
                    status.SystemWords[word.Key] = word.Value;
                }

                // %SW7 bit 4: the application in RAM is not in backup memory yet.
                status.SystemWords["%SW7"] = (_controller.IsRamSynchronized ? 0 : 1 << 4).ToString(System.Globalization.CultureInfo.InvariantCulture);
                return status;
            }
        }

        /// <summary>
        /// Applies an online change of a rung: each change (insert, delete or replace of a line, counted
        /// from the start of the rung) goes into the section of the POU in the running application, all
        /// or none; the metadata given is kept.
        /// </summary>
        public bool UpdateOnlineIlLadderRung(IEnumerable<object> changes, byte[] metadatas, int rungSize, object platformVersion, bool readyToRun, string pouName, object rungId, out int lastChangeIndex)
        {
            lock (_controller.SyncRoot)
            {
                lastChangeIndex = _onlineChangeIndex;
                if (!_controller.IsConnected || _controller.Application == null)
                {
                    return false;
                }

                var pou = _pouSectionsOrdering.FirstOrDefault(p => p.Name == pouName) as IlLadderPou;
                var code = _controller.Application.Code;
                int sectionIndex = pou == null ? -1 : code.FindIndex(section => section.PouId == pou.Id);
                int rungStart = sectionIndex < 0 ? -1 : RungStart(pou, rungId);
                if (rungStart < 0)
                {
                    return false;
                }

                var old = code[sectionIndex];
                var lines = new List<string>(old.Lines);
                var applied = (changes ?? Enumerable.Empty<object>()).Cast<IInstructionModification>().ToList();
                foreach (var change in applied)
                {
                    int index = rungStart + change.Line;
                    string message;
                    if (change.Type != ModificationType.Delete && !_compiler.CheckLine(change.Instruction, out message))
                    {
                        _lastMessages = new List<CompilationError> { new CompilationError(IlCompiler.UnknownInstructionId, ErrorLevel.Error, message) { PouId = old.PouId, PouIndex = old.PouIndex, Line = index + IlCompiler.HeaderLines } };
                        return false;
                    }

                    if (index < 0 || index > lines.Count || (change.Type != ModificationType.Insert && index == lines.Count))
                    {
                        return false;
                    }

                    if (change.Type == ModificationType.Insert)
                    {
                        lines.Insert(index, change.Instruction);
                    }
                    else if (change.Type == ModificationType.Delete)
                    {
                        lines.RemoveAt(index);
                    }
                    else
                    {
                        lines[index] = change.Instruction;
                    }
                }

                _controller.ReplaceSection(sectionIndex, new IlSection(old.PouId, old.PouIndex, old.Name, old.IsFast, lines));
                _lastMessages = new List<CompilationError>();
                _onlineChangeIndex += applied.Count;
                if (metadatas != null)
                {
                    _controller.Metadata = metadatas;
                }

                lastChangeIndex = _onlineChangeIndex;
                return true;
            }
        }

        #endregion

        #region Generator

        /// <summary>Opens the project in the generator.</summary>
        public AsyncResultWithProgress<object> BeginOpenProject(ProjectDescriptor project, Version catalogVersion, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    _openedProject = project;
                    _catalogVersion = catalogVersion;
                    _isCompiled = false;
                    var cpuReference = GetCpuReference(project);
                    if (string.IsNullOrEmpty(cpuReference))
                    {
                        result.ExecutionMessages.Add(new CompilationError(InvalidValueError, ErrorLevel.Error, "The project has no controller"));
                        Fail(result, InvalidValueError, "The project has no controller");
                    }

                    if (project.ManagementLevel == ManagementLevel.INVALID)
                    {
                        result.ExecutionMessages.Add(new CompilationError(InvalidValueError, ErrorLevel.Error, "The management level of the project is not defined"));
                        Fail(result, InvalidValueError, "The management level of the project is not defined");
                    }
                }
            });
        }

        /// <summary>Ends BeginOpenProject.</summary>
        public ActionResult EndOpenProject(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Selects the catalogue version.</summary>
        public AsyncResultWithProgress<object> BeginSetCatalogVersion(Version catalogVersion, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    _catalogVersion = catalogVersion;
                }
            });
        }

        /// <summary>Ends BeginSetCatalogVersion.</summary>
        public ActionResult EndSetCatalogVersion(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Takes the IL of every POU of the project and checks it.</summary>
        public AsyncResultWithProgress<object> BeginSetCodeIl(ProjectDescriptor project, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    _openedProject = project;
                    _isCompiled = false;
                    var pous = GetPous(project);
                    var sections = new List<IlSection>();
                    for (int i = 0; i < pous.Count; i++)
                    {
                        sections.Add(ToSection(pous[i]));
                        ar.ReportProgress((i + 1) * 50 / Math.Max(pous.Count, 1), pous[i].Name);
                    }

                    _pouSectionsOrdering = pous;
                    _sections = sections;
                    _lastMessages = _compiler.Check(sections);
                    result.CompilationErrors.AddRange(_lastMessages);
                    if (_lastMessages.Any(e => e.Level == ErrorLevel.Error || e.Level == ErrorLevel.Abort))
                    {
                        Fail(result, NotCompiledError, string.Format("{0} error(s) in the IL code", _lastMessages.Count));
                    }
                }
            });
        }

        /// <summary>Ends BeginSetCodeIl.</summary>
        public ActionResult EndSetCodeIl(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Compiles the IL handed over with its metadata.</summary>
        public AsyncResultWithProgress<object> BeginCompileProject(ProjectDescriptor project, byte[] metadatas, AsyncCallback callback, object state, EventHandler<ProgressChangeEventArgs> progressChanged)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    _lastMessages = _compiler.Check(_sections);
                    result.CompilationErrors.AddRange(_lastMessages);
                    ar.ReportProgress(50);
                    int lines = IlCompiler.CountInstructions(_sections);
                    if (lines > _controller.ProgramCapacity)
                    {
                        var error = new CompilationError(CapacityError, ErrorLevel.Abort, string.Format("The program has {0} lines, the controller holds {1}", lines, _controller.ProgramCapacity));
                        _lastMessages.Add(error);
                        result.CompilationErrors.Add(error);
                    }

                    _isCompiled = _sections.Count > 0 && !_lastMessages.Any(e => e.Level == ErrorLevel.Error || e.Level == ErrorLevel.Abort);
                    _compiledMetadata = metadatas;
                    if (!_isCompiled)
                    {
                        Fail(result, NotCompiledError, _sections.Count == 0 ? "No IL code was handed over" : "The compilation failed");
                    }

                    ar.ReportProgress(100);
                }
            });
        }

        /// <summary>Ends BeginCompileProject.</summary>
        public ActionResult EndCompileProject(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Gets the messages of the last compilation or online change.</summary>
        public AsyncResultWithProgress<object> BeginGetCompilationMessages(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    result.CompilationErrors.AddRange(_lastMessages);
                }
            });
        }

        /// <summary>Ends BeginGetCompilationMessages.</summary>
        public ActionResult EndGetCompilationMessages(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Gets the buffer sizes of the compiled code.</summary>
        public AsyncResultWithProgress<object> BeginGetBuffersSizes(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    if (RequireCompiled(result))
                    {
                        result.Result = new BuffersSizes
                        {
                            InstListBufferSize = IlCompiler.CountInstructions(_sections),
                            ProgramBufferSize = IlCompiler.CodeSize(_sections)
                        };
                    }
                }
            });
        }

        /// <summary>Ends BeginGetBuffersSizes.</summary>
        public ActionResult EndGetBuffersSizes(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Gets the maximum and used program lines.</summary>
        public AsyncResultWithProgress<object> BeginGetProgramLineInfo(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    result.Result = new[] { (uint)_controller.ProgramCapacity, (uint)IlCompiler.CountInstructions(_sections) };
                }
            });
        }

        /// <summary>Ends BeginGetProgramLineInfo.</summary>
        public ActionResult EndGetProgramLineInfo(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Gets the memory used by the compiled application.</summary>
        public AsyncResultWithProgress<object> BeginGetAppMemUsage(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    if (!RequireCompiled(result))
                    {
                        return;
                    }

                    var mast = _sections.Where(s => !s.IsFast).ToList();
                    var fast = _sections.Where(s => s.IsFast).ToList();
                    var usages = new ApplicationMemoryUsages
                    {
                        SizeIntFastUserLogic = IlCompiler.CodeSize(fast),
                        SizeExtMastUserLogic = IlCompiler.CodeSize(mast),
                        SizeExtLabels = IlCompiler.UsedAddresses(_sections, "L").Count * 4,
                        SizeExtMemBits = (IlCompiler.UsedAddresses(_sections, "M").Count + 7) / 8,
                        SizeExtMemWords = IlCompiler.UsedAddresses(_sections, "MW").Count * 2,
                        SizeExtConstantWords = IlCompiler.UsedAddresses(_sections, "KW").Count * 2,
                        SizeExtMetaData = _compiledMetadata == null ? 0 : _compiledMetadata.Length,
                        SizeExtMetaDataUsed = _compiledMetadata == null ? 0 : _compiledMetadata.Length
                    };
                    int used = usages.SizeIntFastUserLogic + usages.SizeExtMastUserLogic + usages.SizeExtLabels + usages.SizeExtMemBits
                        + usages.SizeExtMemWords + usages.SizeExtConstantWords + usages.SizeExtMetaData;
                    usages.SizeExtModBuffer = Math.Max(_controller.MemorySize - used, 0);
                    result.Result = usages;
                }
            });
        }

        /// <summary>Ends BeginGetAppMemUsage.</summary>
        public ActionResult EndGetAppMemUsage(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>The display buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetDisplayBuffer(AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "display configuration");
        }

        /// <summary>Ends BeginGetDisplayBuffer.</summary>
        public ActionResult EndGetDisplayBuffer(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Writes the compiled application (its IL sections) into the directory's binaryFile.dat, the file the cloud export reads.</summary>
        public AsyncResultWithProgress<object> BeginGenerateBinaryFile(string directory, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    if (RequireCompiled(result))
                    {
                        string path = Path.Combine(directory, "binaryFile.dat");
                        WriteApplicationFile(path);
                        result.Result = path;
                        result.ExecutionMessages.Add(new CompilationError(0, ErrorLevel.Info, string.Format("Application written to {0}", path)));
                    }
                }
            });
        }

        /// <summary>Ends BeginGenerateBinaryFile.</summary>
        public ActionResult EndGenerateBinaryFile(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Writes the compiled application into the exchange file of the simulator.</summary>
        public AsyncResultWithProgress<object> BeginGenerateSimulatorExchangeFile(string path, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    if (RequireCompiled(result))
                    {
                        WriteApplicationFile(path);
                        result.Result = path;
                        ar.ReportProgress(100);
                    }
                }
            });
        }

        /// <summary>Ends BeginGenerateSimulatorExchangeFile.</summary>
        public ActionResult EndGenerateSimulatorExchangeFile(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        #endregion

        #region Link

        /// <summary>Configures a USB link.</summary>
        public AsyncResultWithProgress<object> BeginSetUsbConnection(ProjectDescriptor project, string key, string timeout, string unitId, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Configure(LinkKind.Usb, key, unitId, timeout, progressChanged, callback, state);
        }

        /// <summary>Ends BeginSetUsbConnection.</summary>
        public ActionResult EndSetUsbConnection(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Configures an Ethernet link.</summary>
        public AsyncResultWithProgress<object> BeginSetEthernetConnection(ProjectDescriptor project, string address, string unitId, string timeout, string retryDelay, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            if (!IsValidHost(address))
            {
                return Run(callback, state, progressChanged, (ar, result) => Fail(result, InvalidLinkError, string.Format("'{0}' is not an IP address or host", address)));
            }

            return Configure(LinkKind.Ethernet, address, unitId, timeout, progressChanged, callback, state);
        }

        /// <summary>Ends BeginSetEthernetConnection.</summary>
        public ActionResult EndSetEthernetConnection(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Configures a serial link, or a modem link when a phone number is given.</summary>
        public AsyncResultWithProgress<object> BeginSetSerialConnection(ProjectDescriptor project, string comPort, string unitId, string baudRate, string dataBits, string parity, string stopBits, string responseTime, string timeBetweenFrames, string phoneNumber, string atInitCommand, string escapeChars, bool keepModbusParameters, bool automaticTimeBetweenFrames, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            int baud;
            if (!string.IsNullOrEmpty(baudRate) && (!int.TryParse(baudRate, out baud) || baud <= 0))
            {
                return Run(callback, state, progressChanged, (ar, result) => Fail(result, InvalidLinkError, string.Format("'{0}' is not a baud rate", baudRate)));
            }

            return string.IsNullOrEmpty(phoneNumber)
                ? Configure(LinkKind.Serial, comPort, unitId, responseTime, progressChanged, callback, state)
                : Configure(LinkKind.Modem, phoneNumber, unitId, responseTime, progressChanged, callback, state);
        }

        /// <summary>Ends BeginSetSerialConnection.</summary>
        public ActionResult EndSetSerialConnection(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Opens the configured link.</summary>
        public AsyncResultWithProgress<object> BeginConnect(EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    ar.ReportProgress(10);
                    var project = _openedProject;
                    if (!_controller.Connect(GetCpuReference(project), GetModuleCount(project)))
                    {
                        Fail(result, InvalidLinkError, "No link is configured");
                        return;
                    }

                    ar.ReportProgress(100);
                }
            });
        }

        /// <summary>Ends BeginConnect.</summary>
        public ActionResult EndConnect(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Closes the link, after a backup when asked.</summary>
        public AsyncResultWithProgress<object> BeginDisconnectFromPlc(bool backup, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (backup && _controller.IsConnected)
                    {
                        _controller.Backup();
                    }

                    _controller.Disconnect();
                }
            });
        }

        /// <summary>Ends BeginDisconnectFromPlc.</summary>
        public ActionResult EndDisconnectFromPlc(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        #endregion

        #region Transfers

        /// <summary>Downloads the compiled application.</summary>
        public AsyncResultWithProgress<object> BeginPcToPlcTransfert(ProjectDescriptor project, AsyncCallback callback, object state, EventHandler<ProgressChangeEventArgs> progressChanged)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_generatorLock)
                {
                    lock (_controller.SyncRoot)
                    {
                        if (!RequireConnected(result) || !RequireCompiled(result))
                        {
                            return;
                        }

                        ar.ReportProgress(20);
                        var protection = project.GlobalProperties.ApplicationProtection;
                        var stored = new StoredApplication
                        {
                            Project = SerializeProject(project),
                            Code = new List<IlSection>(_sections),
                            Level = project.ManagementLevel,
                            CatalogVersion = _catalogVersion,
                            CpuReference = GetCpuReference(project),
                            ModuleCount = GetModuleCount(project),
                            ProtectionActive = protection != null && protection.Active,
                            ReadPassword = protection == null || protection.Password == null ? null : new NetworkCredential(string.Empty, protection.Password).Password,
                            DownloadProtectionActive = protection != null && protection.DownloadActive,
                            DownloadPassword = protection == null || protection.DownloadPassword == null ? null : new NetworkCredential(string.Empty, protection.DownloadPassword).Password
                        };
                        ar.ReportProgress(80);
                        _controller.Download(stored);
                        _controller.Metadata = _compiledMetadata == null ? null : (byte[])_compiledMetadata.Clone();
                        _controller.MetadataDesynchronized = true;
                        ar.ReportProgress(100);
                    }
                }
            });
        }

        /// <summary>Ends BeginPcToPlcTransfert.</summary>
        public ActionResult EndPcToPlcTransfert(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Downloads the metadata.</summary>
        public AsyncResultWithProgress<object> BeginPcToPlcTransfertMetadata(byte[] metadatas, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireApplication(result))
                    {
                        _controller.Metadata = metadatas == null ? null : (byte[])metadatas.Clone();
                    }
                }
            });
        }

        /// <summary>Ends BeginPcToPlcTransfertMetadata.</summary>
        public ActionResult EndPcToPlcTransfertMetadata(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>
        /// Uploads the application: the result is the metadata the controller keeps with it (compiled
        /// with the application or downloaded after it), as metadata of the program; none kept gives
        /// empty metadata.
        /// </summary>
        public AsyncResultWithProgress<object> BeginPlcToPcTransfert(ManagementLevel level, AsyncCallback callback, object state, EventHandler<ProgressChangeEventArgs> progressChanged)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireApplication(result))
                    {
                        return;
                    }

                    ar.ReportProgress(50);
                    result.Result = _controller.Metadata == null
                        ? new MetaDataEntity()
                        : new MetadataPersistence(_serializerProvider).ConvertMetadatasCompiloToPc(_controller.Metadata);
                    if (result.Result == null)
                    {
                        Fail(result, NoApplicationError, "The metadata in the controller can't be read back");
                        return;
                    }

                    ar.ReportProgress(100);
                }
            });
        }

        /// <summary>Ends BeginPlcToPcTransfert.</summary>
        public ActionResult EndPlcToPcTransfert(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Saves the application into the backup memory.</summary>
        public AsyncResultWithProgress<object> BeginBackUpPlc(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireApplication(result))
                    {
                        _controller.Backup();
                    }
                }
            });
        }

        /// <summary>Ends BeginBackUpPlc.</summary>
        public ActionResult EndBackUpPlc(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Resets the data of the controller, after a backup when asked.</summary>
        public AsyncResultWithProgress<object> BeginInitializePlc(bool backup, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireConnected(result))
                    {
                        return;
                    }

                    if (backup)
                    {
                        _controller.Backup();
                    }

                    _controller.Initialize();
                }
            });
        }

        /// <summary>Ends BeginInitializePlc.</summary>
        public ActionResult EndInitializePlc(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        #endregion

        #region Application questions

        /// <summary>Answers the versions of the application in the controller.</summary>
        public AsyncResultWithProgress<object> BeginGetPlcAppCompatibility(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireConnected(result))
                    {
                        return;
                    }

                    var application = _controller.Application;
                    var maxLevel = Enum.GetValues(typeof(ManagementLevel)).Cast<ManagementLevel>().Max();
                    result.Result = application == null
                        ? new List<object> { null, null, null, maxLevel }
                        : new List<object> { application.CatalogVersion, (ushort)(int)application.Level, application.Level, maxLevel };
                }
            });
        }

        /// <summary>Ends BeginGetPlcAppCompatibility.</summary>
        public ActionResult EndGetPlcAppCompatibility(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Answers the protection of the application in the controller.</summary>
        public AsyncResultWithProgress<object> BeginGetPlcAppProtection(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireConnected(result))
                    {
                        return;
                    }

                    var application = _controller.Application;
                    result.Result = application == null
                        ? new List<bool> { false, false, false, false }
                        : new List<bool>
                        {
                            application.ProtectionActive,
                            !string.IsNullOrEmpty(application.ReadPassword),
                            application.DownloadProtectionActive,
                            !string.IsNullOrEmpty(application.DownloadPassword)
                        };
                }
            });
        }

        /// <summary>Ends BeginGetPlcAppProtection.</summary>
        public ActionResult EndGetPlcAppProtection(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Answers a password of the application, as the program stored it.</summary>
        public AsyncResultWithProgress<object> BeginGetPlcAppPassword(PasswordType passwordType, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireApplication(result))
                    {
                        result.Result = passwordType == PasswordType.DEVICE_UPLOAD
                            ? _controller.Application.ReadPassword ?? string.Empty
                            : _controller.Application.DownloadPassword ?? string.Empty;
                    }
                }
            });
        }

        /// <summary>Ends BeginGetPlcAppPassword.</summary>
        public ActionResult EndGetPlcAppPassword(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Tells whether the metadata in the controller equals the given one.</summary>
        public AsyncResultWithProgress<object> BeginGetPlcSynchronizationWithMetadata(byte[] metadatas, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireConnected(result))
                    {
                        result.Result = _controller.Metadata != null && metadatas != null && _controller.Metadata.SequenceEqual(metadatas);
                    }
                }
            });
        }

        /// <summary>Ends BeginGetPlcSynchronizationWithMetadata.</summary>
        public ActionResult EndGetPlcSynchronizationWithMetadata(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Tells whether the metadata is marked out of step with the application.</summary>
        public AsyncResultWithProgress<object> BeginGetMetadataDesynchroWithApp(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireConnected(result))
                    {
                        result.Result = _controller.MetadataDesynchronized;
                    }
                }
            });
        }

        /// <summary>Ends BeginGetMetadataDesynchroWithApp.</summary>
        public ActionResult EndGetMetadataDesynchroWithApp(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Marks the metadata in or out of step with the application.</summary>
        public AsyncResultWithProgress<object> BeginSetMetadataDesynchroWithApp(bool desynchronized, AsyncCallback callback, object state = null)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireApplication(result))
                    {
                        _controller.MetadataDesynchronized = desynchronized;
                    }
                }
            });
        }

        /// <summary>Ends BeginSetMetadataDesynchroWithApp.</summary>
        public ActionResult EndSetMetadataDesynchroWithApp(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Gets the first expansion module that differs from the configuration.</summary>
        public AsyncResultWithProgress<object> BeginGetExpanderIndex(AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireConnected(result))
                    {
                        result.Result = GetExpanderIndex();
                    }
                }
            });
        }

        /// <summary>Ends BeginGetExpanderIndex.</summary>
        public ActionResult EndGetExpanderIndex(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Module buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetFunctionalModeForDigitalModule(int moduleIndex, AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "functional mode of module " + moduleIndex);
        }

        /// <summary>Ends BeginGetFunctionalModeForDigitalModule.</summary>
        public ActionResult EndGetFunctionalModeForDigitalModule(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Module buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetSpecialConfBufferForDigitalModule(int moduleIndex, AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "configuration buffer of module " + moduleIndex);
        }

        /// <summary>Ends BeginGetSpecialConfBufferForDigitalModule.</summary>
        public ActionResult EndGetSpecialConfBufferForDigitalModule(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Module buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetSpecialConfBufferForAnalogModule(int moduleIndex, AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "configuration buffer of module " + moduleIndex);
        }

        /// <summary>Ends BeginGetSpecialConfBufferForAnalogModule.</summary>
        public ActionResult EndGetSpecialConfBufferForAnalogModule(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Fallback buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetQFallbackModuleConf(int moduleIndex, AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "fallback values of module " + moduleIndex);
        }

        /// <summary>Ends BeginGetQFallbackModuleConf.</summary>
        public ActionResult EndGetQFallbackModuleConf(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Fallback buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetQFallbackEthernetIp(AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "EtherNet/IP fallback values");
        }

        /// <summary>Ends BeginGetQFallbackEthernetIp.</summary>
        public ActionResult EndGetQFallbackEthernetIp(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Fallback buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetQFallbackModbusMapping(AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "Modbus mapping fallback values");
        }

        /// <summary>Ends BeginGetQFallbackModbusMapping.</summary>
        public ActionResult EndGetQFallbackModbusMapping(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>The SMS configuration is not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetSmsConf(AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "SMS configuration");
        }

        /// <summary>Ends BeginGetSmsConf.</summary>
        public ActionResult EndGetSmsConf(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Motion task tables are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetMotionTaskTable(int index, AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "motion task table " + index);
        }

        /// <summary>Ends BeginGetMotionTaskTable.</summary>
        public ActionResult EndGetMotionTaskTable(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>I/O scanner buffers are not generated by the simulation.</summary>
        public AsyncResultWithProgress<object> BeginGetModbusIoScannerBuffers(object ioScanner, int linkType, AsyncCallback callback, object state)
        {
            return NotHeld(callback, state, "I/O scanner buffers");
        }

        /// <summary>Ends BeginGetModbusIoScannerBuffers.</summary>
        public ActionResult EndGetModbusIoScannerBuffers(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        #endregion

        #region Online

        /// <summary>Takes the configuration of the changed objects into the running application.</summary>
        public AsyncResultWithProgress<object> BeginSetOnlineConfiguration(ProjectDescriptor project, IEnumerable<BasePlcObject> modifiedObjects, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireApplication(result))
                    {
                        return;
                    }

                    var objects = modifiedObjects == null ? new List<BasePlcObject>() : modifiedObjects.ToList();
                    var changed = _controller.Application.Clone();
                    changed.Project = SerializeProject(project);
                    _controller.UpdateApplication(changed);
                    result.Result = objects.Count;
                }
            });
        }

        /// <summary>Ends BeginSetOnlineConfiguration.</summary>
        public ActionResult EndSetConfigurationOnline(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Sets the clock of the controller.</summary>
        public AsyncResultWithProgress<object> BeginSetRtcTime(string secondsBcd, string hoursMinutesBcd, string monthDaysBcd, string centuryYearsBcd, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireConnected(result))
                    {
                        return;
                    }

                    try
                    {
                        _controller.SetClock(secondsBcd, hoursMinutesBcd, monthDaysBcd, centuryYearsBcd);
                    }
                    catch (Exception exception)
                    {
                        if (exception is FormatException || exception is ArgumentException || exception is OverflowException)
                        {
                            Fail(result, InvalidValueError, "The date and time are not valid");
                            return;
                        }

                        throw;
                    }
                }
            });
        }

        /// <summary>Ends BeginSetRtcTime.</summary>
        public ActionResult EndSetRtcTime(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Forces an I/O to 1 or 0, or releases it.</summary>
        public AsyncResultWithProgress<object> BeginForceOnlineIo(Enum forceType, string address, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireApplication(result))
                    {
                        return;
                    }

                    if (!IsIoAddress(address))
                    {
                        Fail(result, InvalidValueError, string.Format("{0} is not an I/O", address));
                        return;
                    }

                    string name = forceType.ToString();
                    if (name.EndsWith("True", StringComparison.OrdinalIgnoreCase))
                    {
                        _controller.Forced[address] = "1";
                    }
                    else if (name.EndsWith("False", StringComparison.OrdinalIgnoreCase))
                    {
                        _controller.Forced[address] = "0";
                    }
                    else
                    {
                        _controller.Forced.Remove(address);
                    }
                }
            });
        }

        /// <summary>Ends BeginForceOnlineIo.</summary>
        public ActionResult EndForceOnlineIo(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Writes one object.</summary>
        public AsyncResultWithProgress<object> BeginWriteObjectOnline(string address, string value, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireApplication(result))
                    {
                        return;
                    }

                    string message;
                    if (!TryWrite(address, value, out message))
                    {
                        Fail(result, InvalidValueError, message);
                    }
                }
            });
        }

        /// <summary>Ends BeginWriteObjectOnline.</summary>
        public ActionResult EndWriteObjectOnline(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Writes several objects; the result tells for each address whether it was written.</summary>
        public AsyncResultWithProgress<object> BeginWriteObjectsOnline(IDictionary<string, string> values, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireApplication(result))
                    {
                        return;
                    }

                    var written = new Dictionary<string, bool>();
                    int done = 0;
                    foreach (var pair in values)
                    {
                        string message;
                        written[pair.Key] = TryWrite(pair.Key, pair.Value, out message);
                        ar.ReportProgress(++done * 100 / values.Count);
                    }

                    result.Result = written;
                }
            });
        }

        /// <summary>Ends BeginWriteObjectsOnline.</summary>
        public ActionResult EndWriteObjectsOnline(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Sets the objects ReadMemories reads.</summary>
        public AsyncResultWithProgress<object> BeginSetReadMemories(IEnumerable<string> addresses, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireConnected(result))
                    {
                        return;
                    }

                    _readList.Clear();
                    _readList.AddRange(addresses);
                }
            });
        }

        /// <summary>Ends BeginSetReadMemories.</summary>
        public ActionResult EndSetReadMemories(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Reads the objects set with SetReadMemories.</summary>
        public AsyncResultWithProgress<object> BeginReadMemories(EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireConnected(result))
                    {
                        return;
                    }

                    result.Result = _readList.Distinct().ToDictionary(a => a, a => _controller.Read(a));
                    ar.ReportProgress(100);
                }
            });
        }

        /// <summary>Ends BeginReadMemories.</summary>
        public ActionResult EndReadMemories(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Inserts a line into a section of the running application.</summary>
        public AsyncResultWithProgress<object> BeginInsertLine(object pou, int sectionNumber, int index, string instruction, int progress, int rungSize, bool readyToRun, AsyncCallback callback, object state)
        {
            return ChangeLine(sectionNumber, index, instruction, false, (lines, i) => lines.Insert(i, instruction), callback, state);
        }

        /// <summary>Ends BeginInsertLine.</summary>
        public ActionResult EndInsertLine(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Deletes a line from a section of the running application.</summary>
        public AsyncResultWithProgress<object> BeginDeleteLine(int sectionNumber, int index, int progress, bool readyToRun, AsyncCallback callback, object state)
        {
            return ChangeLine(sectionNumber, index, null, true, (lines, i) => lines.RemoveAt(i), callback, state);
        }

        /// <summary>Ends BeginDeleteLine.</summary>
        public ActionResult EndDeleteLine(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        /// <summary>Replaces a line of a section of the running application.</summary>
        public AsyncResultWithProgress<object> BeginReplaceLine(object pou, int sectionNumber, int index, string instruction, bool readyToRun, AsyncCallback callback, object state)
        {
            return ChangeLine(sectionNumber, index, instruction, true, (lines, i) => lines[i] = instruction, callback, state);
        }

        /// <summary>Ends BeginReplaceLine.</summary>
        public ActionResult EndReplaceLine(IAsyncResult asyncResult)
        {
            return End(asyncResult);
        }

        #endregion

        #region Helpers

        private AsyncResultWithProgress<object> Run(AsyncCallback callback, object state, EventHandler<ProgressChangeEventArgs> progressChanged, Action<AsyncResultWithProgress<object>, ActionResult> work)
        {
            var asyncResult = new AsyncResultWithProgress<object>(callback, state, progressChanged);
            ThreadPool.QueueUserWorkItem(unused =>
            {
                var result = new ActionResult();
                try
                {
                    work(asyncResult, result);
                }
                catch (Exception exception)
                {
                    result.Success = false;
                    result.ExecutionErrors.Add(exception);
                }

                asyncResult.SetCompleted(result);
            });
            return asyncResult;
        }

        private static ActionResult End(IAsyncResult asyncResult)
        {
            var withProgress = asyncResult as AsyncResultWithProgress<object>;
            if (withProgress == null)
            {
                throw new ArgumentException("The call was not started by this service", "asyncResult");
            }

            return (ActionResult)withProgress.Result;
        }

        private AsyncResultWithProgress<object> NotHeld(AsyncCallback callback, object state, string what)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (RequireApplication(result))
                    {
                        Fail(result, NoApplicationError, string.Format("The simulated controller holds no {0}", what));
                    }
                }
            });
        }

        private AsyncResultWithProgress<object> Configure(LinkKind link, string address, string unitId, string timeout, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state)
        {
            return Run(callback, state, progressChanged, (ar, result) =>
            {
                int milliseconds;
                if (string.IsNullOrEmpty(address))
                {
                    Fail(result, InvalidLinkError, string.Format("The {0} link has no address", link));
                    return;
                }

                if (!string.IsNullOrEmpty(timeout) && (!int.TryParse(timeout, out milliseconds) || milliseconds < 0))
                {
                    Fail(result, InvalidLinkError, string.Format("'{0}' is not a timeout", timeout));
                    return;
                }

                lock (_controller.SyncRoot)
                {
                    _controller.ConfigureLink(link, address, unitId);
                }

                ar.ReportProgress(100);
            });
        }

        private AsyncResultWithProgress<object> ChangeLine(int sectionNumber, int index, string instruction, bool lineMustExist, Action<List<string>, int> change, AsyncCallback callback, object state)
        {
            return Run(callback, state, null, (ar, result) =>
            {
                lock (_controller.SyncRoot)
                {
                    if (!RequireApplication(result))
                    {
                        return;
                    }

                    var code = _controller.Application.Code;
                    int sectionIndex = code.FindIndex(s => s.PouIndex == sectionNumber);
                    int lastIndex = sectionIndex < 0 ? -1 : (lineMustExist ? code[sectionIndex].Lines.Count - 1 : code[sectionIndex].Lines.Count);
                    if (sectionIndex < 0 || index < 0 || index > lastIndex)
                    {
                        Fail(result, InvalidValueError, string.Format("Line {0} of section {1} does not exist", index, sectionNumber));
                        result.Result = false;
                        return;
                    }

                    string message;
                    if (instruction != null && !_compiler.CheckLine(instruction, out message))
                    {
                        var error = new CompilationError(IlCompiler.UnknownInstructionId, ErrorLevel.Error, message)
                        {
                            PouId = code[sectionIndex].PouId,
                            PouIndex = sectionNumber,
                            Line = index + IlCompiler.HeaderLines
                        };
                        _lastMessages = new List<CompilationError> { error };
                        result.CompilationErrors.Add(error);
                        result.Result = false;
                        return;
                    }

                    var old = code[sectionIndex];
                    var lines = new List<string>(old.Lines);
                    change(lines, index);
                    _controller.ReplaceSection(sectionIndex, new IlSection(old.PouId, old.PouIndex, old.Name, old.IsFast, lines));
                    _lastMessages = new List<CompilationError>();
                    result.Result = true;
                }
            });
        }

        private bool RequireConnected(ActionResult result)
        {
            if (!_controller.IsConnected)
            {
                Fail(result, NotConnectedError, "The controller is not connected");
                return false;
            }

            return true;
        }

        private bool RequireApplication(ActionResult result)
        {
            if (!RequireConnected(result))
            {
                return false;
            }

            if (_controller.Application == null)
            {
                Fail(result, NoApplicationError, "The controller holds no application");
                return false;
            }

            return true;
        }

        private bool RequireCompiled(ActionResult result)
        {
            if (!_isCompiled)
            {
                Fail(result, NotCompiledError, "The project is not compiled");
                return false;
            }

            return true;
        }

        private static void Fail(ActionResult result, int errorCode, string message)
        {
            result.SetFailure(errorCode, message);
        }

        private bool TryWrite(string address, string value, out string message)
        {
            message = null;
            if (string.IsNullOrEmpty(address) || !address.StartsWith("%", StringComparison.Ordinal))
            {
                message = string.Format("'{0}' is not an address", address);
                return false;
            }

            if (address.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || address.StartsWith("%KW", StringComparison.OrdinalIgnoreCase)
                || address.StartsWith("%KD", StringComparison.OrdinalIgnoreCase) || address.StartsWith("%KF", StringComparison.OrdinalIgnoreCase))
            {
                message = string.Format("{0} can't be written online", address);
                return false;
            }

            double number;
            if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                message = string.Format("'{0}' is not a value for {1}", value, address);
                return false;
            }

            _controller.Write(address, value);
            return true;
        }

        private int GetExpanderIndex()
        {
            var project = _openedProject;
            if (project == null || _controller.PhysicalModuleCount < 0)
            {
                return -1;
            }

            int configured = GetModuleCount(project);
            return configured == _controller.PhysicalModuleCount ? -1 : Math.Min(configured, _controller.PhysicalModuleCount);
        }

        private static bool IsIoAddress(string address)
        {
            return !string.IsNullOrEmpty(address) && (address.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || address.StartsWith("%Q", StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsValidHost(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            string host = address.Split(':')[0];
            IPAddress ip;
            return IPAddress.TryParse(host, out ip) || Uri.CheckHostName(host) == UriHostNameType.Dns;
        }

        private static bool SameCode(List<IlSection> left, List<IlSection> right)
        {
            return left != null && right != null && left.Count == right.Count
                && left.Zip(right, (a, b) => a.PouId == b.PouId && a.Lines.SequenceEqual(b.Lines)).All(x => x);
        }

        private static string GetCpuReference(ProjectDescriptor project)
        {
            if (project == null || project.HardwareConfiguration == null || project.HardwareConfiguration.Plc == null || project.HardwareConfiguration.Plc.Cpu == null)
            {
                return null;
            }

            return project.HardwareConfiguration.Plc.Cpu.Reference;
        }

        private static int GetModuleCount(ProjectDescriptor project)
        {
            if (project == null || project.HardwareConfiguration == null || project.HardwareConfiguration.Plc == null || project.HardwareConfiguration.Plc.Extensions == null)
            {
                return 0;
            }

            return project.HardwareConfiguration.Plc.Extensions.Cast<object>().Count();
        }

        private static List<ProgramOrganizationUnits> GetPous(ProjectDescriptor project)
        {
            var pous = new List<ProgramOrganizationUnits>();
            foreach (var pou in CodeGeneratorHelper.GetAllSections(project))
            {
                var grafcetPou = pou as GrafcetPou;
                if (grafcetPou == null)
                {
                    pous.Add(pou);
                    continue;
                }

                pous.AddRange(grafcetPou.Elements.OfType<GrafcetNodeStep>()
                    .OrderBy(step => step.StepIlLadderPou.StepNumber)
                    .Select(step => (ProgramOrganizationUnits)step.StepIlLadderPou));
            }

            return pous;
        }

        /// <summary>
        /// Gives the first line of the rung in the section of its POU, counted as <see cref="ToSection"/>
        /// lays the section out; -1 when the POU has no such rung.
        /// </summary>
        private static int RungStart(IlLadderPou pou, object rungId)
        {
            bool fromBody = pou.BodyCompiledInstructions != null && pou.BodyCompiledInstructions.Count > 0;
            int start = 0;
            foreach (var rung in pou.RungEntities)
            {
                if (Equals(rung.Id, rungId))
                {
                    return start;
                }

                start += fromBody ? rung.BodyCompiledInstructions.Count
                    : rung.CompiledInstructionList != null && rung.CompiledInstructionList.Count > 0 ? rung.CompiledInstructionList.Count : rung.InstructionLines.Count;
            }

            return -1;
        }

        private static IlSection ToSection(ProgramOrganizationUnits pou)
        {
            var lines = new List<string>();
            var ilLadderPou = pou as IlLadderPou;
            if (ilLadderPou != null)
            {
                if (ilLadderPou.BodyCompiledInstructions != null && ilLadderPou.BodyCompiledInstructions.Count > 0)
                {
                    lines.AddRange(ilLadderPou.BodyCompiledInstructions);
                }
                else
                {
                    foreach (var rung in ilLadderPou.RungEntities)
                    {
                        if (rung.CompiledInstructionList != null && rung.CompiledInstructionList.Count > 0)
                        {
                            lines.AddRange(rung.CompiledInstructionList);
                        }
                        else
                        {
                            lines.AddRange(rung.InstructionLines.Select(l => l.InstructionLine));
                        }
                    }
                }
            }

            return new IlSection(pou.Id, pou.SectionNumber, pou.Name, pou is PeriodicPou, lines);
        }

        private byte[] SerializeProject(ProjectDescriptor project)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new XmlTextWriter(stream, new UTF8Encoding(false)))
                {
                    ReadWriteXmlHelper.WriteObjectCustom(writer, _serializerProvider, null, false, typeof(ProjectDescriptor).Name, project);
                }

                return stream.ToArray();
            }
        }

        private void WriteApplicationFile(string path)
        {
            using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                foreach (var section in _sections)
                {
                    writer.WriteLine("(* {0} {1} *)", section.PouIndex, section.Name);
                    foreach (var line in section.Lines)
                    {
                        writer.WriteLine(line);
                    }
                }
            }
        }

        #endregion
    }
}
