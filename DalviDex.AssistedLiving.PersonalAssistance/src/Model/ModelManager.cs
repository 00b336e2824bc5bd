using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    /// <summary>
    /// The Personal Assistance module's access to the shared database; timesheets themselves are
    /// not stored locally.
    /// </summary>
    public class ModelManager : AbstractModelManager
    {
        public ModelManager(IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settings) : base(baseSQLiteStorage, settings)
        {
        }
    }
}
