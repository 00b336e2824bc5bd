/*
 * Result carrying one FirmwareFile, which has a public setter and no initial value.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class GetFirmwareResponse : AbstractResponse
    {
        public FirmwareFile FirmwareFile { get; set; } 
        
    }
}
