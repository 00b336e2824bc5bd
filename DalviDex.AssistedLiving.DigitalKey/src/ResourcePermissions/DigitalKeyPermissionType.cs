using System;
using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Model;

namespace DalviDex.AssistedLiving.DigitalKey.ResourcePermissions
{
    /// <summary>
    /// Defines available permission types for the assisted living resouce permissions.
    /// </summary>
    public class DigitalKeyPermissionType : ResourcePermission
    {
        /// <summary>
        /// Permission to access and manage the digital keys
        /// </summary>
        public static DigitalKeyPermissionType DigitalKeyManagement = new DigitalKeyPermissionType(Guid.Parse("148a5a1f-4cf2-4a13-a2cd-a6fe010201d6"), "DigitalKeyManagement", true);

        /// <summary>
        /// Gets or sets whether the user has locksmith permissions or not.
        /// A locksmith is allowed to do blacklisting.
        /// </summary>
        public static DigitalKeyPermissionType Locksmith = new DigitalKeyPermissionType(Guid.Parse("b3af4c7c-c4ba-4a28-92e8-a4b300e9c40f"), "Locksmith", false);

        /// <summary>
        /// Gets or sets whether the user is allowed to change the resulting state from a default of locked to
        /// locked reverse, before locking a lock during key share.
        /// If the user is not allowed to this state will always revert to the locked state.
        /// This feature is only available for locks supporting stateful lock reversing
        /// </summary>
        public static DigitalKeyPermissionType LocksmithReverseBeforeLocking = new DigitalKeyPermissionType(Guid.Parse("18ee14b5-6f9b-49f5-abbd-aa0f0101df89"), "LocksmithReverseBeforeLocking", false);

        /// <summary>
        /// Temporary feature flag to enable the fota critical updates for harald locks in one market. That Harald lock must be disabled in the firmwaremanager.
        /// </summary>
        public static DigitalKeyPermissionType EnableCriticalFirmwareUpgradeForHarald = new DigitalKeyPermissionType(Guid.Parse("5bdced9b-417f-4142-83f2-616bf99f7bef"), "EnableCriticalFirmwareUpgradeForHarald", false);

        /// <summary>
        /// Temporary feature flag to enable the fota critical updates for tyra locks in one market. That Tyra lock must be disabled in the firmwaremanager.
        /// </summary>
        public static DigitalKeyPermissionType EnableCriticalFirmwareUpgradeForTyra = new DigitalKeyPermissionType(Guid.Parse("0eeace0e-03a8-4a2e-8e54-ae3d8e65a06e"), "EnableCriticalFirmwareUpgradeForTyra", false);

        /// <summary>
        /// Temporary feature flag to enable the B3FOTA update of Tyra firmware
        /// </summary>
        public static DigitalKeyPermissionType EnableApplyB3FotaFirmware = new DigitalKeyPermissionType(Guid.Parse("c1732997-e019-4b99-ac06-c351b0f1ee5a"), "EnableApplyB3FotaFirmware", false);

        /// <summary>
        /// Inherited from ResourcePermission
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="defaultState"></param>
        public DigitalKeyPermissionType(Guid id, string name, bool defaultState) : base(id, name, defaultState) { }

        /// <summary>
        /// Helper method for registering all known DigitalKeyPermissionTypes from the application.
        /// </summary>
        /// <param name="permissionManager"></param>
        public static void RegisterPermisstionTypes(IPermissionManager permissionManager)
        {
            // GetAll collects every public static instance of this type, so a new permission is
            // registered just by declaring it as a static field above. No list needs to be edited.
            foreach (DigitalKeyPermissionType permissionType in GetAll<DigitalKeyPermissionType>())
            {
                // Each permission is registered once with its fixed Guid, name and default state.
                // The manager sees the same set on every call, so the Guid of an existing field
                // must not change.
                permissionManager.RegisterPermission(permissionType);
            }
        }
    }
}
