/*
 * Describes one firmware image: its identity, name, architecture, content type and flags, plus its
 * content. The content may be supplied at construction or fetched later. HasDownloadedContent
 * tells whether content exists at all, while FileContent holds the content once it is known.
 * LoadContent fills FileContent through the ModelManager on first use, and later calls return
 * without fetching.
 */
using System.Threading.Tasks;
using SharedCore.Model;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class FirmwareFile : IdentifiableObject
    {
        public FirmwareFile()
        {
        }

        /// <summary>
        /// The uuid is used as ObjectId, as UUID and as the ObjectId of the content object. Null,
        /// empty or whitespace content leaves FileContent null and sets HasDownloadedContent to
        /// false, so a later LoadContent call throws.
        /// </summary>
        internal FirmwareFile(
            string uuid, 
            string name, 
            string description, 
            FirmwareArchitectureType architectureType, 
            string content,
            FirmwareContentType contentType,
            bool isCritical = false,
            bool isB3Fota = false)
        {
            ObjectId = uuid;
            UUID = uuid;
            Name = name;
            Description = description;
            ArchitectureType = architectureType;
            ContentType = contentType;
            IsCritical = isCritical;
            IsB3Fota = isB3Fota;
            if (!string.IsNullOrWhiteSpace(content))
            {
                FileContent = new FirmwareFileContent {ObjectId = uuid, Content = content};
                HasDownloadedContent = true;
            }
            else
            {
                HasDownloadedContent = false;
            }            
        }

        public string UUID { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public FirmwareArchitectureType ArchitectureType { get; set; }

        public FirmwareFileContent FileContent { get; set; }

        public FirmwareContentType ContentType { get; set; }

        public bool IsCritical { get; internal set; }

        public bool IsB3Fota { get; internal set; }

        public bool HasDownloadedContent { get; internal set; }
        
        /// <summary>
        /// Throws if no content exists at all. Returns true when content is already held; otherwise
        /// it fetches the content by UUID and returns whether the fetch produced a non-null result.
        /// </summary>
        public async Task<bool> LoadContent(ModelManager modelManager)
        {
            if (!HasDownloadedContent)
            {
                throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareFileNotAvailable, "Firmware can not load content since it has no content available");
            }

            if (FileContent != null)
            {
                return true;
            }

            FileContent = await modelManager.GetFirmwareContentByUUID(UUID);
            return FileContent != null;
        }

        public override string ToString()
        {
            return $"{Name} ({ArchitectureType})";
        }
    }
}
