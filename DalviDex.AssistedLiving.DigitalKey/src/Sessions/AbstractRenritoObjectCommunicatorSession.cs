/*
 * Binds a communicator session to one object by recording its id and object type, together with
 * the model manager that subclasses use to look that object up. Both properties stay settable
 * after construction.
 */
using SharedCore.Analytics;
using SharedCore.Settings;
using SharedResources.Resources;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractRenritoObjectCommunicatorSession<C, P> : AbstractCommunicatorSession<C, P>
        where C : AbstractCommunicator<P>
        where P : AbstractProtocol
    {
        protected readonly ModelManager modelManager;
        internal string RenritoObjectId { get; set; }
        internal RenritoObjectType RenritoObjectType { get; set; }

        protected AbstractRenritoObjectCommunicatorSession(C communicator, string renritoObjectId, RenritoObjectType renritoObjectType, ISettingsManager settings, IAnalytics analytics, ModelManager model) : base(communicator, settings, analytics)
        {
            RenritoObjectId = renritoObjectId;
            RenritoObjectType = renritoObjectType;

            // The model manager is only stored here; lookups such as GetLockObject in the lock
            // session go through it by RenritoObjectId.
            modelManager = model;
        }
    }
}
