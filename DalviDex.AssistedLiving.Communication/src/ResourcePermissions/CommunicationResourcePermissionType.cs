using System;
using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Model;

namespace DalviDex.AssistedLiving.Communication.ResourcePermissons
{
    /// <summary>
    /// Feature permissions of the communication module, granted through the role types the care
    /// backend sends. All default to off.
    /// </summary>
    public class CommunicationResourcePermissionType : ResourcePermission
    {
        public CommunicationResourcePermissionType(Guid id, string name, bool defaultState) : base(id, name, defaultState)
        {
        }

        public static void RegisterPermisstionTypes(IPermissionManager permissionManager)
        {
            foreach (CommunicationResourcePermissionType type in ResourcePermission.GetAll<CommunicationResourcePermissionType>())
            {
                permissionManager.RegisterPermission(type);
            }
        }

        /// <summary>
        /// Lets the user see which colleagues are online.
        /// </summary>
        public static CommunicationResourcePermissionType EnableConversations = new CommunicationResourcePermissionType(
            new Guid("45214ac2-0a48-4073-b279-983df2afabff"),
            "EnableConversations",
            false
        );

        public static CommunicationResourcePermissionType EnableConversationsByPhonecall = new CommunicationResourcePermissionType(
            new Guid("f4bf127c-b862-467e-8869-918687078a61"),
            "EnableConversationsByPhonecall",
            false
        );

        /// <summary>
        /// Lets the user read the administration messages sent to them.
        /// </summary>
        public static CommunicationResourcePermissionType EnableAdministrationMessages = new CommunicationResourcePermissionType(
            new Guid("904bd532-0ce2-47d2-b59c-d0807e3472a0"),
            "EnableAdministrationMessages",
            false
        );
    }
}
