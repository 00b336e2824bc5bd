using System;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDexPI.Tests.AssistedLiving;
using SharedCore.Device;
using Stubs.Server.Data;
using Stubs.Server.Routes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DalviDexPI.Tests.DigitalKey
{
    /// <summary>
    /// The AssistedLiving test core with the DigitalKey manager, made and initialized as TellaRen's
    /// InitRequest does, against the care stand-in whose seed gets the lock sections of
    /// lock-seed.json; "anna" (organisation 1) is logged in and the cache, lock data included, is
    /// synchronized.
    /// </summary>
    internal sealed class DigitalKeyTestCore : AssistedLivingTestCore, IDigitalKeySupportedCore
    {
        /// <summary>The lock sections of the seed.</summary>
        internal const string LockSeed = "DigitalKey/lock-seed.json";

        public DigitalKeyManager DigitalKeyManager { get; private set; }

        public static async Task<DigitalKeyTestCore> StartLoggedIn(Action<CareData> prepareBackend = null)
        {
            DependencyService.Register<ILightHouseDriveApi, LightHouseDriveApi>();
            INativeImplementations phone = RegisterBluetoothPhone();

            DigitalKeyTestCore core = new DigitalKeyTestCore();
            await StartRegistered(data =>
            {
                data.Settings["UrlToLighthouseDrive"] = core.Backend.Url + FirmwareStoreRoutes.BasePath;
                data.Settings["LighthouseDriveLabels"] = new JsonArray("tyra");
                prepareBackend?.Invoke(data);
            }, core, LockSeed);

            core.DigitalKeyManager = await NewDigitalKeyManager(core, phone);
            await core.Login();
            await core.AssistedLivingManager.Cache.SynchronizeCache();
            return core;
        }

        /// <summary>
        /// Registers the DigitalKey API and a phone with Bluetooth on whose Bluetooth the app may
        /// use; the phone is returned for the DigitalKey manager.
        /// </summary>
        internal static INativeImplementations RegisterBluetoothPhone()
        {
            DependencyService.RegisterSingleton<IDigitalKeyApi>(new DigitalKeyApi());
            INativeImplementations phone = DispatchProxy.Create<INativeImplementations, BluetoothPhone>();
            DependencyService.RegisterSingleton(phone);
            DependencyService.RegisterSingleton<IBluetoothPermission>(new GrantedBluetoothPermission());
            return phone;
        }

        /// <summary>The DigitalKey manager of a registered core, made and initialized as InitRequest does.</summary>
        internal static async Task<DigitalKeyManager> NewDigitalKeyManager(AssistedLivingTestCore core, INativeImplementations phone)
        {
            var assistedLiving = core.AssistedLivingManager;
            DigitalKeyManager manager = new DigitalKeyManager(assistedLiving.Authorization, core.BaseStorage, core.Settings, core.ConnectionStatus,
                assistedLiving.NotificationManager, core.Analytics, phone, assistedLiving.Permissions, assistedLiving.Cache);
            await manager.Initialize();
            return manager;
        }

        /// <summary>
        /// Completes when a report of the type has been stored: a lock session queues its reports
        /// without waiting for them.
        /// </summary>
        public Task Queued<T>() where T : LockReport
        {
            TaskCompletionSource stored = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            BaseStorage.Inserted += (sender, e) =>
            {
                if (e.Type == typeof(T))
                {
                    stored.TrySetResult();
                }
            };
            return stored.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private class GrantedBluetoothPermission : IBluetoothPermission
        {
            public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        /// <summary>A phone with Bluetooth (Classic and LE) switched on.</summary>
        public class BluetoothPhone : AssistedLivingTestCore.NativeImplementations
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                bool bluetooth = targetMethod.Name is nameof(INativeImplementations.IsBluetoothEnabled)
                    or nameof(INativeImplementations.IsBluetoothLESupported) or nameof(INativeImplementations.IsBluetoothClassicSupported);
                return bluetooth ? true : base.Invoke(targetMethod, args);
            }
        }
    }
}
