// Stands in for the phone the app runs on, as a console program: "Stubs.Host <app data folder>
// [port] [seed file]" starts the care backend stand-in on http://127.0.0.1:<port> (default 5080)
// with the seed file (default stubs/Server/seed.json), places the simulated devices of devices.json, starts the app as Android
// starts it (MainActivity) with its data in the folder, and reads the user's commands (help lists
// them). It ends when the user quits or the app ends its process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using DalviDexPIAndroid;
using SharedCore.Device;
using Stubs.Android;
using Stubs.Android.Devices;
using Stubs.Server;
using Stubs.Server.Routes;
using Xamarin.Essentials.Implementation;

namespace Stubs.Host
{
    public static class Program
    {
        private const string Help = @"Commands:
  show                       the page in front, its targets [n] and the open dialogs (also: an empty line)
  tap <n|AutomationId>       tap a button, row, tappable label or menu item
  type <n|AutomationId> <text>  type into an entry or search field
  back                       the back button
  menu                       open the flyout menu
  answer <dialog> <button> [text]  answer an open dialog with one of its buttons (its number or whole text)
  home                       the home button: the app goes behind the launcher
  open                       the app's launcher icon: the running app comes to the front
  register [device name]     hold the registration QR code of the local care backend to the camera
  hide-address on|off        the phone keeps its Bluetooth address from the app (on), as many phones
                             do, or not (off); a friend's phone (devices.json) can then help
  send <ACTION> [key=value ...]  a partner broadcast, e.g. send LOGIN strTokenId=$token strUserName=anna strPassWord=1234
                             (int... keys are numbers, [a,b] is a string list, $token the last core token)
  push key=value ...         a push message to the app, e.g. push message={""Id"":""1"",""ContentType"":""LockBatteryStatusChanged"",""JsonContent"":""{\""LockId\"":\""1001\""}""}
  help, quit";

        private static string token = string.Empty;

        /// <summary>The console; the app's own console log goes nowhere (it also logs to a file in the app data folder).</summary>
        private static TextWriter output;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: Stubs.Host <app data folder> [port] [seed file]");
                return 2;
            }

            output = Console.Out;
            Console.SetOut(TextWriter.Null);
            // The app's data folder is the folder named on the command line, whereas
            // Xamarin.Essentials on Android takes the app's private files folder that the platform
            // assigns to it.
            FileSystemImplementation.AppDataPath = Directory.CreateDirectory(args[0]).FullName;
            int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            using CareBackend backend = CareBackend.Start($"http://127.0.0.1:{port}", args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "seed.json"));
            using TimeServer timeServer = TimeServer.Start();
            Environment.SetEnvironmentVariable("DALVIDEX_NTP_SERVER", timeServer.Address);
            Environment.SetEnvironmentVariable("DALVIDEX_STORE_SERVER", backend.Url);
            SimulatedDevices.Load(Path.Combine(AppContext.BaseDirectory, "Devices", "devices.json"));
            Phone.ApplicationRestrictions.PutString("license_server_url", backend.Url + LicenseServerRoutes.BasePath);
            Phone.InstallerPackageName = Phone.StorePackageName;
            Phone.StoreOpened += page => output.WriteLine($"The store app opened {page}.");
            Phone.Exited += status =>
            {
                output.WriteLine($"The app ended its process (status {status}).");
                Environment.Exit(status);
            };

            var partner = new Partner();
            partner.Replied += reply =>
            {
                token = reply.GetStringExtra("strTokenId") is string replied && replied.Length > 0 ? replied : token;
                output.WriteLine("partner got " + Partner.Describe(reply));
            };

            output.WriteLine($"Care backend on {backend.Url}, {SimulatedDevices.All.Count} simulated devices, app data in {FileSystemImplementation.AppDataPath}.");
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)).AddFlags(ActivityFlags.NewTask));
            while (!MainActivity.ApplicationCreated)
            {
                Thread.Sleep(50);
            }
            // From here on, every Bluetooth permission check and request reports Granted without
            // asking, unlike Android, where requesting a permission not yet granted shows the user
            // the system dialog.
            Xamarin.Forms.DependencyService.RegisterSingleton<IBluetoothPermission>(new BluetoothPermissionGranted());
            output.WriteLine(Help);

            var screen = new Screen();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Run(line.Trim(), screen, backend).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    output.WriteLine(ex.Message);
                }
            }
            return 0;
        }

        private static async Task Run(string line, Screen screen, CareBackend backend)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Length > words.FirstOrDefault()?.Length ? line.Substring(words[0].Length).Trim() : string.Empty;
            switch (words.FirstOrDefault())
            {
                case null:
                case "show":
                    output.WriteLine(await screen.Show());
                    break;
                case "tap":
                    await screen.Tap(rest);
                    break;
                case "type":
                    await screen.Type(words[1], words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "back":
                    await screen.Back();
                    break;
                case "menu":
                    await screen.Menu();
                    break;
                case "answer":
                    string[] answer = rest.Split(' ', 2);
                    await Screen.Answer(int.Parse(answer[0]), answer.Length > 1 ? answer[1] : string.Empty);
                    break;
                case "home":
                    Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity?.MoveTaskToBack(true);
                    break;
                case "open":
                    Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)).AddFlags(ActivityFlags.NewTask));
                    break;
                case "register":
                    string picture = Path.Combine(FileSystemImplementation.AppDataPath, "registration-qr.png");
                    var customer = backend.Data.Seed["Customer"];
                    RegistrationCode.Write(picture, backend.Url, (string)customer["Name"], (string)customer["ApiKey"], rest.Length > 0 ? rest : "Host phone", "+46700000000");
                    output.WriteLine($"Registering with {picture}...");
                    _ = RegistrationCode.Scan(picture).ContinueWith(registration => output.WriteLine(registration.IsFaulted
                        ? "Registration failed: " + registration.Exception.GetBaseException().Message
                        : $"Registered; the core token is {token = registration.Result.Token} ($token)"));
                    break;
                case "hide-address":
                    Phone.BluetoothAddressHidden = rest == "on";
                    output.WriteLine($"The app {(Phone.BluetoothAddressHidden ? "cannot" : "can")} read the phone's Bluetooth address {Phone.BluetoothAddress}.");
                    break;
                case "send":
                    Partner.Send(words[1], Extras(words.Length > 2 ? words[2] : string.Empty).ToArray());
                    break;
                case "push":
                    var push = new Intent(Application.Context, typeof(DalviDexFirebaseMessagingService)) { Action = "com.google.firebase.MESSAGING_EVENT" };
                    foreach (var extra in Extras(rest))
                    {
                        push.PutExtra(extra.Key, extra.Value.ToString());
                    }
                    Application.Context.StartService(push);
                    break;
                default:
                    output.WriteLine(Help);
                    break;
            }
        }

        /// <summary>
        /// "key=value key2=value 2": a value runs to the next " key=" (so it may hold spaces and
        /// JSON); keys starting with "int" give numbers, "[a,b]" a string list, "$token" the token.
        /// </summary>
        private static IEnumerable<(string Key, object Value)> Extras(string text)
        {
            foreach (Match pair in Regex.Matches(text, @"(\w+)=(.*?)(?=\s+\w+=|$)"))
            {
                string key = pair.Groups[1].Value;
                string value = pair.Groups[2].Value.Replace("$token", token);
                yield return (key, key.StartsWith("int")
                    ? int.Parse(value)
                    : value.StartsWith("[") && value.EndsWith("]")
                        ? value.Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                        : value);
            }
        }
    }
}
