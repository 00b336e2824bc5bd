/*
 * Exposes the current authorization state with its start and expiry times, and raises an async
 * multi-handler event when that state changes.
 */
using System;
using SharedCore.Helpers;

namespace SharedCore.Authorization
{
    public interface IAbstractAuthorization
    {
        event AsyncEventHandlerHelper.MultiAsyncEventHandler<AuthorizationChangedEventArgs> AuthorizationChanged;
        DateTime AuthorizedAt { get; }
        DateTime AuthorizationExpiresAt { get; }
        bool IsAuthorized { get; }
    }
}
