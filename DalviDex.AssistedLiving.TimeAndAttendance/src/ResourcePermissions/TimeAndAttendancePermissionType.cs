using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Model;
using System;

namespace DalviDex.AssistedLiving.TimeAndAttendance.ResourcePermissions
{
    /// <summary>
    /// Defines all time and attendance permission types.
    /// </summary>
    public class TimeAndAttendancePermissionType : ResourcePermission
    {
        #region Public members

        /// <summary>
        /// Gets a primitive time and attendance permission. This permission is incompatible with the planned time and attendance permission.
        /// </summary>
        public static TimeAndAttendancePermissionType TimeAndAttendance = new TimeAndAttendancePermissionType(Guid.Parse("cbf18831-285e-4621-80d9-a61300d8261b"), nameof(TimeAndAttendance), false);
        /// <summary>
        /// Gets a primitive planned time and attendance permission. This permission is incompatible with the primitive time and attendance permission.
        /// </summary>
        public static TimeAndAttendancePermissionType PlannedTimeAndAttendance = new TimeAndAttendancePermissionType(Guid.Parse("12fab4fa-ae98-4f58-bb5c-a61300d82cc5"), nameof(PlannedTimeAndAttendance), false);
        /// <summary>
        /// Defines if a user can approve a workshift witch has <see cref="WorkshiftPeriodValidationMessage"/> attached.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowApproveWorkshiftWithValidationErrors = new TimeAndAttendancePermissionType(Guid.Parse("ffee6e00-d7ff-4599-b61c-a6fa00ae36a5"), nameof(AllowApproveWorkshiftWithValidationErrors), true);
        /// <summary>
        /// Defines if a user can approve a workshift witch has <see cref="WorkshiftPeriodValidationMessage"/> attached.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowApproveWorkshiftMustNotContainValidationErrors = new TimeAndAttendancePermissionType(Guid.Parse("9e075f56-5470-4df0-a8d9-a9ed00c91113"), nameof(AllowApproveWorkshiftMustNotContainValidationErrors), false);
        /// <summary>
        /// Defines if a user can perform corrections on the worshift.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEditWorkshift = new TimeAndAttendancePermissionType(Guid.Parse("323eacfd-942e-48a0-ac0f-a6fa00adf87f"), nameof(AllowEditWorkshift), true);
        /// <summary>
        /// Defines if a user can end a workshift.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEndWorkshift = new TimeAndAttendancePermissionType(Guid.Parse("599bbdbf-66d5-432f-8e98-a6fa00ae308f"), nameof(AllowEndWorkshift), true);
        /// <summary>
        /// Defines if a user can start client activities.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowStartClientActivity = new TimeAndAttendancePermissionType(Guid.Parse("ba43bd16-2803-4cdd-bcb0-a6fa00ae03d9"), nameof(AllowStartClientActivity), true);
        /// <summary>
        /// Defines if a user can start client activities without a receipt.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowStartClientActivityWithoutRecipt = new TimeAndAttendancePermissionType(Guid.Parse("4da690cc-0548-4c78-961f-a6fa00ae0aa8"), nameof(AllowStartClientActivityWithoutRecipt), true);
        /// <summary>
        /// Defines if a user can create a comment when starting a client activity.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowCreateClientActivityNotes = new TimeAndAttendancePermissionType(Guid.Parse("68df8f3b-c6b3-4396-8f8d-a6fa00ae1772"), nameof(AllowCreateClientActivityNotes), true);
        /// <summary>
        /// Defines if a user can end client activities without a receipt.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEndClientActivityWithoutRecipt = new TimeAndAttendancePermissionType(Guid.Parse("28708cc1-326c-4c11-b0dd-a6fa00ae1d4b"), nameof(AllowEndClientActivityWithoutRecipt), true);
        /// <summary>
        /// Defines if a user can edit client activities wich have already been ended.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEditEndedClientActivity = new TimeAndAttendancePermissionType(Guid.Parse("7da57c9c-72fd-476a-8dd2-a6fa00ae2333"), nameof(AllowEditEndedClientActivity), true);
        /// <summary>
        /// Defines if a user can edit the start and end time of client activities wich have already been ended.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEditEndedClientActivityStartEndTime = new TimeAndAttendancePermissionType(Guid.Parse("abc0cbdb-3948-4c8d-889e-a6fa00ae29ae"), nameof(AllowEditEndedClientActivityStartEndTime), true);
        /// <summary>
        /// Defines if a user can start and end client activities with the assisted living app using NFC.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowStartActivityWithNFC = new TimeAndAttendancePermissionType(Guid.Parse("ec2374a4-aa13-4396-8010-a833008ff190"), nameof(AllowStartActivityWithNFC), false);
        /// <summary>
        /// Defines if a user can start and end client activities with the assisted living app using NFC.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEndActivityWithNFC = new TimeAndAttendancePermissionType(Guid.Parse("1ed9ccce-34eb-45cf-860d-a833009052ee"), nameof(AllowEndActivityWithNFC), false);
        /// <summary>
        /// Gets the resource permission type for allowing the start of a resource activity.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowStartResourceActivity = new TimeAndAttendancePermissionType(Guid.Parse("ab4e2767-85a3-453b-bb53-a9ed00cc29de"), nameof(AllowStartResourceActivity), false);
        /// <summary>
        /// Gets the resource permission type for allowing to edit ended resource activities.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEditEndedResourceActivity = new TimeAndAttendancePermissionType(Guid.Parse("3cffb21f-d759-4b25-a56e-a9ed00cc337f"), nameof(AllowEditEndedResourceActivity), false);
        /// <summary>
        /// Defines if a user can edit the start and end time of resource activities wich have already been ended.
        /// </summary>
        public static TimeAndAttendancePermissionType AllowEditEndedResourceActivityStartEndTime = new TimeAndAttendancePermissionType(Guid.Parse("05869812-5a38-488b-9e6f-a9ed00cc38ae"), nameof(AllowEditEndedResourceActivityStartEndTime), false);
        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="TimeAndAttendancePermissionType"/>.
        /// </summary>
        /// <param name="id">A globally unique identifier for the permission.</param>
        /// <param name="name">The permission type name, which will be displayed to the user.</param>
        /// <param name="defaultState">The default state of the permission.</param>
        public TimeAndAttendancePermissionType(Guid id, string name, Boolean defaultState) : base(id, name, defaultState)
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Registers all available permission types into the given <paramref name="permissionManager"/>.
        /// </summary>
        /// <param name="permissionManager">The <see cref="IPermissionManager"/> where to register the permission types.</param>
        public static void RegisterPermisstionTypes(IPermissionManager permissionManager)
        {
            // Every static field of this type is registered, so adding a new permission as a
            // static field is enough to register it. Each field's Guid is its identity and must
            // never change once it has been used, and the third constructor argument is its
            // default state.
            foreach (TimeAndAttendancePermissionType permissionType in GetAll<TimeAndAttendancePermissionType>())
            {
                // Each permission is registered one by one; how a duplicate id is handled depends
                // on the permission manager.
                permissionManager.RegisterPermission(permissionType);
            }
        }

        #endregion
    }
}
