/*
 * Adds B3fota transfer state to lock session results: four progress flags plus the start offset,
 * byte count and bytes left. Only this assembly can set them.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class AbstractB3fotaLockSessionResponse : AbstractLockSessionResponse
    {
        public bool B3fotaSupported { get; internal set; }
        public bool B3fotaDidStart { get; internal set; }
        public bool B3fotaTransferCompleted { get; internal set; }
        public bool B3fotaFirmwareAlreadyApplied { get; internal set; }
        public int B3fotaTransferStartOffset { get; internal set; }
        public int B3fotaTransferNbrOfBytes { get; internal set; }
        public int B3fotaTransferNbrOfBytesLeft { get; internal set; }
    }
}
