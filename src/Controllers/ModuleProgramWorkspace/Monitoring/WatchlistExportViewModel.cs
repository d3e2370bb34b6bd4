/*
 * Holds the watch lists chosen for export, on top of what ExportBaseViewModel provides. The list
 * is null until DefineWatchlistsToExport stores it, and WatchlistsToExport returns it unchanged.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.CustomerSoftware.Pace;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{
	public class WatchlistExportViewModel : ExportBaseViewModel
	{

		#region Fields


		private List<WatchListViewModel> _watchlistsToExport;


		#endregion



		#region Properties


		public List<WatchListViewModel> WatchlistsToExport
		{
			get { return _watchlistsToExport; }
		}

		#endregion



		#region Constructor

		public WatchlistExportViewModel()
		{

		}

		#endregion



		#region Methods


		/// <summary>
		/// Keeps a reference to the caller's list, not a copy, so later changes the caller makes to
		/// it show through WatchlistsToExport.
		/// </summary>
		public void DefineWatchlistsToExport(List<WatchListViewModel> watchlistsToExport)
		{
			_watchlistsToExport = watchlistsToExport;
		}

		#endregion

	}

}
