/*
 * Defines this module's permission types as ResourcePermission instances. Each has a fixed GUID, a
 * name and a default state. RegisterPermisstionTypes hands them to a permission manager. Both
 * types shown here start disabled by default.
 */
using System;
using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Model;

namespace DalviDex.AssistedLiving.ResourcePermissions
{
    public class AssistedLivingPermissionType : ResourcePermission
    {
        public AssistedLivingPermissionType(Guid id, string name, bool defaultState) : base(id, name, defaultState)
        {
        }

        /// <summary>
        /// Registers, one by one, whatever ResourcePermission.GetAll returns for this type with the
        /// given manager.
        /// </summary>
        public static void RegisterPermisstionTypes(IPermissionManager permissionManager)
        {
            foreach (AssistedLivingPermissionType type in ResourcePermission.GetAll<AssistedLivingPermissionType>())
            {
                permissionManager.RegisterPermission(type);
            }
        }

        /// <summary>
        /// The GUID and name are literals, so every run registers the same identity for this
        /// permission; false means it starts switched off.
        /// </summary>
        public static AssistedLivingPermissionType EnablePulsenDocumentaionAppLink = new AssistedLivingPermissionType(
            new Guid("d0769068-dda6-49f2-a7a0-a6fe0102986e"),
            "EnablePulsenDocumentaionAppLink",
            false
        );

        public static AssistedLivingPermissionType EnableClientMessages = new AssistedLivingPermissionType(
            new Guid("28914fd6-4688-44c4-8498-e24134e395ff"),
            "EnableClientMessages",
            false
        );
    }
}
