namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Baud rate of a serial line.
    /// </summary>
    public enum Baud
    {
        /// <summary>1200 bauds.</summary>
        Rs_1200 = 1200,
        /// <summary>1200 bauds.</summary>
        Baud1200 = Rs_1200,
        /// <summary>2400 bauds.</summary>
        Rs_2400 = 2400,
        /// <summary>2400 bauds.</summary>
        Baud2400 = Rs_2400,
        /// <summary>4800 bauds.</summary>
        Rs_4800 = 4800,
        /// <summary>4800 bauds.</summary>
        Baud4800 = Rs_4800,
        /// <summary>9600 bauds.</summary>
        Rs_9600 = 9600,
        /// <summary>9600 bauds.</summary>
        Baud9600 = Rs_9600,
        /// <summary>19200 bauds.</summary>
        Rs_19200 = 19200,
        /// <summary>19200 bauds.</summary>
        Baud19200 = Rs_19200,
        /// <summary>19200 bauds.</summary>
        Baud19K = Rs_19200,
        /// <summary>38400 bauds.</summary>
        Rs_38400 = 38400,
        /// <summary>38400 bauds.</summary>
        Baud38K = Rs_38400,
        /// <summary>57600 bauds.</summary>
        Rs_57600 = 57600,
        /// <summary>57600 bauds.</summary>
        Baud57600 = Rs_57600,
        /// <summary>57600 bauds.</summary>
        Baud57K = Rs_57600,
        /// <summary>115200 bauds.</summary>
        Rs_115200 = 115200,
        /// <summary>115200 bauds.</summary>
        Baud115K = Rs_115200
    }
}
