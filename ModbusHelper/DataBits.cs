namespace ModbusHelper {
    /// <summary>
    /// Summary description for DataBits
    /// </summary>
    public enum DataBits {
        
        /// <summary>
        /// The DataBits value of 5.
        /// </summary>
        DB_5 = 5,
        
        /// <summary>
        /// The DataBits value of 6.
        /// </summary>
        DB_6 = 6,
        
        /// <summary>
        /// The DataBits value of 7.
        /// </summary>
        DB_7 = 7,
        
        /// <summary>
        /// The DataBits value of 8.
        /// </summary>
        DB_8 = 8,
    }
}
