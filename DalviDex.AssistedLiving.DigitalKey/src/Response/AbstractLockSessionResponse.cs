/*
 * Base for lock session results, adding a blocking warning flag and the time until lock operations
 * are blocked.
 */
using System;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class AbstractLockSessionResponse : AbstractResponse
    {
        public bool ShowLockOperationBlockingWarning { get; internal set; }
        public TimeSpan TimeUntilLockOperationAreBlocked { get; internal set; }
    }
}
