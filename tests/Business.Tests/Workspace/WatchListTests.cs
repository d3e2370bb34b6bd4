using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class WatchListTests : SuspendedValidation
    {
        [Fact]
        public void AddsAListWithObjectsAndRemovesThem()
        {
            Workspace.Open(out ProjectDescriptor project);
            var watchLists = new WatchListController(false);

            watchLists.AddWatchlistExecute();
            var list = project.SoftwareConfiguration.WatchLists.Single();
            Assert.Same(list, watchLists.SelectedWatchList.Entity);
            watchLists.AddNewObjectToWatchListCommandExecute("%i0.0");
            watchLists.AddNewObjectToWatchListCommandExecute("%Q0.0");
            Assert.Equal(new[] { "%I0.0", "%Q0.0" }, list.WatchListItemEntities.Select(i => i.Address));

            watchLists.RemoveObjectFromWatchListCommandExecute(list.WatchListItemEntities[0]);
            Assert.Equal("%Q0.0", list.WatchListItemEntities.Single().Address);
            watchLists.RemoveWatchlistExecute(list.Id);
            Assert.Empty(project.SoftwareConfiguration.WatchLists);
            Assert.Null(watchLists.SelectedWatchList);
        }
    }
}
