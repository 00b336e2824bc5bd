/*
 * The value spells "NfcScanIcon", unlike the property's NFC casing.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class AbstractRenritoPage
    {
        public string NFCScanIcon => "com.renrito.Id.NfcScanIcon";
    }
}
