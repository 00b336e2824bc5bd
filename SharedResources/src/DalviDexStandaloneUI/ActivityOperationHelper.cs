/*
 * Lists fixed ids for activity operation choices: the With…Option ids name a method such as lock,
 * keysafe, NFC, Bluetooth tag, QR code or no receipt, and the rest name steps.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ActivityOperationHelper
    {
        public string WithLockOption => "com.renrito.Id.WithLockOption";
        public string WithKeysafeOption => "com.renrito.Id.WithKeysafeOption";
        public string WithNFCOption => "com.renrito.Id.WithNFCOption";
        public string WithBluetoothTagOption => "com.renrito.Id.WithBluetoothTagOption";
        public string WithQRCodeOption => "com.renrito.Id.WithQRCodeOption";
        public string WithNoReceiptOption => "com.renrito.Id.WithNoReceiptOption";
        /// <summary>
        /// This is the only id here that needs string.Format with one value.
        /// </summary>
        public string ChooseLockOption => "com.renrito.Id.ChooseLockOption_{0}";
        public string UnlockOption => "com.renrito.Id.UnlockOption";
        public string ArrivalOption => "com.renrito.Id.ArrivalOption";
        public string LockOption => "com.renrito.Id.LockOption";
        public string DepartureOption => "com.renrito.Id.DepartureOption";
    }
}
