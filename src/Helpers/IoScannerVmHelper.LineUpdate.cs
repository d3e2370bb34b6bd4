/*
 * Keeps serial-line I/O scanner devices in step with their view models, and clears the axis of
 * drive function blocks whose addresses the user agrees to drop. UpdateLine stops if it gets no
 * view models or no catalogue service; otherwise it passes the devices and a list of the view
 * models to ReBuildIoScannerDevice. ResetObsoleteDriveConfiguration asks the module editor view
 * which deleted drive addresses to reset, then sets each matching drive's axis to None. The class
 * also holds an I/O address pattern and a public flag as shared static state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CtrlIo.CommonTM3BCUtilities;
using JaldeMex.CtrlIo.ModularDeviceUtilities;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
using JaldeMex.Automation.SoMachineBasic.CommonUtility;


namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static partial class IoScannerVmHelper
    {
        #region Members

        /// <summary>
        /// Matches addresses such as "%IW101.0.2", giving prefix "%IW" and suffix ".0.2"; the
        /// middle must be three digits starting with 1, 2 or 3, so "%IW401.0.2" fails.
        /// </summary>
        private static readonly Regex ioRegex = new Regex(@"^(?<prefix>%(I|Q|IW|QW|IWS|QWS))[123][0-9][0-9](?<suffix>\.[0-9]+\.[0-9]+)$");

        /// <summary>
        /// Public and static, so any caller can change it; it starts as false.
        /// </summary>
        public static bool ongoing = false;
        #endregion

        #region private and public methods


        /// <summary>
        /// Filters the element by attribute.
        /// </summary>
        private static IEnumerable<XElement> FilterElemByAttribute(IEnumerable<XElement> elements, string attribute,
            string value)
        {
            // Keeps an element if any of its attributes has this local name, ignoring namespace,
            // and exactly this value. The query is deferred and runs again on each enumeration.
            return from xe in elements
                   where
                       xe.Attributes()
                       .Any(
                           (xa) =>
                           xa.Name.LocalName == attribute &&
                           xa.Value == value)
                   select xe;
        }

        /// <summary>
        /// Updates the line.
        /// </summary>
        public static void UpdateLine(IEnumerable<IoScannerDeviceViewModel> entities,
            IEnumerable<SerialLineIoScannerDeviceEntity> devices)
        {
            // A null view-model sequence makes the call do nothing.
            if (entities != null)
            {
                var catalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();

                // Without a catalogue service nothing is rebuilt.
                if (catalogueService == null)
                {
                    return;
                }

                // Devices and view models are paired by position; ElementAt is called per
                // device, so a non-indexed sequence is walked again for each device.
                ReBuildIoScannerDevice(devices, entities.ToList());
            }
        }


        /// <summary>
        /// Resets the obsolete drive configuration.
        /// </summary>
        private static void ResetObsoleteDriveConfiguration(IEnumerable<string> deletedDriveAddresses, IModuleEditorView moduleEditorView)
        {
            // With no deleted addresses or no view, the user is never asked and no drive changes.
            if (deletedDriveAddresses.Any() && moduleEditorView != null)
            {
                ObsoleteConfOptionViewModel obsoleteConfOptionViewModel = new ObsoleteConfOptionViewModel(deletedDriveAddresses);
                JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses dialogResult = moduleEditorView.AskUserBeforeResetingConf(obsoleteConfOptionViewModel);

                if (dialogResult == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.QuestionResponses.Yes)
                {
                    // Deferred, so each drive in the loop below re-reads which options are marked
                    // IsToBeDeleted.
                    IEnumerable<string> driveAddressesToRemove = 
                        obsoleteConfOptionViewModel.PtoDriveOptionViewModel.Where(optionVm => optionVm.IsToBeDeleted).Select(optionVm => optionVm.PtoDriveFbAddress);
                    
                    foreach (DriveFunctionBlockBase drive in SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<DriveFunctionBlockBase>())
                    {
                        // Turns the axis enum into its string value so it can be compared with the
                        // deleted addresses.
                        string drvAxisValue = StringEnum.GetStringValue(drive.Axis.Value);

                        // The comparison is case-sensitive, and drives already set to None are
                        // skipped.
                        if (driveAddressesToRemove.Any(deletedDrvAddress => drvAxisValue.Equals(deletedDrvAddress)) && drive.Axis.Value != DriveAxis.None)
                        {
                            drive.Axis.Value = DriveAxis.None;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
