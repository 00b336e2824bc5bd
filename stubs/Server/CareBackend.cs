// Stands in for the servers the app talks to: the care backend, the licence server, the
// Lighthouse log server and the app store's details page, all on one ASP.NET Core host bound to 127.0.0.1.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Stubs.Server.Data;
using Stubs.Server.Routes;

namespace Stubs.Server
{
    /// <summary>
    /// A running stand-in. Start it with a URL on 127.0.0.1 (port 0 picks a free port) and a seed
    /// file; dispose it to stop. Each module of the app adds its routes in its own file under
    /// Routes/ and one line in <see cref="MapRoutes"/>.
    /// </summary>
    public sealed class CareBackend : IDisposable
    {
        private readonly WebApplication app;

        /// <summary>The address the host listens on, e.g. "http://127.0.0.1:5123".</summary>
        public string Url { get; }

        /// <summary>The seed data and what the app has sent.</summary>
        public CareData Data { get; }

        private CareBackend(WebApplication app, CareData data, string url)
        {
            this.app = app;
            Data = data;
            Url = url;
        }

        public static CareBackend Start(string url, string seedFile)
        {
            Uri uri = new Uri(url);
            if (uri.Host != "127.0.0.1")
            {
                throw new ArgumentException("The stand-in listens on 127.0.0.1 only", nameof(url));
            }

            CareData data = CareData.Load(seedFile);

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(CareBackend).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);

            WebApplication app = builder.Build();
            MapRoutes(app, data);
            app.StartAsync().GetAwaiter().GetResult();

            string boundUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new CareBackend(app, data, boundUrl);
        }

        private static void MapRoutes(WebApplication app, CareData data)
        {
            AssistedLivingRoutes.Map(app, data);
            CommunicationRoutes.Map(app, data);
            LicenseServerRoutes.Map(app, data);
            LogServerRoutes.Map(app, data);
            LockRoutes.Map(app, data);
            TimeAndAttendanceRoutes.Map(app, data);
            PersonalAssistanceRoutes.Map(app, data);
            FirmwareStoreRoutes.Map(app, data);
            StoreRoutes.Map(app, data);
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
