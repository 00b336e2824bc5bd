using System.Threading.Tasks;
using DalviDex.AssistedLiving.PersonalAssistance;
using DalviDex.AssistedLiving.PersonalAssistance.Server;
using DalviDex.AssistedLiving.TimeAndAttendance;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDexPI.Tests.AssistedLiving;
using Xamarin.Forms;

namespace DalviDexPI.Tests.PersonalAssistance
{
    /// <summary>
    /// The AssistedLiving test core with the TimeAndAttendance and PersonalAssistance managers built
    /// as InitRequest builds them, against the care stand-in whose seed gets the sections of
    /// pa-seed.json, with the cache synced and a user logged in.
    /// </summary>
    internal sealed class PersonalAssistanceTestCore : AssistedLivingTestCore, IPersonalAssistanceSupportedCore
    {
        public TimeAndAttendanceManager TimeAndAttendance { get; private set; }

        public PersonalAssistanceManager PersonalAssistanceManager { get; private set; }

        public static async Task<PersonalAssistanceTestCore> StartLoggedIn(string username, string password)
        {
            DependencyService.RegisterSingleton<ITimeAndAttendanceApi>(new TimeAndAttendanceApi());
            DependencyService.RegisterSingleton<IPersonalAssistanceApi>(new PersonalAssistanceApi());

            PersonalAssistanceTestCore core = new PersonalAssistanceTestCore();
            await StartRegistered(null, core, "PersonalAssistance/pa-seed.json");

            var assistedLiving = core.AssistedLivingManager;
            core.TimeAndAttendance = new TimeAndAttendanceManager(assistedLiving.Authorization, core.BaseStorage, assistedLiving.Permissions, core.ConnectionStatus,
                core.Settings, assistedLiving.NotificationManager, core.Analytics, assistedLiving.Cache);
            await core.TimeAndAttendance.Initialize();
            core.PersonalAssistanceManager = new PersonalAssistanceManager(core.TimeAndAttendance.Cache, assistedLiving.Authorization,
                core.BaseStorage, core.Settings, core.ConnectionStatus, assistedLiving.Permissions);
            await core.PersonalAssistanceManager.Initialize();

            await assistedLiving.Cache.SynchronizeCache();
            await core.Login(username, password);
            // The permissions reload the sync set off runs unawaited; the user's are loaded last.
            await core.PersonalAssistanceManager.Authorization.RefreshPremissions();
            return core;
        }
    }
}
