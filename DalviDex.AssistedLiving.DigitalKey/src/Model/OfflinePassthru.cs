using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Passthru code stored for a lock, used when the lock holds no access for the user and the
    /// server cannot be reached. Its ObjectId is the lock id.
    /// </summary>
    internal class OfflinePassthru : IdentifiableObject
    {
        public string LockId { get; set; } = string.Empty;

        /// <summary>
        /// The code as a base64 string.
        /// </summary>
        public string Content { get; set; } = string.Empty;
    }
}
