/*
 * Generic base for view models, holding a navigation service, a core of type C and a core token,
 * all fixed at construction. Properties raise PropertyChanged through SetProperty, which skips the
 * event when the value is unchanged. IsBusy also calls the overridable OnIsBusyChanged hook, but
 * only after a real change. Command failures are reported through OnCommandFailedWithException,
 * which returns the attached asynchronous handler's task.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SharedCore;
using SharedUI.Navigation;

namespace SharedUI.ViewModels {
    public class BaseViewModel<C> : INotifyPropertyChanged, IDisposable where C : ISharedCore {
        protected readonly C core;
        protected readonly string coreToken;
        protected readonly INavigationService navigation;
        string title = string.Empty;
        bool isBusy;

        public BaseViewModel(INavigationService navigation, C core, string coreToken)
        {
            this.navigation = navigation;
            this.core = core;
            this.coreToken = coreToken;
        }

        public SharedCore.ApplicationConfiguration.SpecialFeatures SpecialFeaturesContext => core.SpecialFeatures;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                // The Task from OnIsBusyChanged is not awaited, so an async override runs
                // synchronously only up to its first await.
                if (SetProperty(ref isBusy, value))
                {
                    OnIsBusyChanged();
                }

            }
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public virtual Task Init()
            => Task.CompletedTask;

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(disposing: true);
            // Subclasses release resources by overriding Dispose(bool). The base version does
            // nothing.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

        }

        #endregion

        protected virtual Task OnIsBusyChanged()
            => Task.CompletedTask;

        public event AsyncEventHandler<Exception> CommandFailedWithException;

        public delegate Task AsyncEventHandler<in T>(object sender, T e);

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value,
            [CallerMemberName] string propertyName = null)
        {
            // object.Equals handles null on either side and uses the type's own equality, so
            // assigning an equal string raises no event.
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        protected Task OnCommandFailedWithException(Exception ex)
        {
            // With several handlers attached, invoking the delegate returns only the last
            // handler's task.
            if (CommandFailedWithException != null)
                return CommandFailedWithException(this, ex);
            return Task.CompletedTask;
        }
        #endregion
    }
}
