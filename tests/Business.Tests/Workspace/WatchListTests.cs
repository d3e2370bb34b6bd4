/*
 * Exercises WatchListController against the project's watch list collection in both directions.
 * Lists and items added or removed through the controller appear in the project's entities. Lists
 * edited or cleared in the project show up in the controller's view models, its selection and its
 * WatchListsChanged event. Each test opens a fresh project so the collection starts with only what
 * the test puts in it.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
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
            // "%i0.0" is stored as "%I0.0", so addresses are upper-cased when they are added.
            watchLists.AddNewObjectToWatchListCommandExecute("%i0.0");
            watchLists.AddNewObjectToWatchListCommandExecute("%Q0.0");
            Assert.Equal(new[] { "%I0.0", "%Q0.0" }, list.WatchListItemEntities.Select(i => i.Address));

            // Removal takes the entity rather than a view model, and here it drops the first item,
            // "%I0.0".
            watchLists.RemoveObjectFromWatchListCommandExecute(list.WatchListItemEntities[0]);
            Assert.Equal("%Q0.0", list.WatchListItemEntities.Single().Address);
            // The list is removed by its Id, and the controller's selection is cleared with it.
            watchLists.RemoveWatchlistExecute(list.Id);
            Assert.Empty(project.SoftwareConfiguration.WatchLists);
            Assert.Null(watchLists.SelectedWatchList);
        }

        [Fact]
        public void ListTheProjectAlreadyHoldsReportsItsEditsAndClearedListsLeaveNoSelection()
        {
            Workspace.Open(out ProjectDescriptor project);
            var tank = new WatchListEntity { Name = "Tank" };
            tank.WatchListItemEntities.Add(new WatchListItemEntity { Address = "%MW7" });
            project.SoftwareConfiguration.WatchLists.Add(tank);
            var watchLists = new WatchListController(false);
            int changes = 0;
            // The handler counts every raised event. The test only requires at least one after the
            // edit.
            watchLists.WatchListsChanged += (s, e) => changes++;
            watchLists.SelectedWatchList = watchLists.WatchLists.Single();

            // Changing the item's expression in its view model is expected to rewrite Address in
            // the underlying entity.
            watchLists.SelectedWatchList.WatchListItemsViewModel.Single().Expression = "%MW8";

            Assert.Equal("%MW8", tank.WatchListItemEntities.Single().Address);
            Assert.NotEqual(0, changes);

            // The project collection is cleared without going through the controller, yet the
            // controller's lists and selection empty as well, so the controller follows changes to
            // that collection.
            project.SoftwareConfiguration.WatchLists.Clear();

            Assert.Empty(watchLists.WatchLists);
            Assert.Null(watchLists.SelectedWatchList);
        }

        [Fact]
        public void ItemRetypedInOtherCaseStillFollowsItsObject()
        {
            Workspace.Open(out ProjectDescriptor project);
            var watchLists = new WatchListController(false);
            watchLists.AddWatchlistExecute();
            watchLists.AddNewObjectToWatchListCommandExecute("%MW7");
            WatchListItemViewModel item = watchLists.SelectedWatchList.WatchListItemsViewModel.Single();
            BasePlcObject word = item.BaseObject;

            // Retyping the address in lower case keeps the same BaseObject. A notification sent
            // under the upper-case address therefore still reaches the item and marks its value
            // invalid.
            item.Expression = "%mw7";
            word.NotifyInvalidValue("%MW7");

            Assert.Same(word, item.BaseObject);
            Assert.True(item.IsInvalidValue);
        }
    }
}
