// Stands in for AndroidPlatformServices of Forms' Android platform (Device.PlatformServices):
// runtime platform "Android", one main thread that posted work runs on, timers, the Android
// default text sizes, and no native views to measure.
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class HeadlessPlatformServices : IPlatformServices
    {
        // Text sizes of Android's default text appearances (small, medium, large, button, edit
        // text, list item), in device-independent units.
        internal const double SmallSize = 14;
        internal const double MediumSize = 18;
        internal const double LargeSize = 22;
        internal const double ButtonSize = 14;
        internal const double EditTextSize = 18;
        internal const double ListItemSize = 16;
        const double MicroSize = SmallSize - (MediumSize - SmallSize);

        readonly MainThreadDispatcher mainThread;

        public HeadlessPlatformServices(MainThreadDispatcher mainThread)
        {
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => !mainThread.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, while Forms' Android platform follows the phone's dark theme setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            mainThread.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker(mainThread);
        }

        /// <summary>
        /// On Android every assembly of the app is loaded at start, so DependencyService finds each
        /// [assembly: Dependency]; here the app's assemblies beside the program are loaded the same way.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            foreach (string file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => AssemblyName.ReferenceMatchesDefinition(a.GetName(), name)))
                    {
                        Assembly.Load(name);
                    }
                }
                catch (BadImageFormatException)
                {
                    // not a managed assembly
                }
            }

            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // Fixed numbers, where Forms' Android platform reads the sizes from the text
            // appearances of the phone's theme.
            switch (size)
            {
                case NamedSize.Default:
                    if (typeof(Button).IsAssignableFrom(targetElementType))
                    {
                        return ButtonSize;
                    }
                    if (typeof(Label).IsAssignableFrom(targetElementType))
                    {
                        return SmallSize;
                    }
                    if (typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType)
                        || (useOldSizes && typeof(SearchBar).IsAssignableFrom(targetElementType)))
                    {
                        return EditTextSize;
                    }
                    return useOldSizes ? 14 : MediumSize;
                case NamedSize.Micro:
                    return useOldSizes ? 10 : MicroSize;
                case NamedSize.Small:
                    return useOldSizes ? 12 : SmallSize;
                case NamedSize.Medium:
                    return useOldSizes ? 14 : MediumSize;
                case NamedSize.Large:
                    return useOldSizes ? 18 : LargeSize;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 14;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        public Color GetNamedColor(string name)
        {
            // No Android colour resources here: every name is unknown, as Android answers for a
            // name it does not know.
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                var stream = new MemoryStream();
                await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                stream.Position = 0;
                return stream;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new UserStore(IsolatedStorageFile.GetUserStoreForApplication());
        }

        public void OpenUriAction(Uri uri)
        {
            // Only writes a trace line, while on a phone Forms starts a VIEW intent for the
            // address, so no app sees it here.
            Trace.WriteLine($"No browser on this machine to open {uri}", nameof(HeadlessPlatformServices));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // As Android's Handler.PostDelayed: the callback runs on the main thread after the
            // interval, and again after each interval for as long as it returns true.
            Task.Delay(interval).ContinueWith(_ => mainThread.Post(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }));
        }

        public void QuitApplication()
        {
            Trace.WriteLine("Platform doesn't implement QuitApp", nameof(HeadlessPlatformServices));
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // No native views are drawn here, so there is nothing to measure, as for an element
            // without a renderer on Android.
            return new SizeRequest(Size.Zero, Size.Zero);
        }

        sealed class UserStore : IIsolatedStorageFile
        {
            readonly IsolatedStorageFile store;

            public UserStore(IsolatedStorageFile store)
            {
                this.store = store;
            }

            public Task CreateDirectoryAsync(string path)
            {
                store.CreateDirectory(path);
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                return Task.FromResult(store.DirectoryExists(path));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                return Task.FromResult(store.FileExists(path));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(store.GetLastWriteTime(path));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return Task.FromResult<Stream>(store.OpenFile(path, mode, access));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(store.OpenFile(path, mode, access, share));
            }
        }
    }
}
