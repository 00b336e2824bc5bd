using SharedCore;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving
{
    /// <summary>
    /// The three abstract members let the shared core drive the screen lock without depending on
    /// the platform.
    /// </summary>
    public interface IAssistedLivingSupportedCore : ISharedCore
    {
        /// <summary>
        /// Gets the plug-in API.
        /// </summary>
        /// <value>The plug-in API.</value>
        AssistedLivingManager AssistedLivingManager { get; }

        #region Abstract members

        /// <summary>
        /// Activates the Screen Lock for the application.
        /// </summary>
        /// <returns>A Task that will activate the lock screen when it completes.</returns>
        Task ActivateScreenLockInternal();
        /// <summary>
        /// Inactivates the Screen Lock for the application.
        /// </summary>
        /// <returns>A Task that will inactivate the lock screen when it completes.</returns>
        Task InactivateScreenLockInternal();

        /// <summary>
        /// Determines whether or not any form of detected user activity should warrant a screen lock icon.
        /// This will force the lock screen icon to flash yellow (alarming) rather then the regular "Idle" 2 minutes.
        /// </summary>
        bool ShouldApplicationLockBeActive();
        #endregion
    }
}
