namespace ModbusHelper {
    /// <summary>
    /// Summary description for BaudRates
    /// </summary>
    public enum BaudRates {
        
        /// <summary>
        /// The BaudRates value of 1200.
        /// </summary>
        Baud_1200 = 1200,
        
        /// <summary>
        /// The BaudRates value of 2400.
        /// </summary>
        Baud_2400 = 2400,
        
        /// <summary>
        /// The BaudRates value of 4800.
        /// </summary>
        Baud_4800 = 4800,
        
        /// <summary>
        /// The BaudRates value of 9600.
        /// </summary>
        Baud_9600 = 9600,
        
        /// <summary>
        /// The BaudRates value of 19200.
        /// </summary>
        Baud_19200 = 19200,
        
        /// <summary>
        /// The BaudRates value of 38400.
        /// </summary>
        Baud_38400 = 38400,
        
        /// <summary>
        /// The BaudRates value of 57600.
        /// </summary>
        Baud_57600 = 57600,
        
        /// <summary>
        /// The BaudRates value of 115200.
        /// </summary>
        Baud_115200 = 115200,
    }
}
