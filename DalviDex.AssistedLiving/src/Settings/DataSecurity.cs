namespace DalviDex.AssistedLiving.Settings
{
    /// <summary>
    /// Options for handling the data security in the Assisted Living applications.
    /// </summary>
    public enum DataSecurity {
        /// <summary>The data is secured only in transit.</summary>
        Default = 0,

        /// <summary>Include HMAC 256 as data secure function</summary>
        HMAC256Enabled = 1

    }
}
