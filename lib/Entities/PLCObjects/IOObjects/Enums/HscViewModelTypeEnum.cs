namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Type of a high speed counter as shown in its editor.
    /// </summary>
    public enum HscViewModelTypeEnum
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>None.</summary>
        Unused = None,
        /// <summary>Simple.</summary>
        Simple = 1,
        /// <summary>Counter.</summary>
        Counter = 2,
        /// <summary>Counter.</summary>
        Compteur = Counter,
        /// <summary>UpDown.</summary>
        UpDown = 3,
        /// <summary>Pulse.</summary>
        Pulse = 4,
        /// <summary>PulseEdge.</summary>
        PulseEdge = 5,
        /// <summary>AquadB.</summary>
        AquadB = 6,
        /// <summary>AquadB.</summary>
        QuadCodeur = AquadB,
        /// <summary>Position.</summary>
        Position = 7,
        /// <summary>Freq.</summary>
        Freq = 8,
        /// <summary>Freq.</summary>
        FrequencyMeter = Freq
    }
}
