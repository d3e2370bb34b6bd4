/*
 * Checks that a catalogue version maps to a management level and back. The level found must not
 * exceed the maximum, and a version beyond every known level throws ManagementLevelException.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Foundation
{
    [Collection("Program")]
    public class ManagementLevelTests
    {
        [Fact]
        public void CatalogueVersionsMapToTheirLevelAndBack()
        {
            var levels = TestStart.Container.GetInstance<IManagementLevelService>();

            ManagementLevel level = levels.GetManagementLevelFollowingCatalogVersion(new Version(1, 3, 0, 7));

            Assert.Equal(new Version(1, 3, 0, 0), levels.GetCatalogVersionFromMntLevel(level));
            Assert.True(levels.GetManagementLevelMax() >= level);
            Assert.Throws<ManagementLevelException>(() => levels.GetManagementLevelFollowingCatalogVersion(new Version(9, 9, 9)));
        }
    }
}
