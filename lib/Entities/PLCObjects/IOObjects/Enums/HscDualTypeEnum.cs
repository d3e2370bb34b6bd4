namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Type of a dual-phase high speed counter.
    /// </summary>
    public enum HscDualTypeEnum
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Simple.</summary>
        Simple = 1,
        /// <summary>Pulse.</summary>
        Pulse = 2,
        /// <summary>AB.</summary>
        AB = 3,
        /// <summary>Quad.</summary>
        Quad = 4,
        /// <summary>QuadX1.</summary>
        QuadX1 = 5,
        /// <summary>QuadABz.</summary>
        QuadABz = 6,
        /// <summary>CwCcw.</summary>
        CwCcw = 7,
        /// <summary>CwCcw1.</summary>
        CwCcw1 = 8,
        /// <summary>CwCcw2.</summary>
        CwCcw2 = 9,
        /// <summary>Freq.</summary>
        Freq = 10,
        /// <summary>FreqSG.</summary>
        FreqSG = 11,
        /// <summary>Freq1ShotGate.</summary>
        Freq1ShotGate = 12,
        /// <summary>FreqSG1ShotGate.</summary>
        FreqSG1ShotGate = 13,
        /// <summary>FreqMeasureRatio.</summary>
        FreqMeasureRatio = 14
    }
}
