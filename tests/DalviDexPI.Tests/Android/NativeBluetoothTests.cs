/*
 * Runs the app's digital-key requests over the native Bluetooth factories against simulated locks
 * loaded from the devices.json copied beside the test assembly. Each test loads the simulated
 * devices first, then registers a native factory with the DependencyService, and only then starts
 * a logged-in DigitalKeyTestCore. The collection attribute keeps these tests serial because that
 * registration is shared. One test unlocks a lock and checks its state and its operation log; the
 * other discovers locks through the core and then scans with a different service to check that
 * nothing is reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDexPI.Tests.AssistedLiving;
using DalviDexPI.Tests.DigitalKey;
using RalriTra.Discovery;
using RalriTra.Transports;
using SharedCore.Discovery;
using SharedCore.Sessions.Transports;
using Stubs.Android.Devices;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.Android
{
    /// <summary>
    /// RalriTra's Bluetooth on the Android stand-in, reaching the simulated locks of
    /// stubs/Android/Devices/devices.json.
    /// </summary>
    [Collection(AssistedLivingCollection.Name)]
    public class NativeBluetoothTests
    {
        private const string TyraServiceUuid = "0877ABA4-806F-4067-98D5-07419D2CF010";

        /// <summary>
        /// Loads the simulated devices from the DigitalKey folder of the test output and returns
        /// only the TyraLock instances; a test that just needs the devices present ignores the
        /// result.
        /// </summary>
        private static List<TyraLock> PlaceLocks()
        {
            SimulatedDevices.Load(Path.Combine(AppContext.BaseDirectory, "DigitalKey", "devices.json"));
            return SimulatedDevices.All.OfType<TyraLock>().ToList();
        }

        [Fact]
        public async Task AnUnlockRunsThroughTheNativeBleCentralTransportToTheSimulatedLock()
        {
            // Single throws unless exactly one loaded lock has this serial number, so a
            // devices.json that drops or duplicates it fails here rather than at the assertions.
            TyraLock tyra = PlaceLocks().Single(l => l.SerialNumber == "KE38000001");
            // Registered before the core starts, inside the serial collection, because the
            // DependencyService registration is shared by every test.
            DependencyService.RegisterSingleton<ISessionTransportFactory>(new NativeTransportFactory());
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();

            // Sent through Run, so the request carries the core's token; lock 1001 and client 201
            // are ids from the core's seeded data.
            LockControlResponse unlocked = await core.Run<ControlClientLockRequest, LockControlResponse>(
                new ControlClientLockRequest { LockId = "1001", Type = LockControlRequestType.Unlock, ClientIds = { "201" } });

            Assert.True(unlocked.LockEngineControlSuccessfull);
            Assert.False(tyra.IsLocked);
            // The simulated lock logs each operation in order, so a full unlock must be exactly
            // login, unlock, logout, and no connection may remain open afterwards.
            Assert.Equal(new[] { TyraLockOperation.LoggedIn, TyraLockOperation.Unlocked, TyraLockOperation.LoggedOut }, tyra.Operations);
            Assert.False(tyra.IsConnected);
        }

        [Fact]
        public async Task TheBleDiscovererFindsTheSimulatedLocksByServiceUuid()
        {
            PlaceLocks();
            DependencyService.RegisterSingleton<IDiscovererFactory>(new NativeDiscovererFactory());
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();

            DiscoverLocksResponse found = await core.Run<DiscoverLocksRequest, DiscoverLocksResponse>(
                new DiscoverLocksRequest { OverrideDiscoveryDuration = TimeSpan.FromSeconds(1) });

            // The serial numbers are sorted before comparing, so discovery order does not matter,
            // but all three locks must be reported within the one-second window.
            Assert.Equal(new[] { "KE1004", "KE13000002", "KE38000001" }, found.DiscoveredObjects.Select(l => l.SerialNumber).OrderBy(s => s));

            // A scan for another service reports none of them.
            var reported = new List<string>();
            // A discoverer built straight from the factory, outside the core, with one different
            // service UUID, so only the service filter decides what it reports.
            AbstractDiscoverer other = new NativeDiscovererFactory().GetBleDiscoverer(new[] { "0000180F-0000-1000-8000-00805F9B34FB" });
            other.DiscoveredDevice += (sender, e) => reported.Add(e.DeviceAddress);
            await other.StartDiscovery(TimeSpan.FromMilliseconds(600));
            // Cleaned up after the 600 ms scan has finished, and only then is the list of reported
            // addresses checked.
            await other.CleanupDiscoverer();
            Assert.Empty(reported);
        }
    }
}
