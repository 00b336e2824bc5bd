using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.Content;
using DalviDex.AssistedLiving.Response;
using DalviDex.Integration.DalsaTra;
using DalviDexPI.Tests.UI;
using DalviDexPIAndroid;
using SharedCore.Device;
using Stubs.Android;
using Stubs.Android.Devices;
using Stubs.Host;
using Stubs.Server;
using Stubs.Server.Routes;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.Head
{
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class HeadCollection : ICollectionFixture<HeadApp>
    {
        public const string Name = "Head";
    }

    /// <summary>
    /// The app as the phone runs it: MainActivity, started by the partner app's first broadcast,
    /// installed from the store, with its data in a fresh folder, against the care stand-in seeded
    /// with the App tests' care and lock data, the simulated locks in range, and the host's partner
    /// app receiving the replies. One app for the collection, as the phone has one process.
    /// </summary>
    public sealed class HeadApp : IAsyncLifetime
    {
        private readonly List<Intent> replies = new List<Intent>();
        private string token;

        public CareBackend Backend { get; private set; }

        public ConcurrentQueue<int> Exits { get; } = new ConcurrentQueue<int>();

        public Screen Screen { get; } = new Screen();

        public async Task InitializeAsync()
        {
            FileSystemImplementation.AppDataPath = Path.Combine(Path.GetTempPath(), "DalviDexPI.Tests", Guid.NewGuid().ToString("N"));
            Backend = CareBackend.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "AssistedLiving", "care-seed.json"));
            foreach (var section in JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DigitalKey", "lock-seed.json"))).AsObject())
            {
                Backend.Data.Seed[section.Key] = section.Value.DeepClone();
            }
            Backend.Data.Settings["UrlToLighthouseDrive"] = Backend.Url + FirmwareStoreRoutes.BasePath;
            Backend.Data.Settings["LighthouseDriveLabels"] = new JsonArray("tyra");
            SimulatedDevices.Load(Path.Combine(AppContext.BaseDirectory, "DigitalKey", "devices.json"));
            Phone.ApplicationRestrictions.PutString("license_server_url", Backend.Url + LicenseServerRoutes.BasePath);
            Phone.InstallerPackageName = Phone.StorePackageName;
            Phone.Exited += Exits.Enqueue;
            new Partner().Replied += reply =>
            {
                lock (replies)
                {
                    replies.Add(reply);
                }
            };

            // The app is not running: the receiver starts it and waits for its init.
            Assert.Equal(0, (await Ask("START_SERVICE", ("strPartnerPackageName", Partner.PackageName))).GetIntExtra("intResult", -1));
            Assert.True(MainActivity.ApplicationCreated);
            DependencyService.RegisterSingleton<IBluetoothPermission>(new BluetoothPermissionGranted());
        }

        public Task DisposeAsync()
        {
            Backend.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>Sends a partner broadcast and waits for its reply.</summary>
        public async Task<Intent> Ask(string action, params (string Key, object Value)[] extras)
        {
            Partner.Send(action, extras);
            return await Reply(DalsaTraIntegrationIntentContract.INTENT_DICTIONARY["se.renrito.broadcast.partner." + action]);
        }

        public bool HasReply(string action)
        {
            lock (replies)
            {
                return replies.Any(reply => reply.Action == action);
            }
        }

        public async Task<Intent> Reply(string action, int milliseconds = 60000)
        {
            Intent reply = null;
            await Wait.Until(() =>
            {
                lock (replies)
                {
                    reply = replies.FirstOrDefault(candidate => candidate.Action == action);
                    return reply != null && replies.Remove(reply);
                }
            }, milliseconds);
            return reply;
        }

        /// <summary>
        /// The core token of a registration by the registration QR code of the care stand-in (the
        /// App tests' configuration), made once.
        /// </summary>
        public async Task<string> Registered()
        {
            if (token == null)
            {
                string picture = Path.Combine(FileSystemImplementation.AppDataPath, "registration-qr.png");
                RegistrationCode.Write(picture, Backend.Url, "Test Care", "test-care-api-key", "Test phone", "+46700000000");
                ApplicationRegistrationResponse registration = await RegistrationCode.Scan(picture);
                token = registration.Token;
            }
            return token;
        }

        /// <summary>Registered, and the partner app has logged anna in.</summary>
        public async Task<string> LoggedIn()
        {
            string coreToken = await Registered();
            if (!MainActivity.RenritoCore.LoginCompleted)
            {
                Intent login = await Ask("LOGIN", ("strTokenId", coreToken), ("strUserName", "anna"), ("strPassWord", "1234"));
                Assert.True(login.GetIntExtra("intResult", -1) == 0, login.Extras.ToString());
            }
            return coreToken;
        }
    }
}
