using System.IO;
using Android.App;
using Android.OS;
using Android.Provider;
using RalriTra.ApplicationConfiguration;
using RalriTra.Time;
using Stubs.Android;
using Xunit;

namespace DalviDexPI.Tests.Android
{
    /// <summary>
    /// RalriTra's readers of the phone's settings, assets and managed configuration on the Android stand-in.
    /// </summary>
    public class PhoneConfigurationTests
    {
        [Fact]
        public void NativeTimeReportsAutomaticTimeOnlyWhenTimeAndTimeZoneAreAutomatic()
        {
            var resolver = Application.Context.ContentResolver;
            var time = new NativeTime();
            try
            {
                Assert.True(time.IsSystemTimeAutomatic());

                // Automatic time alone is not enough: turning off only the time zone setting makes
                // the result false, and the next step checks the reverse case.
                Settings.Global.PutInt(resolver, Settings.Global.AutoTimeZone, 0);
                Assert.False(time.IsSystemTimeAutomatic());

                Settings.Global.PutInt(resolver, Settings.Global.AutoTimeZone, 1);
                Settings.Global.PutInt(resolver, Settings.Global.AutoTime, 0);
                Assert.False(time.IsSystemTimeAutomatic());
            }
            finally
            {
                // Both settings go back to 1 even when an assertion fails, because the global
                // settings outlive this test.
                Settings.Global.PutInt(resolver, Settings.Global.AutoTime, 1);
                Settings.Global.PutInt(resolver, Settings.Global.AutoTimeZone, 1);
            }
        }

        [Fact]
        public void ApplicationConfigurationReadsTheBundledAssetAndTheManagedConfiguration()
        {
            var configuration = new ApplicationConfiguration();
            // The app's own asset (DalviDexPIAndroid's Assets folder) bundles no licence key.
            Assert.True(File.Exists(Path.Combine(Phone.AssetsFolder, "application_data.dat")));
            // The shipped asset exists but holds no licence key, and the reader then answers an
            // empty string rather than null.
            Assert.Equal(string.Empty, configuration.GetBundledLicenseKey());

            string defaultAssets = Phone.AssetsFolder;
            // A new temp directory replaces the asset folder, so the test can write its own asset
            // without touching the bundled one.
            Phone.AssetsFolder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // The asset starts with a comment line ahead of the JSON object, and the key is
                // still expected to be read from it.
                File.WriteAllLines(Path.Combine(Phone.AssetsFolder, "application_data.dat"), new[] { "# the licence of this build", "{", "\"licenseKey\": \"BUNDLED-KEY-1\"", "}" });
                Assert.Equal("BUNDLED-KEY-1", configuration.GetBundledLicenseKey());

                // Valid JSON without a licenseKey property also gives an empty string.
                File.WriteAllText(Path.Combine(Phone.AssetsFolder, "application_data.dat"), "{\"other\": 1}");
                Assert.Equal(string.Empty, configuration.GetBundledLicenseKey());
            }
            finally
            {
                // Restored in finally so later tests read the bundled asset again.
                Phone.AssetsFolder = defaultAssets;
            }

            // The pushed restrictions use the key licensekey in lower case; the phone number value
            // "call me" is expected to come back as an empty string.
            var pushed = new Bundle();
            pushed.PutString("licensekey", "MANAGED-KEY-2");
            pushed.PutString("device_phonenumber", "call me");
            Phone.ApplicationRestrictions = pushed;
            try
            {
                Assert.Equal("MANAGED-KEY-2", configuration.GetLicenseKeyConfiguration());
                Assert.Equal(string.Empty, configuration.GetDevicePhonenumberConfiguration());
                // No auto-activation entry was pushed, so the expected result is false.
                Assert.False(configuration.GetAutoActivationConfiguration());
            }
            finally
            {
                // Reset to an empty bundle rather than null for the tests that follow.
                Phone.ApplicationRestrictions = new Bundle();
            }
        }
    }
}
