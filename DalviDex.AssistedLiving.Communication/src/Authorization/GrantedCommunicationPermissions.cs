/*
 * Holds the three communication feature flags for one user and organization, filled by Initialize
 * from the permission manager. The private setters mean only Initialize changes them.
 */
#region ---------- Using Directives ----------------------------------------------------------- //
using System.Threading.Tasks;

using SharedCore.ResourcePermissions;

using DalviDex.AssistedLiving.Communication.ResourcePermissons;
#endregion

namespace DalviDex.AssistedLiving.Communication.Authorization
{
    public class GrantedCommunicationPermissions
    {
        #region ---------- Properties ------------------------------------------------------------ //
        public bool EnableConversations { get; private set; }
        public bool EnableConversationsByPhonecall { get; private set; }
        public bool EnableAdministrationMessages { get; private set; }
        public bool IsInitialized { get; private set; }
        #endregion

        #region ---------- Methods ------------------------------------------------------------ //
        internal async Task Initialize(IPermissionManager permissionManager, string resourceId, string organisationId)
        {
            // The three lookups run one after another. If one throws, flags set earlier keep their
            // new values and IsInitialized is left unchanged.
            this.EnableConversations = await permissionManager.HasPermission(CommunicationResourcePermissionType.EnableConversations, resourceId, organisationId);
            this.EnableConversationsByPhonecall = await permissionManager.HasPermission(CommunicationResourcePermissionType.EnableConversationsByPhonecall, resourceId, organisationId);
            this.EnableAdministrationMessages = await permissionManager.HasPermission(CommunicationResourcePermissionType.EnableAdministrationMessages, resourceId, organisationId);

            // Set only after every lookup succeeds, so true means all three flags were loaded at
            // least once by this instance.
            this.IsInitialized = true;
        }

        #endregion
    }
}
