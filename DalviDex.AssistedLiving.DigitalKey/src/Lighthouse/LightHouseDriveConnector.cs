/*
 * Fetches firmware listings and file contents from the drive server and turns them into
 * FirmwareFile objects. Every listing goes through GetFirmwareList, which queries one architecture
 * category (ARM or PIC) filtered by drive labels. The labels come either from a JSON array in the
 * settings or from a fixed label for critical or b3fota firmwares. Metadata listings carry no
 * content, while the critical and b3fota paths download each file's content with one extra request
 * per file. Setup must run first so the API knows the server URL, and each content type is derived
 * from the file name by FirmwareHelpers.ExtractFirmwareContentType.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse.Objects;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using Xamarin.Forms;
using System.Linq;
using DalviDex.AssistedLiving.DigitalKey.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Lighthouse
{
    /// <summary>
    /// Class reponsible for connecting to Lighthouse Drive
    /// who provides all firmwares
    /// </summary>
    internal class LightHouseDriveConnector : AbstractServerConnection<ILightHouseDriveApi>
    {
        /// <summary>
        /// Supplies the server URL at Setup and the drive label JSON at each metadata fetch; values
        /// are read when used, not cached.
        /// </summary>
        private readonly ISettingsManager settingsManager;

        private const string DEBUG_TAG = "LightHouseDriveConnector";

        /// <summary>
        /// Drive Category
        /// </summary>
        private const string CATEGORY_PIC = "212BD74C-0C34-4AEC-BFF1-A44200A06625";
        /// <summary>
        /// Each category id selects one architecture in the list query. ARM and PIC are fetched as
        /// separate requests and merged by the public methods.
        /// </summary>
        private const string CATEGORY_ARM = "8C9D434B-8DCB-4D13-9EB2-A47B00CDFA48";

        /// <summary>
        /// Firmware label definition (Drive) for the firmware types
        /// critical and the testing firmware for the upload of them
        /// </summary>
        private const string CRITICAL_FIRMWARE_LABEL = "important";
        /// <summary>
        /// Sent as the only label by GetAllB3FotaFirmwares, just as CRITICAL_FIRMWARE_LABEL is sent
        /// by GetAllCriticalFirmwares.
        /// </summary>
        private const string B3FOTA_FIRMWARE_LABEL = "b3fota";

        /// <summary>
        /// The API comes from the Xamarin.Forms DependencyService, so an ILightHouseDriveApi
        /// implementation has to be registered before this constructor runs.
        /// </summary>
        internal LightHouseDriveConnector(ISettingsManager settings)
            : base(DependencyService.Get<ILightHouseDriveApi>())
        {
            this.settingsManager = settings;
        }

        internal void Setup()
        {
            Logger.Debug(DEBUG_TAG, "Setting up LightHouseDriveConnector...");

            // The URL setting is read on each call, so Setup must run before any request and can
            // be repeated to point later requests at a changed URL.
            ServerApi.Setup(this.settingsManager.GetCoreSetting<string>(DigitalKeySettingTypes.UrlToLightHouseDrive));

            Logger.Debug(DEBUG_TAG, "LightHouseDriveConnector Setup Complete.");
        }

        #region Firmware files

        /// <summary>
        /// Method returns a list of <see cref="FirmwareFile"/> whose label properties match
        /// the drive labels in the settings manger.
        /// </summary>
        /// <returns></returns>
        internal async Task<List<FirmwareFile>> GetFirmwareMetaDataByDriveLabels()
        {
            List<FirmwareFile> allFirmwareFiles = new List<FirmwareFile>();

            // The setting holds a JSON array of label strings such as ["a","b"]; a JSON null
            // yields null, which the check below replaces with an empty array.
            var json_driveLabelsList = this.settingsManager.GetCoreSetting<string>(DigitalKeySettingTypes.LighthouseDriveLabels);
            string[] driveLabels = JsonConvert.DeserializeObject<string[]>(json_driveLabelsList);

            // With an empty array no LabelName parameters are sent, so each listing query carries
            // only the category id.
            if (driveLabels == null)
            {
                // this shouldnt happen, because new project Drive works somehow different with plane arrays
                driveLabels = new string[] { };
            }

            JSONFirmwareListResponse armFileList = await ListArmFirmwares(driveLabels);
            foreach (JSONFirmwareInfo firmwareInfo in armFileList.Files)
            {
                // ARM entries are added before PIC ones; in either loop, an entry is skipped when
                // its Id equals the UUID of any file already collected.
                if (allFirmwareFiles.Exists(firmware => firmware.UUID == firmwareInfo.Id))
                {
                    continue;
                }

                FirmwareContentType contentType = FirmwareHelpers.ExtractFirmwareContentType(firmwareInfo.Name);
                // Only metadata is kept here: the content is an empty string and both trailing
                // flags are false, whereas the critical path passes true, false and the b3fota
                // path passes false, true.
                FirmwareFile newFirmware = new FirmwareFile(firmwareInfo.Id, firmwareInfo.Name, firmwareInfo.Description, FirmwareArchitectureType.Arm, string.Empty, contentType, false, false);
                allFirmwareFiles.Add(newFirmware);
            }

            JSONFirmwareListResponse picFileList = await ListPicFirmwares(driveLabels);
            foreach (JSONFirmwareInfo firmwareInfo in picFileList.Files)
            {
                if (allFirmwareFiles.Exists(firmware => firmware.UUID == firmwareInfo.Id))
                {
                   continue;
                }

                FirmwareContentType contentType = FirmwareHelpers.ExtractFirmwareContentType(firmwareInfo.Name);
                // Same conversion as the ARM loop, tagged with the Pic architecture.
                FirmwareFile newFirmware = new FirmwareFile(firmwareInfo.Id, firmwareInfo.Name, firmwareInfo.Description, FirmwareArchitectureType.Pic, string.Empty, contentType, false, false);
                allFirmwareFiles.Add(newFirmware);
            }

            return allFirmwareFiles;
        }

        /// <summary>
        /// Method gets all firmwares with <see cref="CRITICAL_FIRMWARE_LABEL"/> from
        /// Lighthouse Drive for architecture <see cref="ARM"/> and <see cref="PIC"/>.
        /// Critical firmwares contain fixes that must be installed on all locks regardless
        /// of the current firmware version
        /// </summary>
        /// <returns></returns>
        internal async Task<List<FirmwareFile>> GetAllCriticalFirmwares()
        {
            var allFirmwareFiles = new List<FirmwareFile>();

            // Both listings are fetched first; each listed file then costs one more
            // GetFirmwareFile request, and these requests are awaited one after another.
            var responseArmFileList = await ListArmFirmwares(new[] { CRITICAL_FIRMWARE_LABEL });
            var responsePicFileList = await ListPicFirmwares(new[] { CRITICAL_FIRMWARE_LABEL });

            // A failed list request gives a new response with an empty Files list, so nothing is
            // added; the null check covers a listing that deserialized to null.
            if (responseArmFileList != null)
            {
                foreach (JSONFirmwareInfo fwi in responseArmFileList.Files)
                {
                    // Unlike the metadata path, no duplicate-Id check is made, so each repeated Id
                    // is downloaded again.
                    JSONFirmwareFileResponse response = await GetFirmwareFile(fwi.Id);
                    FirmwareContentType contentType = FirmwareHelpers.ExtractFirmwareContentType(fwi.Name);
                    // GetFirmwareFile leaves File null when the status is not a success, so the
                    // content falls back to an empty string.
                    var firmware = new FirmwareFile(fwi.Id, fwi.Name, fwi.Description, FirmwareArchitectureType.Arm, response.File?.Content ?? string.Empty, contentType, true, false);
                    allFirmwareFiles.Add(firmware);
                }
            }

            if (responsePicFileList != null)
            {
                foreach (JSONFirmwareInfo fwi in responsePicFileList.Files)
                {
                    JSONFirmwareFileResponse response = await GetFirmwareFile(fwi.Id);
                    FirmwareContentType contentType = FirmwareHelpers.ExtractFirmwareContentType(fwi.Name);
                    var firmware = new FirmwareFile(fwi.Id, fwi.Name, fwi.Description, FirmwareArchitectureType.Pic, response.File?.Content ?? string.Empty, contentType, true, false);
                    allFirmwareFiles.Add(firmware);
                }
            }

            return allFirmwareFiles;
        }
        
        /// <summary>
        /// Method gets all firmwares with <see cref="B3FOTA_FIRMWARE_LABEL"/> from
        /// Lighthouse Drive for architecture <see cref="ARM"/> and <see cref="PIC"/>.
        /// B3Fota firmwares are test firmwares for the fota process, containig the
        /// possibility for critical protection, done with the updater component.
        /// It contains the version name with _C<critical step counter>-<retry counter>
        /// pattern to control the fota test process of critical steps, such as battery warning
        /// </summary>
        /// <returns></returns>
        internal async Task<List<FirmwareFile>> GetAllB3FotaFirmwares()
        {
            var allFirmwareFiles = new List<FirmwareFile>();

            // Same flow as GetAllCriticalFirmwares; only the label and the trailing flags, false
            // then true, differ.
            var responseArmFileList = await ListArmFirmwares(new[] { B3FOTA_FIRMWARE_LABEL });
            var responsePicFileList = await ListPicFirmwares(new[] { B3FOTA_FIRMWARE_LABEL });

            if (responseArmFileList != null)
            {
                foreach (JSONFirmwareInfo fwi in responseArmFileList.Files)
                {
                    JSONFirmwareFileResponse response = await GetFirmwareFile(fwi.Id);
                    FirmwareContentType contentType = FirmwareHelpers.ExtractFirmwareContentType(fwi.Name);
                    var firmware = new FirmwareFile(fwi.Id, fwi.Name, fwi.Description, FirmwareArchitectureType.Arm, response.File?.Content ?? string.Empty, contentType, false, true);
                    allFirmwareFiles.Add(firmware);
                }
            }

            if (responsePicFileList != null)
            {
                foreach (JSONFirmwareInfo fwi in responsePicFileList.Files)
                {
                    JSONFirmwareFileResponse response = await GetFirmwareFile(fwi.Id);
                    FirmwareContentType contentType = FirmwareHelpers.ExtractFirmwareContentType(fwi.Name);
                    var firmware = new FirmwareFile(fwi.Id, fwi.Name, fwi.Description, FirmwareArchitectureType.Pic, response.File?.Content ?? string.Empty, contentType, false, true);
                    allFirmwareFiles.Add(firmware);
                }
            }

            return allFirmwareFiles;
        }

        /// <summary>
        /// Method to get a specific firmware by <see cref="fileId"/>
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        internal async Task<JSONFirmwareFileResponse> GetFirmwareFile(string fileId)
        {
            // The default response has a null File and is returned unchanged when the status code
            // is not a success, which callers handle with File?.Content.
            JSONFirmwareFileResponse lighthouseResponse = new JSONFirmwareFileResponse();

            var response = await ServerApi.GetFirmwareFile(fileId);
            if (response.IsSuccessStatusCode)
            {
                string jsonString = await response.Content.ReadAsStringAsync();
                lighthouseResponse = JsonHelper.DeserializeObject<JSONFirmwareFileResponse>(jsonString);
            }
            return lighthouseResponse;
        }

        #endregion

        #region Arm firmwares

        /// <summary>
        /// Fixes the ARM category; label handling and parsing are done by GetFirmwareList.
        /// </summary>
        private Task<JSONFirmwareListResponse> ListArmFirmwares(string[] firmwareLabels)
        {
            // returns all firmware files for arm architectures
            return this.GetFirmwareList(CATEGORY_ARM, firmwareLabels);
        }

        #endregion

        #region PIC firmwares

        private Task<JSONFirmwareListResponse> ListPicFirmwares(string[] firmwareLabels)
        {
            return this.GetFirmwareList(CATEGORY_PIC, firmwareLabels);
        }

        #endregion

        /// <summary>
        /// Builds one query from a category and labels, then returns the parsed listing, or an
        /// empty listing when the status is not a success.
        /// </summary>
        private async Task<JSONFirmwareListResponse> GetFirmwareList(string category, string[] firmwareLabels)
        {
            var lighthouseResponse = new JSONFirmwareListResponse();
            string labelParams = string.Empty;
            foreach (string label in firmwareLabels)
            {
                // Each label appends one LabelName pair, so labels a and b give
                // &LabelName=a&LabelName=b.
                labelParams = string.Format("{0}&LabelName={1}", labelParams, label);
            }
            // The category part opens the query with ?, so the result reads
            // ?categoryId=X&LabelName=a and is passed whole as the request path.
            string categoryPath = string.Format("?categoryId={0}", category);
            var response = await ServerApi.GetFirmwareList(categoryPath + labelParams);
            if (response.IsSuccessStatusCode)
            {
                string jsonString = await response.Content.ReadAsStringAsync();
                lighthouseResponse = JsonHelper.DeserializeObject<JSONFirmwareListResponse>(jsonString);
            }
            return lighthouseResponse;
        }
    }
}
