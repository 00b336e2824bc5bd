/*
 * Application base that keeps the constructor's Core in a static property, so each construction
 * replaces it for every subclass.
 */
using SharedCore;
using Xamarin.Forms;

namespace SharedUI
{
    /// <seealso cref="Xamarin.Forms.Application" />
    public abstract class BaseAppUI : Application
    {
        protected BaseAppUI(Core core) => Core = core;

        protected static Core Core { get; private set; }
    }
}
