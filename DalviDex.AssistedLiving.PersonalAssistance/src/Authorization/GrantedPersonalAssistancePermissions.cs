/*
 * Holds two permission flags for one resource in one organisation. Initialize fills them by asking
 * the permission manager twice, once per flag; until then both read false.
 */
using System.Threading.Tasks;
using SharedCore.ResourcePermissions;
using DalviDex.AssistedLiving.PersonalAssistance.ResourcePermissions;

namespace DalviDex.AssistedLiving.PersonalAssistance.Authorization
{
    /// <summary>
    /// Feature flags for the Personal Assistance module. Each one is false until Initialize has run.
    /// </summary>
    public class GrantedPersonalAssistancePermissions
    {
        public bool IsPersonalAssistanceEnabled { get; private set; }

        public bool IsPersonalAssistanceTimesheetsEnabled { get; private set; }

        internal async Task Initialize(IPermissionManager permissionManager, string resourceId, string organisationId)
        {
            // The two checks run one after the other. If the first lookup throws, neither flag
            // changes and the second lookup never runs.
            this.IsPersonalAssistanceEnabled = await permissionManager.HasPermission(PersonalAssistancePermissionType.PersonalAssistance, resourceId, organisationId);
            this.IsPersonalAssistanceTimesheetsEnabled = await permissionManager.HasPermission(PersonalAssistancePermissionType.PersonalAssistanceTimesheets, resourceId, organisationId);
        }
    }
}
