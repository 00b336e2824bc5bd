using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class GroupRenritoObjectMapping : MappingObject
    {
        /// <summary>
        /// The type tells which kind of object RenritoObjectId refers to.
        /// </summary>
        public RenritoObjectType RenritoObjectType { get; set; }

        public string GroupId { get; set; } = string.Empty;

        public string RenritoObjectId { get; set; } = string.Empty;
    }
}
