namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// Functional level of a project: the set of features the project and its controller support. The
    /// value of each level is its number without the dot (level 3.1 is 31), so levels compare in the
    /// order they were released. The names after the <c>ManagementLevelNN</c> ones are other names of
    /// the same levels used by older parts of the program:
    /// the <c>LevelN…</c> names count the levels in release order from level 2.0 on, the <c>FLn</c> and
    /// <c>Vnn</c>/<c>vn_nn</c> names give the level number, <c>Level100</c>/<c>Level600</c> give it in
    /// hundredths, <c>Level17</c>/<c>ManagementLevel1710</c>/<c>v1_0_17</c> name the level whose project
    /// version is 1.7, <c>V230</c> the level whose catalogue version is 2.3.
    /// </summary>
    public enum ManagementLevel
    {
        /// <summary>Unknown level.</summary>
        ManagementLevelUnkwown = 0,

        /// <summary>No valid level (other name of the unknown level).</summary>
        INVALID = ManagementLevelUnkwown,

        /// <summary>Level 1.0.</summary>
        ManagementLevel10 = 10,

        /// <summary>Level 2.0.</summary>
        ManagementLevel20 = 20,

        /// <summary>Level 3.0.</summary>
        ManagementLevel30 = 30,

        /// <summary>Level 3.1.</summary>
        ManagementLevel31 = 31,

        /// <summary>Level 3.2.</summary>
        ManagementLevel32 = 32,

        /// <summary>Level 3.3.</summary>
        ManagementLevel33 = 33,

        /// <summary>Level 4.0.</summary>
        ManagementLevel40 = 40,

        /// <summary>Level 4.1.</summary>
        ManagementLevel41 = 41,

        /// <summary>Level 5.0.</summary>
        ManagementLevel50 = 50,

        /// <summary>Level 5.1.</summary>
        ManagementLevel51 = 51,

        /// <summary>Level 6.0.</summary>
        ManagementLevel60 = 60,

        /// <summary>Level 6.1.</summary>
        ManagementLevel61 = 61,

        /// <summary>Level 6.2.</summary>
        ManagementLevel62 = 62,

        /// <summary>Level 10.0.</summary>
        ManagementLevel100 = 100,

        /// <summary>Level 10.1.</summary>
        ManagementLevel101 = 101,

        /// <summary>Level 10.2.</summary>
        ManagementLevel102 = 102,

        /// <summary>Level 11.0.</summary>
        ManagementLevel110 = 110,

        /// <summary>Level 12.0.</summary>
        ManagementLevel120 = 120,

        /// <summary>Level 1.0.</summary>
        Level10 = ManagementLevel10,

        /// <summary>Level 1.00.</summary>
        Level100 = ManagementLevel10,

        /// <summary>Second level (2.0).</summary>
        Level2 = ManagementLevel20,

        /// <summary>Third level (3.0).</summary>
        Level3 = ManagementLevel30,

        /// <summary>Level 3.0 (functional level 3).</summary>
        FL3 = ManagementLevel30,

        /// <summary>Level 3.0.</summary>
        V30 = ManagementLevel30,

        /// <summary>Level 3.00.</summary>
        v3_00 = ManagementLevel30,

        /// <summary>Level after 3.0 (3.1).</summary>
        Level3Plus = ManagementLevel31,

        /// <summary>Level 3.2.</summary>
        Level3Fbd = ManagementLevel32,

        /// <summary>Level 3.3.</summary>
        Level4 = ManagementLevel33,

        /// <summary>Level 4.0.</summary>
        Level4Plus1 = ManagementLevel40,

        /// <summary>Level 4.0 (functional level 4).</summary>
        FL4 = ManagementLevel40,

        /// <summary>Level 4.1.</summary>
        Level4Plus = ManagementLevel41,

        /// <summary>Level whose project version is 1.7 (4.1).</summary>
        Level17 = ManagementLevel41,

        /// <summary>Level whose project version is 1.7 (4.1).</summary>
        ManagementLevel1710 = ManagementLevel41,

        /// <summary>Level whose project version is 1.7 (4.1).</summary>
        v1_0_17 = ManagementLevel41,

        /// <summary>Level 5.0.</summary>
        Level5 = ManagementLevel50,

        /// <summary>Level 5.0 (functional level 5).</summary>
        FL5 = ManagementLevel50,

        /// <summary>Level 5.0, from which rungs with default metadata are not stored.</summary>
        PlantMode = ManagementLevel50,

        /// <summary>Level 5.1.</summary>
        Level5SC = ManagementLevel51,

        /// <summary>Level 5.1, the level of the execution events.</summary>
        ExecutionEvents = ManagementLevel51,

        /// <summary>Level 6.0.</summary>
        Level5SCFbd = ManagementLevel60,

        /// <summary>Level 6.0 (functional level 6).</summary>
        FL6 = ManagementLevel60,

        /// <summary>Level 6.00.</summary>
        Level600 = ManagementLevel60,

        /// <summary>Level 6.1, from which rungs can be added and deleted online.</summary>
        LevelA = ManagementLevel61,

        /// <summary>Level 10.0, the next functional level after 6.x.</summary>
        FL7 = ManagementLevel100,

        /// <summary>Level whose catalogue version is 2.3 (10.0).</summary>
        V230 = ManagementLevel100,
    }
}
