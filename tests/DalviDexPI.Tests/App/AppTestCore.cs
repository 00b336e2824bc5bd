using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.PersonalAssistance.Server;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDexPI.Tests.AssistedLiving;
using DalviDexPI.Tests.DigitalKey;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Server.License;
using SharedCore.Time;
using Stubs.Server;
using Stubs.Server.Routes;
using TellaRen;
using TellaRen.Request;
using TellaRen.Response;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.App
{
    /// <summary>
    /// DisableParallelization keeps these tests from running alongside others, since they all
    /// replace the same DependencyService registrations.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AppCollection
    {
        public const string Name = "App";
    }

    /// <summary>
    /// The app core over a fresh app data folder, with the phone's native side and the module
    /// APIs registered, against the care stand-in (in-process on 127.0.0.1) seeded with the care
    /// and lock test data. The clock is the test's, and the timer ticks only when Tick is called.
    /// </summary>
    internal sealed class AppTestCore : RenritoPhoneCoreApi, IDisposable
    {
        private AppTestCore() : base("1.0.0")
        {
            // With the timer off, timer work runs only when a test calls Tick.
            DisableTimer = true;
        }

        public CareBackend Backend { get; private set; }

        /// <summary>
        /// One clock per core; Start registers it as the IDateTimeWrapper singleton.
        /// </summary>
        public TestClock Clock { get; } = new TestClock();

        /// <summary>The core token handed out by the registration.</summary>
        public string CoreToken { get; private set; }

        public static AppTestCore Start()
        {
            Forms.Init();
            // A new GUID-named folder under the temp path, so each core starts with empty app data
            // and nothing left by an earlier test.
            FileSystemImplementation.AppDataPath = Path.Combine(Path.GetTempPath(), "DalviDexPI.Tests", Guid.NewGuid().ToString("N"));
            CareBackend backend = AssistedLivingTestCore.StartBackend(DigitalKeyTestCore.LockSeed);
            backend.Data.Settings["UrlToLighthouseDrive"] = backend.Url + FirmwareStoreRoutes.BasePath;
            // A JSON array with the single label tyra.
            backend.Data.Settings["LighthouseDriveLabels"] = new JsonArray("tyra");

            AppTestCore core = new AppTestCore { Backend = backend };
            // Time read through IDateTimeWrapper now follows Clock.Offset.
            DependencyService.RegisterSingleton<IDateTimeWrapper>(core.Clock);
            AssistedLivingTestCore.RegisterOnlinePhone();
            // A DispatchProxy answers for the native implementations; Phone below decides each
            // return value.
            DependencyService.RegisterSingleton(DispatchProxy.Create<INativeImplementations, Phone>());
            DependencyService.RegisterSingleton<ILicenseApi>(new LicenseApi(backend.Url + LicenseServerRoutes.BasePath));
            DependencyService.RegisterSingleton<IAssistedLivingApi>(new AssistedLivingApi());
            DependencyService.RegisterSingleton<IDigitalKeyApi>(new DigitalKeyApi());
            // Register hands the DependencyService the type, unlike the RegisterSingleton calls
            // around it, which hand over one instance.
            DependencyService.Register<ILightHouseDriveApi, LightHouseDriveApi>();
            DependencyService.RegisterSingleton<ITimeAndAttendanceApi>(new TimeAndAttendanceApi());
            DependencyService.RegisterSingleton<IPersonalAssistanceApi>(new PersonalAssistanceApi());
            return core;
        }

        /// <summary>
        /// Started as the splash page starts the app (an init that finds no registration), then
        /// registered with a scanned registration configuration.
        /// </summary>
        public static async Task<AppTestCore> StartRegistered()
        {
            AppTestCore core = Start();
            // The init on the fresh core must throw as it does on the splash page; if it does not,
            // StartRegistered itself fails the test.
            await Assert.ThrowsAsync<SharedCoreException>(() => core.ProcessRequest<InitRequest, InitResponse>(new InitRequest()));
            ApplicationRegistrationResponse registration = await core.ProcessRequest<ApplicationRegistrationRequest, ApplicationRegistrationResponse>(core.ScannedRegistration());
            // Kept so Run can stamp it on every later request.
            core.CoreToken = registration.Token;
            return core;
        }

        public static async Task<AppTestCore> StartLoggedIn()
        {
            AppTestCore core = await StartRegistered();
            // Sent through Run so the login carries the registration's token; the response is not
            // checked here.
            await core.Run<BasicLoginRequest, LoginResponse>(new BasicLoginRequest { Username = "anna", Password = "1234" });
            return core;
        }

        public ApplicationRegistrationRequest ScannedRegistration()
        {
            return new ApplicationRegistrationRequest { RegistrationConfiguration = AssistedLivingTestCore.ScannedConfiguration(Backend.Url) };
        }

        /// <summary>
        /// Every request sent through Run gets the current CoreToken, which stays null until
        /// StartRegistered sets it.
        /// </summary>
        public Task<R> Run<T, R>(T request) where T : global::SharedCore.Request.AbstractRequest<R> where R : global::SharedCore.Response.AbstractResponse
        {
            request.Token = CoreToken;
            return ProcessRequest<T, R>(request);
        }

        /// <summary>One tick of the core timer.</summary>
        public Task Tick()
        {
            // Calls the timer callback directly with null args, one tick per call.
            return TimerTicked(null);
        }

        public void Dispose()
        {
            Clock.Offset = TimeSpan.Zero;
            Backend.Dispose();
        }

        /// <summary>The phone's clock, which a test can move on.</summary>
        public class TestClock : IDateTimeWrapper
        {
            public TimeSpan Offset { get; set; }

            /// <summary>
            /// Now and UtcNow add the same offset; an offset of 48 hours makes both read two days
            /// ahead of the machine clock.
            /// </summary>
            public DateTime Now => DateTime.Now + Offset;

            public DateTime UtcNow => DateTime.UtcNow + Offset;

            /// <summary>
            /// The network time is the shifted UTC time, so it agrees with the moved clock.
            /// </summary>
            public Task<DateTime> NtpUtc() => Task.FromResult(UtcNow);
        }

        /// <summary>
        /// The phone's native side: Bluetooth on, and empty device information (memory, battery,
        /// operating system).
        /// </summary>
        public class Phone : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Every native call is answered from its return type alone; the arguments are
                // ignored.
                Type type = targetMethod.ReturnType;
                if (type == typeof(bool))
                {
                    // A bool is true only for methods whose name contains Bluetooth, so Bluetooth
                    // reads as on and every other flag as off.
                    return targetMethod.Name.Contains("Bluetooth");
                }
                // A class other than string with a public parameterless constructor is created
                // empty, which gives the empty device information objects.
                if (type.IsClass && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    return Activator.CreateInstance(type);
                }
                // Other value types get their default, e.g. 0 for an int; void, string and classes
                // without such a constructor get null.
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
