/*
 * Checks the firmware store of the DigitalKey manager: fetching the metadata for the configured
 * drive labels, then downloading one file's content into the local model.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDexPI.Tests.AssistedLiving;
using Xunit;

namespace DalviDexPI.Tests.DigitalKey
{
    [Collection(AssistedLivingCollection.Name)]
    public class FirmwareStoreTests
    {
        [Fact]
        public async Task TheFirmwaresOfTheDriveLabelsAreListedAndOneIsDownloaded()
        {
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();
            var model = core.DigitalKeyManager.Model;

            // Only the metadata is downloaded, so three files are listed but none has content yet.
            await core.Run<DownloadFirmwaresMetaDataRequest, GetFirmwaresResponse>(new DownloadFirmwaresMetaDataRequest());

            var listed = (await model.GetAllFirmwareFiles()).ToList();
            Assert.Equal(new[] { ("APP_KE350_H2_v5.52.0.hex", FirmwareArchitectureType.Pic), ("APP_KE380_H2_v9.42.0.hex", FirmwareArchitectureType.Arm), ("APP_KE380_H2_v9.42.1.hex", FirmwareArchitectureType.Arm) },
                listed.Select(f => (f.Name, f.ArchitectureType)).OrderBy(f => f.Name));
            Assert.DoesNotContain(listed, f => f.HasDownloadedContent);

            // The content arrives as Base64 of the ASCII hex file. It must equal the copy in the
            // test output's Firmwares folder.
            GetFirmwareResponse downloaded = await core.Run<DownloadFirmwareContentRequest, GetFirmwareResponse>(new DownloadFirmwareContentRequest { FirmwareFileId = "fw-arm-9420" });

            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Firmwares", "APP_KE380_H2_v9.42.0.hex")),
                Encoding.ASCII.GetString(Convert.FromBase64String(downloaded.FirmwareFile.FileContent.Content)));
            // Downloading one file marks only that file as having content; its sibling version
            // 9.42.1 stays without.
            Assert.True((await model.GetFirmwareFileByUUID("fw-arm-9420")).HasDownloadedContent);
            Assert.False((await model.GetFirmwareFileByUUID("fw-arm-9421")).HasDownloadedContent);
        }
    }
}
