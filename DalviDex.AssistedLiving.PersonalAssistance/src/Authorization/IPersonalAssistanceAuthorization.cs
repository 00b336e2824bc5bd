using DalviDex.AssistedLiving.Authorization;

namespace DalviDex.AssistedLiving.PersonalAssistance.Authorization
{
    /// <summary>
    /// Identity of the logged-in user and the Personal Assistance permissions granted to them.
    /// </summary>
    public interface IPersonalAssistanceAuthorization : ICommonAssistedLivingAuthorization
    {
        GrantedPersonalAssistancePermissions Permissions { get; }

        string CurrentOrganizationId { get; }
    }
}
