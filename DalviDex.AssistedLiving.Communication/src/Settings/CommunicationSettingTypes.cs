/*
 * Declares the communication module's stored settings as static instances and registers them with
 * a settings manager. Each instance holds a storage key, a name, a default value and the value
 * type. RegisterCoreSettingTypes gets the instances from the inherited GetAll and registers them
 * one at a time, awaiting each call before starting the next.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Settings;

namespace DalviDex.AssistedLiving.Communication.Settings
{
    public class CommunicationSettingTypes : SharedCore.Settings.Model.CoreSettingType
    {
        public CommunicationSettingTypes() : base() { }

        public CommunicationSettingTypes(string settingKey, string name, object defaultValue, Type type) : base(settingKey, name, defaultValue, type) { }

        public static async Task RegisterCoreSettingTypes(ISettingsManager settingsManager)
        {
            foreach (var k in GetAll<CommunicationSettingTypes>())
            {
                await settingsManager.RegisterCoreSetting(k);
            }
        }

        /// <summary>
        /// All three refresh stamps default to DateTime.MinValue. Until a refresh time is stored,
        /// the value is earlier than any real time.
        /// </summary>
        public static CommunicationSettingTypes LastOnlineResourcesRefresh = new CommunicationSettingTypes("RenritoSystems_LastOnlineResourcesRefresh", "LastOnlineResourcesRefresh", DateTime.MinValue, typeof(DateTime));
        public static CommunicationSettingTypes AdministrationMessagesLastRefresh = new CommunicationSettingTypes("RenritoSystems_AdministrationMessagesLastRefresh", "AdministrationMessagesLastRefresh", DateTime.MinValue, typeof(DateTime));
		public static CommunicationSettingTypes AdministrationMessagesLastBackendRefresh = new CommunicationSettingTypes("RenritoSystems_AdministrationMessagesLastBackendRefresh", "AdministrationMessagesLastBackendRefresh", DateTime.MinValue, typeof(DateTime));
    }
}
