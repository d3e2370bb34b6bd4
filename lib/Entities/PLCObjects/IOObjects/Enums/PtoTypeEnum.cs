namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Kind of pulse generator.
    /// </summary>
    public enum PtoTypeEnum
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>None.</summary>
        Non = None,
        /// <summary>Pls.</summary>
        Pls = 1,
        /// <summary>Pls.</summary>
        PLS = Pls,
        /// <summary>Pls.</summary>
        PlsOnly = Pls,
        /// <summary>Pwm.</summary>
        Pwm = 2,
        /// <summary>Pwm.</summary>
        PWM = Pwm,
        /// <summary>Pwm.</summary>
        PwmOnly = Pwm,
        /// <summary>Pto.</summary>
        Pto = 3,
        /// <summary>Pto.</summary>
        PTO = Pto,
        /// <summary>Pto.</summary>
        PtoOnly = Pto,
        /// <summary>Pto.</summary>
        PulseDirection = Pto,
        /// <summary>Pto (a pulse train output).</summary>
        Pulse = Pto,
        /// <summary>Pto.</summary>
        Stepper = Pto,
        /// <summary>FreqGen.</summary>
        FreqGen = 4,
        /// <summary>FreqGen.</summary>
        FREQGEN = FreqGen,
        /// <summary>FreqGen.</summary>
        FG = FreqGen,
        /// <summary>FreqGen.</summary>
        FREQUENCY_GENERATOR = FreqGen,
        /// <summary>FreqGen.</summary>
        FrequencyGenerator = FreqGen,
        /// <summary>FreqGen.</summary>
        FreqGenOnly = FreqGen,
        /// <summary>Not configured yet: the generator may still take any type its index allows (mixed address).</summary>
        Mixed = None
    }
}
