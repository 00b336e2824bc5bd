/*
 * Keeps a registry of string tokens, each tied to a release callback that takes a string
 * dictionary of parameters. A token can only be registered while it is absent, and a second
 * registration keeps the first callback. Releasing a token runs its callback with the given
 * parameters and then removes the token, so a callback runs at most once per registration;
 * unregistering removes it without running it. Every public method passes through
 * HasRegisteredCoreBlocker, so a null, empty or whitespace token throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using SharedCore.Logging;

namespace SharedCore.CoreBlockers
{
    public class CoreBlockersManager
    {
        #region Members

        /// <summary>
        /// Maps token to release callback; a null callback can be stored and is simply skipped on
        /// release.
        /// </summary>
        private readonly Dictionary<string, Action<Dictionary<string, string>>> RegisteredCoreBlockers;
        private readonly string DEBUG_TAG = nameof(CoreBlockersManager);

        #endregion

        #region Construction

        public CoreBlockersManager()
        {
            RegisteredCoreBlockers = new Dictionary<string, Action<Dictionary<string, string>>>();
        }

        #endregion

        #region Public Methods

        public bool HasRegisteredCoreBlocker(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                throw new ArgumentException("Invalid token");

            return RegisteredCoreBlockers.ContainsKey(token);
        }

        /// <summary>
        /// Returns true only when the token was new; false leaves the earlier callback in place.
        /// </summary>
        public bool RegisterCoreBlocker(string token, Action<Dictionary<string, string>> releaseCallback)
        {
            Logger.Debug(DEBUG_TAG, "Register core-blocker with token: " + token);

            if (!HasRegisteredCoreBlocker(token))
            {
                this.RegisteredCoreBlockers.Add(token, releaseCallback);
                return true;
            }

            Logger.Debug(DEBUG_TAG, "(nope -- already registered)");

            return false;
        }

        public void UnregisterCoreblocker(string token)
        {
            Logger.Debug(DEBUG_TAG, "Unregister core-blocker with token: " + token);

            if (HasRegisteredCoreBlocker(token))
                RegisteredCoreBlockers.Remove(token);
        }

        public bool ReleaseCoreBlocker(string token, Dictionary<string, string> parameters)
        {
            Logger.Debug(DEBUG_TAG, "Releasing core-blocker with token: " + token + ", and parameters " + parameters);

            if (HasRegisteredCoreBlocker(token))
            {
                // The callback runs before the token is removed, so if it throws, the exception
                // propagates and the token stays registered.
                RegisteredCoreBlockers[token]?.Invoke(parameters);
                UnregisterCoreblocker(token);
                return true;
            }

            return false;
        }

        #endregion
    }
}
