/*
 * Holds the editable Ethernet settings of a network-connected CPU and validates them through
 * IDataErrorInfo. Which rules apply depends on IpAllocationMode: the network name is checked only
 * in DHCP mode, and the addresses only in Fixe mode. Address checks are chained, so subnet errors
 * are reported only when the IP address passes and gateway errors only when both pass. For that
 * reason each address setter re-notifies the other address properties, which lets bound views
 * query their errors again.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
	/// <summary>
	/// Changing the allocation mode changes which fields are validated, so the mode setter
	/// re-notifies every validated field.
	/// </summary>
	public class NetworkCpuViewModel : ConnectedCpuViewModel, IDataErrorInfo
	{
		private bool _isConfigured;
		private bool _isNetManage;
		private string _ipAddress;
		private string _fwVersion;
		private bool _isBlinking;
		private string _networkName;
		private IpAllocationModes _ipAllocationMode;
		private string _subnetMask;
		private string _gatewayAddress;
		private bool _saveSettings;
		public bool IsConfigured
		{
			get
			{
				return this._isConfigured;
			}
			set
			{
				if (this._isConfigured != value)
				{
					this._isConfigured = value;
					base.OnPropertyChanged("IsConfigured");
				}
			}
		}
		public bool IsNetManage
		{
			get
			{
				return this._isNetManage;
			}
			set
			{
				if (this._isNetManage != value)
				{
					this._isNetManage = value;
					base.OnPropertyChanged("IsNetManage");
				}
			}
		}
		public bool SaveSettings
		{
			get
			{
				return this._saveSettings;
			}
			set
			{
				if (this._saveSettings != value)
				{
					this._saveSettings = value;
					base.OnPropertyChanged("SaveSettings");
				}
			}
		}
		public IpAllocationModes IpAllocationMode
		{
			get
			{
				return this._ipAllocationMode;
			}
			set
			{
				if (this._ipAllocationMode != value)
				{
					this._ipAllocationMode = value;
					if (this._ipAllocationMode == IpAllocationModes.Fixe)
					{
						this.GatewayAddress = this.GatewayAddress;
						this.SubnetMask = this.SubnetMask;
						this.IpAddress = this.IpAddress;
					}
					// All four validated properties are re-notified after a mode change, because
					// the indexer returns different results for each depending on the mode.
					base.OnPropertyChanged("IpAllocationMode");
					this.OnCleanPropertyChanged("IpAddress");
					this.OnCleanPropertyChanged("GatewayAddress");
					this.OnCleanPropertyChanged("SubnetMask");
					this.OnCleanPropertyChanged("NetworkName");
				}
			}
		}
		public string NetworkName
		{
			get
			{
				return this._networkName;
			}
			set
			{
				if (this._networkName != value)
				{
					this._networkName = value;
					base.OnPropertyChanged("NetworkName");
				}
			}
		}
		public string GatewayAddress
		{
			get
			{
				return this._gatewayAddress;
			}
			set
			{
				if (this._gatewayAddress != value)
				{
					this._gatewayAddress = value;
					// The IP and subnet are re-notified because their validation reads the
					// gateway's sibling fields, and the gateway's own check reads both of them.
					base.OnPropertyChanged("IpAddress");
					this.OnCleanPropertyChanged("SubnetMask");
					base.OnPropertyChanged("GatewayAddress");
				}
			}
		}
		public string SubnetMask
		{
			get
			{
				return this._subnetMask;
			}
			set
			{
				if (this._subnetMask != value)
				{
					this._subnetMask = value;
					base.OnPropertyChanged("IpAddress");
					this.OnCleanPropertyChanged("SubnetMask");
					base.OnPropertyChanged("GatewayAddress");
				}
			}
		}
		public override bool IsBlinking
		{
			get
			{
				return this._isBlinking;
			}
			set
			{
				if (this._isBlinking != value)
				{
					this._isBlinking = value;
					base.OnPropertyChanged("IsBlinking");
				}
			}
		}
		public string FwVersion
		{
			get
			{
				return this._fwVersion;
			}
			set
			{
				if (this._fwVersion != value)
				{
					this._fwVersion = value;
					// The value must be non-null, since Replace is called on it. Every "V" is
					// removed before parsing, so "V1.2" becomes "1.2".
					base.FirmwareVersion = new CpuFirmwareVersion(this._fwVersion.Replace("V", string.Empty));
					base.OnPropertyChanged("FwVersion");
				}
			}
		}
		public string IpAddress
		{
			get
			{
				return this._ipAddress;
			}
			set
			{
				if (this._ipAddress != value)
				{
					this._ipAddress = value;
					base.OnPropertyChanged("IpAddress");
					this.OnCleanPropertyChanged("SubnetMask");
					base.OnPropertyChanged("GatewayAddress");
					// ExposedName returns IpAddress, so it is re-notified only when the new
					// address is non-empty.
					if (!string.IsNullOrEmpty(this._ipAddress))
					{
						base.OnPropertyChanged("ExposedName");
					}
				}
			}
		}
		public string MacAddress
		{
			get;
			set;
		}
		public override string ExposedName
		{
			get
			{
				return this.IpAddress;
			}
		}
		public void SaveAdvancedViewModel()
		{
		}
		/// <summary>
		/// Only forwards to the base notification; no extra behaviour is added here.
		/// </summary>
		protected void OnCleanPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
		}
		public bool IsValid
		{
			get
			{
				// True only when all four per-field errors concatenate to an empty string.
				return string.IsNullOrEmpty(this.Error);
			}
		}
		public string Error
		{
			get
			{
				// Concatenates the per-field errors in a fixed order. Empty results add nothing,
				// so the string is empty when every field passes.
				return this["IpAddress"] + this["GatewayAddress"] + this["SubnetMask"] + this["NetworkName"];
			}
		}
		public string this[string columnName]
		{
			get
			{
				string ipAddressError;
				string subnetMaskError;
				string gatewayError;
				if (columnName != null)
				{
					if (columnName == "NetworkName")
					{
						// In DHCP mode the name must be non-empty and consist only of ASCII
						// letters, digits or underscores. For example, "PLC_01" passes and
						// "PLC-01" fails.
						if (this.IpAllocationMode == IpAllocationModes.DHCP)
						{
							Regex regex = new Regex("^[a-zA-Z0-9_]+$");
							if (string.IsNullOrEmpty(this.NetworkName))
							{
								return LocalizationResources.EthernetConfDeviceNameEmpty;
							}
							if (!regex.IsMatch(this.NetworkName))
							{
								return string.Format(LocalizationResources.EthernetConfBadDeviceName, this.NetworkName);
							}
						}
					}
					else
					{
						if (columnName == "IpAddress")
						{
							if (this.IpAllocationMode == IpAllocationModes.Fixe)
							{
								ipAddressError = IpAddressHelper.GetErrorOnIpAddress(this.IpAddress, true);
								// The IP address is checked on its own first. The combined
								// IP-and-mask check runs only when both the address and the mask
								// pass the basic check.
								if (string.IsNullOrEmpty(ipAddressError) && string.IsNullOrEmpty(IpAddressHelper.GetErrorOnIpAddress(this.SubnetMask, true)))
								{
									ipAddressError = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(this.IpAddress, this.SubnetMask);
								}
								return ipAddressError;
							}
						}
						else
						{
							if (columnName == "SubnetMask")
							{
								// The subnet mask is checked only when the IP address itself has
								// no error, which the recursive indexer call determines.
								if (this.IpAllocationMode == IpAllocationModes.Fixe && string.IsNullOrEmpty(this["IpAddress"]))
								{
									subnetMaskError = IpAddressHelper.GetErrorOnSubnetMask(this.IpAddress, this.SubnetMask);
									if (string.IsNullOrEmpty(subnetMaskError))
									{
										subnetMaskError = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(this.IpAddress, this.SubnetMask);
									}
									return subnetMaskError;
								}
							}
							else
							{
								// Three gateway checks run in order, and the first non-empty
								// message is returned.
								if (columnName == "GatewayAddress" && this.IpAllocationMode == IpAllocationModes.Fixe && string.IsNullOrEmpty(this["IpAddress"]) && string.IsNullOrEmpty(this["SubnetMask"]))
								{
									gatewayError = IpAddressHelper.GetErrorOnIpAddress(this.GatewayAddress, true);
									if (string.IsNullOrEmpty(gatewayError))
									{
										gatewayError = IpAddressHelper.GetErrorOnGatewayAddress(this.IpAddress, this.GatewayAddress, this.SubnetMask);
									}
									if (string.IsNullOrEmpty(gatewayError))
									{
										gatewayError = IpAddressHelper.GetErrorOnIpAddressAndSubnetMask(this.GatewayAddress, this.SubnetMask);
									}
									return gatewayError;
								}
							}
						}
					}
				}
				// Reached for unknown or null column names and for fields whose allocation mode
				// does not validate them.
				return string.Empty;
			}
		}
	}
}
