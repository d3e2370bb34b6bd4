using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// The code generator and the link to the controller. Each operation is a BeginX/EndX pair: BeginX
    /// starts it and returns at once, EndX waits for its end and returns its <see cref="ActionResult"/>.
    /// </summary>
    public interface IAsyncCodeGeneratorService
    {
        /// <summary>
        /// Gets the POUs in the order of the sections of the last generated code.
        /// </summary>
        IList<ProgramOrganizationUnits> PouSectionsOrdering { get; }

        /// <summary>
        /// Reads the status of the connected controller (state, devices, system objects).
        /// </summary>
        PlcStatusInfo ReadPlcStatus();

        /// <summary>
        /// Applies an online change of a rung to the running controller.
        /// </summary>
        bool UpdateOnlineIlLadderRung(IEnumerable<object> changes, byte[] metadatas, int rungSize, object platformVersion, bool readyToRun, string pouName, object rungId, out int lastChangeIndex);

        /// <summary>
        /// Hands the project and its catalogue version to the generator; the result lists the configuration messages.
        /// </summary>
        AsyncResultWithProgress<object> BeginOpenProject(ProjectDescriptor project, Version catalogVersion, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginOpenProject"/>.
        /// </summary>
        ActionResult EndOpenProject(IAsyncResult asyncResult);

        /// <summary>
        /// Selects the catalogue version the generator works with.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetCatalogVersion(Version catalogVersion, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetCatalogVersion"/>.
        /// </summary>
        ActionResult EndSetCatalogVersion(IAsyncResult asyncResult);

        /// <summary>
        /// Hands the IL code of every POU to the generator; the result lists the messages of each line.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetCodeIl(ProjectDescriptor project, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetCodeIl"/>.
        /// </summary>
        ActionResult EndSetCodeIl(IAsyncResult asyncResult);

        /// <summary>
        /// Compiles the project handed with SetCodeIl together with its metadata.
        /// </summary>
        AsyncResultWithProgress<object> BeginCompileProject(ProjectDescriptor project, byte[] metadatas, AsyncCallback callback, object state, EventHandler<ProgressChangeEventArgs> progressChanged);

        /// <summary>
        /// Ends <see cref="BeginCompileProject"/>.
        /// </summary>
        ActionResult EndCompileProject(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the messages of the last compilation.
        /// </summary>
        AsyncResultWithProgress<object> BeginGetCompilationMessages(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetCompilationMessages"/>.
        /// </summary>
        ActionResult EndGetCompilationMessages(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the buffer sizes of the last compilation (BuffersSizes).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetBuffersSizes(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetBuffersSizes"/>.
        /// </summary>
        ActionResult EndGetBuffersSizes(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the maximum and used program lines (uint[2]).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetProgramLineInfo(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetProgramLineInfo"/>.
        /// </summary>
        ActionResult EndGetProgramLineInfo(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the memory used by the application (ApplicationMemoryUsages).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetAppMemUsage(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetAppMemUsage"/>.
        /// </summary>
        ActionResult EndGetAppMemUsage(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the display configuration buffers (Tuple of sizes and bytes).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetDisplayBuffer(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetDisplayBuffer"/>.
        /// </summary>
        ActionResult EndGetDisplayBuffer(IAsyncResult asyncResult);

        /// <summary>
        /// Writes the application generated last into a binary file in the directory.
        /// </summary>
        AsyncResultWithProgress<object> BeginGenerateBinaryFile(string directory, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGenerateBinaryFile"/>.
        /// </summary>
        ActionResult EndGenerateBinaryFile(IAsyncResult asyncResult);

        /// <summary>
        /// Writes the exchange file the simulator starts from.
        /// </summary>
        AsyncResultWithProgress<object> BeginGenerateSimulatorExchangeFile(string path, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGenerateSimulatorExchangeFile"/>.
        /// </summary>
        ActionResult EndGenerateSimulatorExchangeFile(IAsyncResult asyncResult);

        /// <summary>
        /// Configures a USB connection to the controller with the key.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetUsbConnection(ProjectDescriptor project, string key, string timeout, string unitId, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetUsbConnection"/>.
        /// </summary>
        ActionResult EndSetUsbConnection(IAsyncResult asyncResult);

        /// <summary>
        /// Configures an Ethernet connection to the controller at the address.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetEthernetConnection(ProjectDescriptor project, string address, string unitId, string timeout, string retryDelay, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetEthernetConnection"/>.
        /// </summary>
        ActionResult EndSetEthernetConnection(IAsyncResult asyncResult);

        /// <summary>
        /// Configures a serial (or modem when a phone number is given) connection to the controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetSerialConnection(ProjectDescriptor project, string comPort, string unitId, string baudRate, string dataBits, string parity, string stopBits, string responseTime, string timeBetweenFrames, string phoneNumber, string atInitCommand, string escapeChars, bool keepModbusParameters, bool automaticTimeBetweenFrames, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetSerialConnection"/>.
        /// </summary>
        ActionResult EndSetSerialConnection(IAsyncResult asyncResult);

        /// <summary>
        /// Opens the configured connection.
        /// </summary>
        AsyncResultWithProgress<object> BeginConnect(EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginConnect"/>.
        /// </summary>
        ActionResult EndConnect(IAsyncResult asyncResult);

        /// <summary>
        /// Closes the connection, after backing up the application when asked.
        /// </summary>
        AsyncResultWithProgress<object> BeginDisconnectFromPlc(bool backup, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginDisconnectFromPlc"/>.
        /// </summary>
        ActionResult EndDisconnectFromPlc(IAsyncResult asyncResult);

        /// <summary>
        /// Downloads the compiled application to the controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginPcToPlcTransfert(ProjectDescriptor project, AsyncCallback callback, object state, EventHandler<ProgressChangeEventArgs> progressChanged);

        /// <summary>
        /// Ends <see cref="BeginPcToPlcTransfert"/>.
        /// </summary>
        ActionResult EndPcToPlcTransfert(IAsyncResult asyncResult);

        /// <summary>
        /// Downloads the project metadata to the controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginPcToPlcTransfertMetadata(byte[] metadatas, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginPcToPlcTransfertMetadata"/>.
        /// </summary>
        ActionResult EndPcToPlcTransfertMetadata(IAsyncResult asyncResult);

        /// <summary>
        /// Uploads the application of the controller (the result is the project).
        /// </summary>
        AsyncResultWithProgress<object> BeginPlcToPcTransfert(ManagementLevel level, AsyncCallback callback, object state, EventHandler<ProgressChangeEventArgs> progressChanged);

        /// <summary>
        /// Ends <see cref="BeginPlcToPcTransfert"/>.
        /// </summary>
        ActionResult EndPlcToPcTransfert(IAsyncResult asyncResult);

        /// <summary>
        /// Saves the application of the controller into its non-volatile memory.
        /// </summary>
        AsyncResultWithProgress<object> BeginBackUpPlc(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginBackUpPlc"/>.
        /// </summary>
        ActionResult EndBackUpPlc(IAsyncResult asyncResult);

        /// <summary>
        /// Initializes the data of the controller, after a backup when asked.
        /// </summary>
        AsyncResultWithProgress<object> BeginInitializePlc(bool backup, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginInitializePlc"/>.
        /// </summary>
        ActionResult EndInitializePlc(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the catalogue version, raw level, application level and maximum compiler level of the application in the controller (List of object).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetPlcAppCompatibility(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetPlcAppCompatibility"/>.
        /// </summary>
        ActionResult EndGetPlcAppCompatibility(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the protection flags of the application in the controller (List of bool: active, read password, download active, write password).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetPlcAppProtection(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetPlcAppProtection"/>.
        /// </summary>
        ActionResult EndGetPlcAppProtection(IAsyncResult asyncResult);

        /// <summary>
        /// Gets a password of the application in the controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginGetPlcAppPassword(PasswordType passwordType, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetPlcAppPassword"/>.
        /// </summary>
        ActionResult EndGetPlcAppPassword(IAsyncResult asyncResult);

        /// <summary>
        /// Tells whether the metadata in the controller equals the given metadata (bool).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetPlcSynchronizationWithMetadata(byte[] metadatas, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetPlcSynchronizationWithMetadata"/>.
        /// </summary>
        ActionResult EndGetPlcSynchronizationWithMetadata(IAsyncResult asyncResult);

        /// <summary>
        /// Tells whether the controller marks its metadata out of step with its application (bool).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetMetadataDesynchroWithApp(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetMetadataDesynchroWithApp"/>.
        /// </summary>
        ActionResult EndGetMetadataDesynchroWithApp(IAsyncResult asyncResult);

        /// <summary>
        /// Marks the controller's metadata in or out of step with its application.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetMetadataDesynchroWithApp(bool desynchronized, AsyncCallback callback, object state = null);

        /// <summary>
        /// Ends <see cref="BeginSetMetadataDesynchroWithApp"/>.
        /// </summary>
        ActionResult EndSetMetadataDesynchroWithApp(IAsyncResult asyncResult);

        /// <summary>
        /// Sends the configuration of the changed objects to the running controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetOnlineConfiguration(ProjectDescriptor project, IEnumerable<BasePlcObject> modifiedObjects, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetOnlineConfiguration"/>.
        /// </summary>
        ActionResult EndSetConfigurationOnline(IAsyncResult asyncResult);

        /// <summary>
        /// Sets the real-time clock of the controller from its BCD words.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetRtcTime(string secondsBcd, string hoursMinutesBcd, string monthDaysBcd, string centuryYearsBcd, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetRtcTime"/>.
        /// </summary>
        ActionResult EndSetRtcTime(IAsyncResult asyncResult);

        /// <summary>
        /// Forces (or releases) an I/O of the controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginForceOnlineIo(Enum forceType, string address, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginForceOnlineIo"/>.
        /// </summary>
        ActionResult EndForceOnlineIo(IAsyncResult asyncResult);

        /// <summary>
        /// Writes one object of the controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginWriteObjectOnline(string address, string value, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginWriteObjectOnline"/>.
        /// </summary>
        ActionResult EndWriteObjectOnline(IAsyncResult asyncResult);

        /// <summary>
        /// Writes several objects of the controller (the result maps each address to its success).
        /// </summary>
        AsyncResultWithProgress<object> BeginWriteObjectsOnline(IDictionary<string, string> values, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginWriteObjectsOnline"/>.
        /// </summary>
        ActionResult EndWriteObjectsOnline(IAsyncResult asyncResult);

        /// <summary>
        /// Sets the objects that ReadMemories reads.
        /// </summary>
        AsyncResultWithProgress<object> BeginSetReadMemories(IEnumerable<string> addresses, EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginSetReadMemories"/>.
        /// </summary>
        ActionResult EndSetReadMemories(IAsyncResult asyncResult);

        /// <summary>
        /// Reads the objects set with SetReadMemories (the result maps each address to its value).
        /// </summary>
        AsyncResultWithProgress<object> BeginReadMemories(EventHandler<ProgressChangeEventArgs> progressChanged, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginReadMemories"/>.
        /// </summary>
        ActionResult EndReadMemories(IAsyncResult asyncResult);

        /// <summary>
        /// Inserts an IL line into the application of the running controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginInsertLine(object pou, int sectionNumber, int index, string instruction, int progress, int rungSize, bool readyToRun, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginInsertLine"/>.
        /// </summary>
        ActionResult EndInsertLine(IAsyncResult asyncResult);

        /// <summary>
        /// Deletes an IL line from the application of the running controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginDeleteLine(int sectionNumber, int index, int progress, bool readyToRun, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginDeleteLine"/>.
        /// </summary>
        ActionResult EndDeleteLine(IAsyncResult asyncResult);

        /// <summary>
        /// Replaces an IL line of the application of the running controller.
        /// </summary>
        AsyncResultWithProgress<object> BeginReplaceLine(object pou, int sectionNumber, int index, string instruction, bool readyToRun, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginReplaceLine"/>.
        /// </summary>
        ActionResult EndReplaceLine(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the index of the first expansion module that differs from the configuration, -1 when none (int).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetExpanderIndex(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetExpanderIndex"/>.
        /// </summary>
        ActionResult EndGetExpanderIndex(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the functional mode of a digital module (uint).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetFunctionalModeForDigitalModule(int moduleIndex, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetFunctionalModeForDigitalModule"/>.
        /// </summary>
        ActionResult EndGetFunctionalModeForDigitalModule(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the special configuration buffer of a digital module (byte[]).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetSpecialConfBufferForDigitalModule(int moduleIndex, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetSpecialConfBufferForDigitalModule"/>.
        /// </summary>
        ActionResult EndGetSpecialConfBufferForDigitalModule(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the special configuration buffer of an analog module (byte[]).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetSpecialConfBufferForAnalogModule(int moduleIndex, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetSpecialConfBufferForAnalogModule"/>.
        /// </summary>
        ActionResult EndGetSpecialConfBufferForAnalogModule(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the fallback values of a module (byte[]).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetQFallbackModuleConf(int moduleIndex, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetQFallbackModuleConf"/>.
        /// </summary>
        ActionResult EndGetQFallbackModuleConf(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the fallback values of the EtherNet/IP adapter (byte[]).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetQFallbackEthernetIp(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetQFallbackEthernetIp"/>.
        /// </summary>
        ActionResult EndGetQFallbackEthernetIp(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the fallback values of the Modbus mapping (byte[]).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetQFallbackModbusMapping(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetQFallbackModbusMapping"/>.
        /// </summary>
        ActionResult EndGetQFallbackModbusMapping(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the SMS configuration (List of List of string).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetSmsConf(AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetSmsConf"/>.
        /// </summary>
        ActionResult EndGetSmsConf(IAsyncResult asyncResult);

        /// <summary>
        /// Gets a motion task table (Tuple of names, comments and buffers).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetMotionTaskTable(int index, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetMotionTaskTable"/>.
        /// </summary>
        ActionResult EndGetMotionTaskTable(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the configuration buffers of the Modbus I/O scanner (Tuple of two byte[]).
        /// </summary>
        AsyncResultWithProgress<object> BeginGetModbusIoScannerBuffers(object ioScanner, int linkType, AsyncCallback callback, object state);

        /// <summary>
        /// Ends <see cref="BeginGetModbusIoScannerBuffers"/>.
        /// </summary>
        ActionResult EndGetModbusIoScannerBuffers(IAsyncResult asyncResult);
    }
}
