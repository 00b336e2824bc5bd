using SharedCore.Model.EventManager;
using SharedCore.Settings;
using SharedCore.Storage.BaseSQLite;

namespace DalviDex.AssistedLiving.Model
{
    /// <summary>
    /// Base of the model managers of the assisted-living parts. EventManager forwards the storage
    /// change events of the shared database to listeners by model type.
    /// </summary>
    public abstract class AbstractModelManager
    {
        protected readonly ISettingsManager settingsManager;

        public IModelEventManager EventManager { get; }

        protected AbstractModelManager(IBaseSQLiteStorage baseSQLiteStorage, ISettingsManager settings)
        {
            settingsManager = settings;
            EventManager = new ModelEventManager(baseSQLiteStorage);
        }
    }
}
