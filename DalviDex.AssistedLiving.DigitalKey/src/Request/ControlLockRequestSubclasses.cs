namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Class to instruct a company-client lock to be locked
    /// </summary>
    public class ControlClientLockRequest : ControlLockRequest
    {
        public ControlClientLockRequest() : base()
        {
            TypeOfObjectHolder = DalviDex.AssistedLiving.Model.RenritoObjectHolderType.Client;
            // The client holder type keeps no id of its own, so the id starts empty rather than
            // unset.
            ObjectHolderId = string.Empty;
        }
    }

    /// <summary>
    /// Class to instruct a medicin-cabinet-lock to be locked
    /// </summary>
    public class ControlMedicineCabinetLockRequest : ControlLockRequest
    {
        public ControlMedicineCabinetLockRequest() : base()
        {
            TypeOfObjectHolder = DalviDex.AssistedLiving.Model.RenritoObjectHolderType.MedicineCabinet;
        }

        /// <summary>
        /// Alias for ObjectHolderId; the precondition check for medicine cabinets reads
        /// ObjectHolderId, so this must be set before processing.
        /// </summary>
        public string MedicineCabineteId
        {
            get => ObjectHolderId;
            set => ObjectHolderId = value;
        }
    }

    /// <summary>
    /// Class to instruct a location-lock to be locked
    /// </summary>
    public class ControlLocationLockRequest : ControlLockRequest
    {
        public ControlLocationLockRequest() : base()
        {
            TypeOfObjectHolder = DalviDex.AssistedLiving.Model.RenritoObjectHolderType.Location;
        }

        /// <summary>
        /// Alias for ObjectHolderId; failure reports only carry a LocationId when the holder type
        /// is Location, which it always is here.
        /// </summary>
        public string LocationId
        {
            get => ObjectHolderId;
            set => ObjectHolderId = value;
        }
    }
}
