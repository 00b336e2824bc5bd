/*
 * Identifiers for device registration: name, number and code entries, plus manual and QR register
 * buttons.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class RegistrationPage
    {
        public string Page => "com.renrito.Id.RegistrationPage";
        public string PhoneNameEntry => "com.renrito.Id.PhoneNameEntry";
        public string PhoneNumberEntry => "com.renrito.Id.PhoneNumberEntry";
        public string RegistrationCodeEntry => "com.renrito.Id.RegistrationCodeEntry";
        public string RegisterButton => "com.renrito.Id.RegisterButton";
        public string QrRegisterButton => "com.renrito.Id.QrRegisterButton"; 
    }
}
