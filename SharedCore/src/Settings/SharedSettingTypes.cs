/*
 * Holds the core's setting descriptors as public static fields grouped by purpose. Each is built
 * from a name with a shared prefix, the same name without it, a start value, and a type; in every
 * entry the type argument matches the type of the start value.
 */
using SharedCore.Settings.Model;

namespace SharedCore.Settings
{
    /// <summary>
    /// The settings of the core itself. SettingsManager.Initialize registers them.
    /// </summary>
    public static class SharedSettingTypes
    {
        // --------------------------------
        // Registration
        // --------------------------------
        public static CoreSettingType DeviceId = new CoreSettingType("RenritoSystems_DeviceId", "DeviceId", string.Empty, typeof(string));
        /// <summary>
        /// As with DeviceId, the second argument is the first without its prefix, so renaming a
        /// setting means editing both strings.
        /// </summary>
        public static CoreSettingType DeviceName = new CoreSettingType("RenritoSystems_DeviceName", "DeviceName", string.Empty, typeof(string));
        public static CoreSettingType PhoneNumber = new CoreSettingType("RenritoSystems_PhoneNumber", "PhoneNumber", string.Empty, typeof(string));
        public static CoreSettingType Identifier = new CoreSettingType("RenritoSystems_Identifier", "Identifier", string.Empty, typeof(string));
        public static CoreSettingType CustomerName = new CoreSettingType("RenritoSystems_CustomerName", "CustomerName", string.Empty, typeof(string));
        public static CoreSettingType LicenseKey = new CoreSettingType("RenritoSystems_LicenseKey", "LicenseKey", string.Empty, typeof(string));
        public static CoreSettingType ApplicationId = new CoreSettingType("RenritoSystems_ApplicationId", "ApplicationId", string.Empty, typeof(string));
        public static CoreSettingType AppVersion = new CoreSettingType("RenritoSystems_AppVersion", "AppVersion", string.Empty, typeof(string));
        // --------------------------------
        // Tokens
        // --------------------------------
        public static CoreSettingType CoreToken = new CoreSettingType("RenritoSystems_CoreToken", "CoreToken", string.Empty, typeof(string));
        /// <summary>
        /// Both tokens start as empty strings, like every string entry here except LogLevel, whose
        /// start value is "Info".
        /// </summary>
        public static CoreSettingType AppToken = new CoreSettingType("RenritoSystems_AppToken", "AppToken", string.Empty, typeof(string));
        // --------------------------------
        // Login
        // --------------------------------
        public static CoreSettingType LoginNameCharactersType = new CoreSettingType("RenritoSystems_LoginNameCharactersType", "LoginNameCharactersType", LoginNameCharacters.Numeric, typeof(LoginNameCharacters));
        /// <summary>
        /// The enum entries use an enum member as start value and that enum as type, so removing or
        /// renaming the Numeric member would break these lines.
        /// </summary>
        public static CoreSettingType PasswordCharactersType = new CoreSettingType("RenritoSystems_PasswordCharactersType", "PasswordCharactersType", PasswordCharacters.Numeric, typeof(PasswordCharacters));
        /// <summary>
        /// This login entry is a plain string rather than an enum, so it follows the same pattern
        /// as the registration group.
        /// </summary>
        public static CoreSettingType InitiateSamlSsoUrl = new CoreSettingType("RenritoSystems_InitiateSamlSsoUrl", "InitiateSamlSsoUrl", string.Empty, typeof(string));
        // --------------------------------
        // Logging
        // --------------------------------
        /// <summary>
        /// A name of NLog.LogLevel.
        /// </summary>
        public static CoreSettingType LogLevel = new CoreSettingType("RenritoSystems_LogLevel", "LogLevel", "Info", typeof(string));
    }
}
