/*
 * Holds plain data for one serial-line IO scanner device: identifiers, addresses and timing as
 * settable properties, plus three collections for init requests, channels and module extension
 * objects. The collections are created by the constructor, and the properties return those same
 * instances.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using System.Runtime.Serialization;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Marked for runtime serialization, so the instance has no references to services or live view
    /// state.
    /// </summary>
    [Serializable]
    public class SerialLineProtocolIoScannerLightViewModel
    {
        #region Device Fields

        /// <summary>
        /// Device values are plain settable properties; only the two ids are numbers, and the rest,
        /// such as slave address and response time, are held as text with no parsing or checks
        /// here.
        /// </summary>
        public int DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string Address { get; set; }

        public string DeviceTypeName { get; set; } 

        public int DeviceTypeId { get; set; } 

        public string SlaveAddress { get; set; }

        public string ResponseTime { get; set; }

        public string ResetVariable { get; set; }
        
        public string InitRequestUnitId { get; set; }

        public string ChannelUnitId { get; set; }
        #endregion

        #region Lists
        /// <summary>
        /// Returns the collection made in the constructor, so contents change by adding to or
        /// removing from that instance.
        /// </summary>
        public ObservableCollection<IoScannerInitRequestLightViewModel> InitRequests
        {
            get { return _initRequests; }
            set
            {

            } 
        }

        public ObservableCollection<IoScannerChannelLightViewModel> Channels
        {
            get { return _channels; }
            set
            {

            }
        }

        public ObservableCollection<ModuleExtensionObject> ModuleExtensionObjects
        {
            get { return _moduleExtensionObjects; }
            set
            {

            }
        }
        
        #endregion

        #region Fields

        /// <summary>
        /// The backing collections carry attributes that mark them to be skipped by XML and
        /// data-contract serialization.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private readonly ObservableCollection<IoScannerChannelLightViewModel> _channels;
        [IgnoreDataMember]
        [XmlIgnore]
        private readonly ObservableCollection<IoScannerInitRequestLightViewModel> _initRequests;
        [IgnoreDataMember]
        [XmlIgnore] 
        private readonly ObservableCollection<ModuleExtensionObject> _moduleExtensionObjects;

        #endregion


        /// <summary>
        /// All three collections start empty, so the list properties never return null.
        /// </summary>
        public SerialLineProtocolIoScannerLightViewModel()
        {
             _channels = new ObservableCollection<IoScannerChannelLightViewModel>();
            _initRequests = new ObservableCollection<IoScannerInitRequestLightViewModel>();
            _moduleExtensionObjects = new ObservableCollection<ModuleExtensionObject>();

        }
    }
}
