namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Functional level of a project and of a controller firmware, from the oldest to the newest.
    /// Names from other versions of the code stand beside the level they mean, with its value.
    /// </summary>
    public enum ManagementLevel
    {
        /// <summary>Level not known.</summary>
        ManagementLevelUnkwown = -1,
        /// <summary>Invalid level.</summary>
        INVALID = ManagementLevelUnkwown,
        /// <summary>Level not defined.</summary>
        IsNotDefined = ManagementLevelUnkwown,

        /// <summary>Level 1.0.</summary>
        ManagementLevel10 = 10,
        /// <summary>Level 1.0.</summary>
        Level10 = ManagementLevel10,
        /// <summary>Level 1.0.</summary>
        FL3 = ManagementLevel10,

        /// <summary>Level 2.0.</summary>
        ManagementLevel20 = 20,
        /// <summary>Level 2.0.</summary>
        Level2 = ManagementLevel20,
        /// <summary>Level 2.0.</summary>
        FL4 = ManagementLevel20,

        /// <summary>Level 3.0.</summary>
        ManagementLevel30 = 30,
        /// <summary>Level 3.0.</summary>
        Level3 = ManagementLevel30,
        /// <summary>Level 3.0.</summary>
        FL5 = ManagementLevel30,
        /// <summary>Level 3.1.</summary>
        ManagementLevel31 = 31,
        /// <summary>Level 3.1.</summary>
        Level3Plus = ManagementLevel31,
        /// <summary>Level 3.2.</summary>
        ManagementLevel32 = 32,
        /// <summary>Level 3.2.</summary>
        Level3Fbd = ManagementLevel32,
        /// <summary>Level 3.3.</summary>
        ManagementLevel33 = 33,

        /// <summary>Level 4.0.</summary>
        ManagementLevel40 = 40,
        /// <summary>Level 4.0.</summary>
        Level4 = ManagementLevel40,
        /// <summary>Level 4.0.</summary>
        FL6 = ManagementLevel40,
        /// <summary>Level 4.1.</summary>
        ManagementLevel41 = 41,
        /// <summary>Level 4.1.</summary>
        Level4Plus = ManagementLevel41,
        /// <summary>Level 4.1 (catalogue 1.7).</summary>
        Level17 = ManagementLevel41,
        /// <summary>Level 4.1 (catalogue 1.7, 10).</summary>
        ManagementLevel1710 = ManagementLevel41,
        /// <summary>Level 4.1 with the first additions.</summary>
        Level4Plus1 = ManagementLevel41,

        /// <summary>Level 5.0.</summary>
        ManagementLevel50 = 50,
        /// <summary>Level 5.0.</summary>
        Level5 = ManagementLevel50,
        /// <summary>Level 5.0.</summary>
        FL7 = ManagementLevel50,
        /// <summary>Level 5.1.</summary>
        ManagementLevel51 = 51,
        /// <summary>Level 5.1.</summary>
        Level5SC = ManagementLevel51,
        /// <summary>Level 5.1.</summary>
        Level5SCFbd = ManagementLevel51,

        /// <summary>Level 6.0.</summary>
        ManagementLevel60 = 60,
        /// <summary>Level 6.0.</summary>
        Level600 = ManagementLevel60,
        /// <summary>Level 6.0.</summary>
        Configuration = ManagementLevel60,
        /// <summary>Level 6.1.</summary>
        ManagementLevel61 = 61,
        /// <summary>Level 6.1.</summary>
        ExecutionEvents = ManagementLevel61,
        /// <summary>Level 6.2.</summary>
        ManagementLevel62 = 62,

        /// <summary>Level 10.0 (catalogue 2.3).</summary>
        ManagementLevel100 = 100,
        /// <summary>Level 10.0.</summary>
        Level100 = ManagementLevel100,
        /// <summary>Level 10.0 (catalogue 2.3).</summary>
        V230 = ManagementLevel100,
        /// <summary>Level 10.1.</summary>
        ManagementLevel101 = 101,
        /// <summary>Level 10.2.</summary>
        ManagementLevel102 = 102,
        /// <summary>Level 11.0.</summary>
        ManagementLevel110 = 110,
        /// <summary>Level 11.0.</summary>
        LevelA = ManagementLevel110,
        /// <summary>Level 12.0.</summary>
        ManagementLevel120 = 120,
        /// <summary>Level 12.0.</summary>
        PlantMode = ManagementLevel120,
        /// <summary>Level 12.0.</summary>
        V30 = ManagementLevel120
    }
}
