/*
 * Adds an integer Index to what ImportBaseViewModel provides for a watch list import.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.CustomerSoftware.Pace;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{

	public class WatchlistImportViewModel : ImportBaseViewModel
	{

		#region Fields


		private int _index;


		#endregion

		#region Properties


		public int Index
		{
			get { return _index; }
			set
			{
				if (_index != value)
				{
					_index = value;
				}
			}
		}

		#endregion

		public WatchlistImportViewModel()
		{
			// Index starts at -1 and keeps that value until a caller assigns another one.
			Index = -1;
		}
	}

}
