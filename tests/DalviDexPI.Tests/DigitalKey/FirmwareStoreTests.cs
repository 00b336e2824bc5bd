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
            var firmwares = core.DigitalKeyManager.FirmwareManager;

            await core.Run<DownloadFirmwaresMetaDataRequest, GetFirmwaresResponse>(new DownloadFirmwaresMetaDataRequest());

            Assert.Equal(new[] { "APP_TYRA_ARM_v9.42.0", "APP_TYRA_ARM_v9.42.1", "APP_TYRA_PIC_v13.6.0" }, firmwares.FirmwaresToDownload.ToList().Select(f => f.Name));
            Assert.Empty(firmwares.DownloadedFirmwares.ToList());

            GetFirmwareResponse downloaded = await core.Run<DownloadFirmwareContentRequest, GetFirmwareResponse>(new DownloadFirmwareContentRequest { FirmwareFileId = "fw-arm-9420" });

            Assert.Equal(FirmwareArchitectureType.Arm, downloaded.FirmwareFile.ArchitectureType);
            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Firmwares", "APP_TYRA_ARM_v9.42.0.hex")),
                Encoding.ASCII.GetString(Convert.FromBase64String(downloaded.FirmwareFile.FileContent.Content)));
            Assert.Equal(new[] { "APP_TYRA_ARM_v9.42.0" }, firmwares.DownloadedFirmwares.ToList().Select(f => f.Name));
            Assert.Equal(2, firmwares.FirmwaresToDownload.Count);
        }
    }
}
