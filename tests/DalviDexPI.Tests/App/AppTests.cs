using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Settings;
using SharedCore.Exceptions;
using SharedCore.Settings;
using SharedResources.Resources;
using TellaRen.Request;
using TellaRen.Response;
using Xunit;

namespace DalviDexPI.Tests.App
{
    [Collection(AppCollection.Name)]
    public class RegistrationTests
    {
        [Fact]
        public async Task InitOnAFreshCoreReportsItIsNotRegistered()
        {
            using AppTestCore core = AppTestCore.Start();

            SharedCoreException notRegistered = await Assert.ThrowsAsync<SharedCoreException>(() => core.ProcessRequest<InitRequest, InitResponse>(new InitRequest()));

            // The splash page waits for CoreNotRegistered.
            Assert.Equal(SharedCoreErrorCode.CoreNotRegistered, notRegistered.GetEnumErrorCode());
            Assert.False(core.InitCompleted);
            Assert.False(core.IsCoreRegistered());
        }

        [Fact]
        public async Task AScannedRegistrationConfigurationRegistersTheAppWithANewToken()
        {
            using AppTestCore core = await AppTestCore.StartRegistered();

            Assert.False(string.IsNullOrEmpty(core.CoreToken));
            Assert.Equal(core.CoreToken, core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken));
            Assert.True(core.IsCoreRegistered());
            Assert.True(core.InitCompleted);
            Assert.Equal(core.Backend.Url, core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.WebServiceURL));
            Assert.Equal("Test Care", core.Settings.GetCoreSetting<string>(SharedSettingTypes.CustomerName));
            Assert.Equal(Assert.Single(core.Backend.Data.Devices).AppToken, core.Settings.GetCoreSetting<string>(SharedSettingTypes.AppToken));
        }

        [Fact]
        public async Task ALicenceKeyIsRefusedByTheLicenceServer()
        {
            using AppTestCore core = AppTestCore.Start();
            await Assert.ThrowsAsync<SharedCoreException>(() => core.ProcessRequest<InitRequest, InitResponse>(new InitRequest()));

            SharedCoreException refused = await Assert.ThrowsAsync<SharedCoreException>(() =>
                core.ProcessRequest<ApplicationRegistrationRequest, ApplicationRegistrationResponse>(new ApplicationRegistrationRequest { LicenseKey = "ABCD-1234" }));

            Assert.Equal(SharedCoreErrorCode.LicenseRegistrationFailed, refused.GetEnumErrorCode());
            Assert.False(core.IsCoreRegistered());
            Assert.Equal(string.Empty, core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken));
        }
    }

    [Collection(AppCollection.Name)]
    public class LoginTests
    {
        [Fact]
        public async Task BasicLoginLogsInAndFillsTheCacheWithClientsAndLocks()
        {
            using AppTestCore core = await AppTestCore.StartRegistered();

            LoginResponse response = await core.Run<BasicLoginRequest, LoginResponse>(new BasicLoginRequest { Username = "anna", Password = "1234" });

            Assert.True(response.IsLoggedInOnline);
            Assert.True(core.LoginCompleted);
            Assert.Equal("101", core.AssistedLivingManager.Authorization.CurrentUserId);
            Assert.NotEmpty((await core.Run<GetClientsRequest, GetClientsResponse>(new GetClientsRequest())).Clients);
            Assert.Equal(new[] { "1001" }, (await core.DigitalKeyManager.Model.GetLocksByClientId("201")).Select(l => l.ObjectId));
        }

        [Fact(Skip = "The care stand-in hands out lock data only for a Session-Token (LockRoutes: WithSession), and an integration login is an offline login without one")]
        public async Task IntegrationLoginLogsInAndFillsTheCacheWithClientsAndLocks()
        {
            using AppTestCore core = await AppTestCore.StartRegistered();

            await core.Run<IntegrationLoginRequest, LoginResponse>(new IntegrationLoginRequest { Username = "anna" });

            Assert.True(core.LoginCompleted);
            Assert.Equal("101", core.AssistedLivingManager.Authorization.CurrentUserId);
            Assert.NotEmpty((await core.Run<GetClientsRequest, GetClientsResponse>(new GetClientsRequest())).Clients);
            Assert.Equal(new[] { "1001" }, (await core.DigitalKeyManager.Model.GetLocksByClientId("201")).Select(l => l.ObjectId));
        }

        [Fact]
        public async Task ALoginWithAnotherTokenIsRefusedByTheLicenceGate()
        {
            using AppTestCore core = await AppTestCore.StartRegistered();

            SharedCoreException refused = await Assert.ThrowsAsync<SharedCoreException>(() =>
                core.ProcessRequest<BasicLoginRequest, LoginResponse>(new BasicLoginRequest { Username = "anna", Password = "1234", Token = "another-token" }));

            Assert.Equal(SharedCoreErrorCode.LicenseDenied, refused.GetEnumErrorCode());
            Assert.False(core.AssistedLivingManager.Authorization.IsAuthorized);
        }

        [Fact]
        public async Task LogoutEndsTheSessionOnThePhoneAndOnTheBackend()
        {
            using AppTestCore core = await AppTestCore.StartLoggedIn();
            Assert.Single(core.Backend.Data.Sessions);

            await core.Run<LogoutRequest, LogoutResponse>(new LogoutRequest { LogoutReason = "test" });

            Assert.False(core.AssistedLivingManager.Authorization.IsAuthorized);
            Assert.False(core.LoginCompleted);
            Assert.Empty(core.Backend.Data.Sessions);
        }
    }

    [Collection(AppCollection.Name)]
    public class TimerTests
    {
        [Fact]
        public async Task TheTimerLogsTheUserOutOnceAfter48Hours()
        {
            using AppTestCore core = await AppTestCore.StartLoggedIn();
            var reasons = new System.Collections.Generic.List<string>();
            core.ResourceHasBeenLoggedOut += reason => { reasons.Add(reason); return Task.CompletedTask; };

            core.Clock.Offset = TimeSpan.FromHours(48) - TimeSpan.FromMinutes(1);
            await core.Tick();
            Assert.Empty(reasons);

            core.Clock.Offset = TimeSpan.FromHours(48) + TimeSpan.FromMinutes(1);
            await core.Tick();
            await core.Tick();
            Assert.Equal(new[] { SharedResource.TextLoggedInTooLong }, reasons);
        }

        [Fact]
        public async Task ASessionTheBackendNoLongerKnowsLogsTheUserOutOnTheNextTick()
        {
            using AppTestCore core = await AppTestCore.StartLoggedIn();
            string loggedOutReason = null;
            core.ResourceHasBeenLoggedOut += reason => { loggedOutReason = reason; return Task.CompletedTask; };
            lock (core.Backend.Data.Lock)
            {
                core.Backend.Data.Sessions.Clear();
            }

            await Assert.ThrowsAnyAsync<Exception>(() => core.Run<ServerSyncRequest, ServerSyncResponse>(new ServerSyncRequest()));
            Assert.True(core.ForceResourceLogout);
            Assert.Null(loggedOutReason);

            await core.Tick();
            Assert.Contains("401", loggedOutReason);
        }
    }

    [Collection(AppCollection.Name)]
    public class ScreenLockTests
    {
        [Fact]
        public async Task TheLockIsDueOnceTheDelayHasPassedUnlessPausedOffOrNotUsedByTheLoginMethod()
        {
            using AppTestCore core = await AppTestCore.StartRegistered();
            Assert.Equal(60, core.Settings.GetCoreSetting<int>(AssistedLivingSettingTypes.LockScreenDelay));
            Assert.False(core.ShouldApplicationLockBeActive());

            core.Clock.Offset = TimeSpan.FromMinutes(60);
            Assert.True(core.ShouldApplicationLockBeActive());

            object page = new object();
            core.RequestScreenLockPause(page);
            Assert.False(core.ShouldApplicationLockBeActive());
            core.RequestScreenLockResume(page);
            Assert.True(core.ShouldApplicationLockBeActive());

            await core.Settings.UpdateCoreSetting(AssistedLivingSettingTypes.LoginMethodType, LoginMethod.MobilePhoneNumber);
            Assert.False(core.ShouldApplicationLockBeActive());
            await core.Settings.UpdateCoreSetting(AssistedLivingSettingTypes.LoginMethodType, LoginMethod.Basic);

            await core.Settings.UpdateCoreSetting(AssistedLivingSettingTypes.LockScreenDelay, 0);
            Assert.False(core.ShouldApplicationLockBeActive());
        }
    }

    [Collection(AppCollection.Name)]
    public class PushTests
    {
        [Fact]
        public async Task APushGoesToTheModuleOfItsContentType()
        {
            using AppTestCore core = await AppTestCore.StartLoggedIn();
            lock (core.Backend.Data.Lock)
            {
                core.Backend.Data.Seed["Locks"].AsArray().Single(l => l["Id"].ToString() == "1001")["BatteryStatus"] = 2;
            }

            await core.ProcessRequest<IncomingNotificationRequest, IncomingNotificationResponse>(
                new IncomingNotificationRequest { Id = "1", MessageType = "ResourceMessageUpdated", Message = "{}" });
            await core.ProcessRequest<IncomingNotificationRequest, IncomingNotificationResponse>(
                new IncomingNotificationRequest { Id = "2", MessageType = "LockBatteryStatusChanged", Message = "{\"LockId\":\"1001\"}" });

            Assert.Equal(BatteryStatus.Critical, (await core.DigitalKeyManager.Model.GetLockByObjectId("1001")).LastKnownBatteryStatus);
        }
    }
}
