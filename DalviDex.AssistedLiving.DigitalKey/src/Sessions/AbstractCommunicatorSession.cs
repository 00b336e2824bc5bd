/*
 * Ties a session to one communicator across its life. The constructor stores the communicator and
 * subscribes to its disconnect event. Setup runs the base checks and then connects. Cleanup runs
 * the base cleanup first, then unsubscribes and shuts the communicator down. A disconnect at any
 * moment starts a graceful Cleanup on a background task, so cleanup can be reached from that event
 * as well as from the session's own Run.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Logging;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractCommunicatorSession<C, P> : AbstractSession
        where C : AbstractCommunicator<P>
        where P : AbstractProtocol
    {
        internal C Communicator { get; private set; }

        private readonly String DEBUG_TAG = "AbstractCommunicatorSession";

        /// <summary>
        /// Kepp track of how long we wait for a communicator disconnecting...
        /// </summary>
        internal int AwaitDisconnectTimeoutSeconds { get; private set; } = 10;

        // Constructor -------------------------------------------------------------
        protected AbstractCommunicatorSession(C communicator, ISettingsManager settings, IAnalytics analytics) : base(settings, analytics)
        {
            Communicator = communicator;

            // Subscribing in the constructor means a disconnect starts a cleanup even before Setup
            // has run; the handler is removed again only inside Cleanup, after the base cleanup
            // succeeds.
            Communicator.OnDisconnected += Communicator_OnDisconnected;
        }

        private void Communicator_OnDisconnected(object sender, CommunicatorDisconnectedEventArgs e)
        {
            Logger.Debug(this.DEBUG_TAG, "Communicator disconnected!");

            // The task is not awaited, so the handler returns at once and the outcome of this
            // Cleanup is not observed.
            Task.Run(async () => await Cleanup(SessionCleanupBehaviour.Gracefully));
        }

        protected override async Task<bool> Setup()
        {
            Logger.Debug(this.DEBUG_TAG, "Setup time - connect communicator!");
            // A session that is already cancelled fails here, before any connect attempt is made.
            var baseSetup = await base.Setup();

            if (baseSetup)
            {
                if (Communicator != null)
                {
                    if (!Communicator.Connected)
                    {
                        // Uses the base per-attempt timeout (10 seconds by default); the connect
                        // result becomes the attempt result that Run's retry loop checks.
                        return await Communicator.Connect(SetupAttemptTimeout);
                    }
                }
            }

            return false;
        }

        protected override async Task<bool> Cleanup(SessionCleanupBehaviour behaviour = SessionCleanupBehaviour.Gracefully)
        {
            Logger.Debug(this.DEBUG_TAG, "CleanUp time - cleanup communicator!");

            var result = await base.Cleanup(behaviour);

            if (result)
            {
                // Remove event listener
                Communicator.OnDisconnected -= Communicator_OnDisconnected;
                var cleanedUp = await Communicator.Cleanup(false);

                if (cleanedUp && (behaviour == SessionCleanupBehaviour.Gracefully))
                {
                    // Waits at most AwaitDisconnectTimeoutSeconds (10 by default), and only for a
                    // graceful cleanup whose communicator cleanup returned true.
                    await Communicator.AwaitCleanup(TimeSpan.FromSeconds(AwaitDisconnectTimeoutSeconds));
                }
                return (true);
            }

            return false;
        }
    }
}
