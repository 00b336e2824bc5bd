/*
 * Holds one administration message: its text, when it was written, changed and valid to, and the
 * names of the resource, role type and organization. It also keeps internal lists of receiver and
 * read-by links, plus a flag for the current user's read state. Equality checks the base object
 * and each listed scalar field, while the hash uses only ObjectId.
 */
using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Communication.Model
{
    public class AdministrationMessage : IdentifiableObject
    {
        public string Message { get; internal set; } = string.Empty;
        public DateTime WrittenAt { get; internal set; }
        public DateTime ValidTo { get; internal set; }
        public DateTime LastChangedAt { get; set; }

        public string ResourceName { get; internal set; } = string.Empty;
        public string RoleTypeName { get; internal set; } = string.Empty;
        public string OrganizationName { get; internal set; } = string.Empty;

        /// <summary>
        /// Receivers and ReadBy are not compared in Equals, so two messages with different mappings
        /// can still be equal.
        /// </summary>
        internal SharedCore.Model.MappingObjectCollection<AdministrationMessageReceiverMapping> Receivers { get; set; } = new MappingObjectCollection<AdministrationMessageReceiverMapping>();

        internal MappingObjectCollection<AdministrationMessageReadByMapping> ReadBy { get; set; } = new MappingObjectCollection<AdministrationMessageReadByMapping>();

        /// <summary>
        /// This flag is part of Equals, so copies of one message compare unequal once their read
        /// state differs.
        /// </summary>
        public bool IsReadByLoggedInResource { get; set; }

        public override int GetHashCode()
        {
            // Only ObjectId feeds the hash, so changing Message or any other field leaves the hash
            // unchanged.
            return ObjectId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is AdministrationMessage adminMessage)
            {
                // DateTime equality compares ticks and ignores Kind, so timestamps must match to
                // the tick.
                return base.Equals(adminMessage)
                    && adminMessage.Message == Message
                    && adminMessage.WrittenAt == WrittenAt
                    && adminMessage.ValidTo == ValidTo
                    && adminMessage.LastChangedAt == LastChangedAt
                    && adminMessage.ResourceName == ResourceName
                    && adminMessage.RoleTypeName == RoleTypeName
                    && adminMessage.OrganizationName == OrganizationName
                    && adminMessage.IsReadByLoggedInResource == IsReadByLoggedInResource;
            }

            return false;
        }
    }
}
