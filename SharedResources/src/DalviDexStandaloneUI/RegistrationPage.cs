/*
 * Holds fixed ids for device registration: phone name, phone number and code entries, a register
 * button and a QR register button.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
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
