/*
 * Holds an authorization flag with an expiry time for subclasses to set and clear. Each Authorize
 * or Unauthorize call raises AuthorizationChanged through AsyncEventHandlerHelper. Expiry is
 * checked lazily, so an expired state is only cleared when IsAuthorized is read.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Time;

namespace SharedCore.Authorization
{
    public abstract class AbstractAuthorization : IAbstractAuthorization
    {
        public event AsyncEventHandlerHelper.MultiAsyncEventHandler<AuthorizationChangedEventArgs> AuthorizationChanged;

        public DateTime AuthorizedAt { get; private set; }

        public bool IsAuthorized
        {
            get
            {
                // Expiry is compared against UTC time. Once it has passed, the getter calls
                // Unauthorize without awaiting it, passing the task to ForgetOrThrow, and reports
                // false right away.
                if (isAuthorized && TimeManager.GetTimeUTC() > AuthorizationExpiresAt)
                {
                    Unauthorize().ForgetOrThrow();
                    return false;
                }

                return isAuthorized;
            }

            private set => isAuthorized = value;
        }

        public DateTime AuthorizationExpiresAt { get; private set; }

        private bool isAuthorized;

        protected virtual Task Unauthorize()
        {
            IsAuthorized = false;
            // The args read IsAuthorized back through its getter, which skips the expiry check
            // here because the flag is already false.
            return AsyncEventHandlerHelper.InvokeAllAsync(AuthorizationChanged, new AuthorizationChangedEventArgs() { IsAuthorized = IsAuthorized });
        }

        /// <summary>
        /// The args read IsAuthorized back through its getter, so an expiresAt already in the past
        /// yields false. That read also calls Unauthorize, which raises a second
        /// AuthorizationChanged event.
        /// </summary>
        protected virtual Task Authorize(DateTime expiresAt)
        {
            AuthorizedAt = TimeManager.GetTimeLocal();
            AuthorizationExpiresAt = expiresAt;
            IsAuthorized = true;
            return AsyncEventHandlerHelper.InvokeAllAsync(AuthorizationChanged, new AuthorizationChangedEventArgs() { IsAuthorized = IsAuthorized });
        }
    }

    public class AuthorizationChangedEventArgs : EventArgs
    {
        public bool IsAuthorized { get; internal set; }
    }
}
