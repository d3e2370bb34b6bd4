/*
 * Represents a CPU reached through a COM port. It shows the port and, for non-serial connection
 * types, the connection type in ExposedName.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
	public class SerialCpuViewModel : LocalCpuViewModel
	{
		private string _comPort;
		private string _details;
		private ComConnectionTypes _connectionType;
		public SerialCpuViewModel()
		{
			// Every instance of this class is marked as a COM-port connection from construction.
			this.IsComPort = true;
		}
		public string ComPort
		{
			get
			{
				return this._comPort;
			}
			set
			{
				this._comPort = value;
				base.OnPropertyChanged("ComPort");
				if (value != null)
				{
					base.OnPropertyChanged("ExposedName");
				}
			}
		}
		public string Details
		{
			get
			{
				return this._details;
			}
			set
			{
				this._details = value;
				base.OnPropertyChanged("Details");
			}
		}
		public ComConnectionTypes ConnectionType
		{
			get
			{
				return this._connectionType;
			}
			set
			{
				this._connectionType = value;
				base.OnPropertyChanged("ConnectionType");
				base.OnPropertyChanged("ExposedName");
			}
		}
		public override string ExposedName
		{
			get
			{
				// For ComPort "3", a Serial connection gives "COM3"; any other type appends "@"
				// and the enum value's name.
				return string.Format("COM{0}{1}", this.ComPort, (ComConnectionTypes.Serial == this.ConnectionType) ? string.Empty : ("@" + this.ConnectionType));
			}
		}
	}
}
