using System.Threading.Tasks;
using DalviDex.AssistedLiving.Communication;
using DalviDex.AssistedLiving.Communication.ResourcePermissons;
using DalviDexPI.Tests.AssistedLiving;

namespace DalviDexPI.Tests.Communication
{
    /// <summary>
    /// The AssistedLiving test core with the Communication manager, built as the app's InitRequest
    /// builds it, against the care stand-in whose seed gets the sections of communication-seed.json
    /// and the communication permissions for caregivers.
    /// </summary>
    internal sealed class CommunicationTestCore : AssistedLivingTestCore, IAssistedLivingCommunicationSupportedCore
    {
        public CommunicationManager CommunicationManager { get; private set; }

        /// <summary>Registered, with the AssistedLiving cache synchronised and "anna" logged in.</summary>
        public static async Task<CommunicationTestCore> StartLoggedIn()
        {
            CommunicationTestCore core = new CommunicationTestCore();
            await StartRegistered(data => GrantCaregivers(data, CommunicationResourcePermissionType.EnableConversations, CommunicationResourcePermissionType.EnableAdministrationMessages),
                core, "Communication/communication-seed.json");

            var assistedLiving = core.AssistedLivingManager;
            core.CommunicationManager = new CommunicationManager(core.BaseStorage, assistedLiving.Permissions, core.ConnectionStatus, core.Settings,
                assistedLiving.Authorization, assistedLiving.Cache);
            await core.CommunicationManager.Init();

            await assistedLiving.Cache.SynchronizeCache();
            await core.Login();
            return core;
        }
    }
}
