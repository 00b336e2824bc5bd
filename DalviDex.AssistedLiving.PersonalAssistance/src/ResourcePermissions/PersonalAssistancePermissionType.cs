using System;
using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.ResourcePermissions
{
    /// <summary>
    /// The Personal Assistance feature permissions. The care backend's ids for them are not known
    /// here, so these ids are this app's own; a backend grants them by listing these ids.
    /// </summary>
    public class PersonalAssistancePermissionType : ResourcePermission
    {
        public PersonalAssistancePermissionType(Guid id, string name, bool defaultState) : base(id, name, defaultState)
        {
        }

        /// <summary>
        /// Registers every static permission of this type with the given manager.
        /// </summary>
        public static void RegisterPermisstionTypes(IPermissionManager permissionManager)
        {
            foreach (PersonalAssistancePermissionType type in ResourcePermission.GetAll<PersonalAssistancePermissionType>())
            {
                permissionManager.RegisterPermission(type);
            }
        }

        /// <summary>
        /// The module as a whole; it also makes the time and attendance cache sync run.
        /// </summary>
        public static PersonalAssistancePermissionType PersonalAssistance = new PersonalAssistancePermissionType(
            new Guid("f1d0cd61-e103-441e-a54c-fa6165af0afe"),
            nameof(PersonalAssistance),
            false
        );

        /// <summary>
        /// Loading, saving and signing timesheets.
        /// </summary>
        public static PersonalAssistancePermissionType PersonalAssistanceTimesheets = new PersonalAssistancePermissionType(
            new Guid("e7c469f6-2cc2-4ac7-ba6f-466dd93168a1"),
            nameof(PersonalAssistanceTimesheets),
            false
        );
    }
}
