using SharedCore.Model;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Links one device (a lock or a tag) to one holder (a client, location, key safe or medicine
    /// cabinet).
    /// </summary>
    public class RenritoObjectRenritoObjectHolderMapping : MappingObject
    {
        public string RenritoObjectId { get; set; } = string.Empty;

        public RenritoObjectType RenritoObjectType { get; set; }

        public string RenritoObjectHolderId { get; set; } = string.Empty;

        public RenritoObjectHolderType RenritoObjectHolderType { get; set; }
    }

    public class RenritoObjectRenritoObjectHolderMappingCollection : MappingObjectCollection<RenritoObjectRenritoObjectHolderMapping>
    {
    }
}
