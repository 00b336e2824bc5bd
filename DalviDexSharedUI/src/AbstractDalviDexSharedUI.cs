using SharedUI;
using TellaRen;

namespace DalviDexSharedUI
{
    /// <summary>
    /// Application base of the DalviDex apps: the shared app UI with the core typed as the app core.
    /// </summary>
    public abstract class AbstractDalviDexSharedUI : SharedAppUI
    {
        protected AbstractDalviDexSharedUI(RenritoPhoneCoreApi api) : base(api)
        {
        }

        /// <summary>
        /// The core of the last constructed application, as the app core.
        /// </summary>
        public static new RenritoPhoneCoreApi Core => (RenritoPhoneCoreApi)BaseAppUI.Core;
    }
}
