namespace TellaRen.Response.DataObjects
{
    /// <summary>
    /// Determines who uses DigitalKeyLocations.
    /// </summary>
    public enum LockOwnerType
    {
        /// <summary>
        /// Keylock typically used for residents.
        /// </summary>
        Client = 0,
        /// <summary>
        /// Keylock typically used for office rooms.
        /// </summary>
        Location = 1,

    }
}
