/*
 * Groups the small enums that lock sessions use. These cover per-protocol lock-control and
 * parameter-operation codes, session results, cleanup behaviour, connection outcomes and B3fota
 * session states. The lock-control enums start at 1, so a zero or default value names no member of
 * them.
 */
using System.Net.Http;
using System.Threading;
using System.Net.Http.Headers;

using SharedResources;

using DalviDex.AssistedLiving.DigitalKey.Server;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal enum AugustLockControlType
    {
        Lock = 1,
        Unlock = 2,
    }
    
    internal enum SessionCleanupBehaviour
    {
        Gracefully,
        BruteForce
    }

    public enum ConnectionResult
    {
        Successfull,
        Failed,
        Canceled
    }

    internal enum SessionResult
    {
        Successful,
        Failed,
        FailedSilently,
        Unknown
    }

    /// <summary>
    /// Tyra and Harald share codes 1 to 4 for lock, unlock, arrive and leave, while August defines
    /// only 1 and 2.
    /// </summary>
    internal enum TyraLockControlType
    {
        Lock = 1,
        Unlock = 2,
        Arrive = 3,
        Leave = 4
    }

    internal enum HaraldLockControlType
    {
        Lock = 1,
        Unlock = 2,
        Arrive = 3,
        Leave = 4
    }

    internal enum HaraldParameterOperationType
    {
        Get,
        Set
    }

    internal enum TyraParameterOperationType
    {
        Get,
        Set
    }

    /// <summary>
    /// B3fota session states are implicit, running from IDLE 0 to STOPPED 5.
    /// </summary>
    internal enum B3fotaSessionState
    {
        IDLE,
        STARTING,
        TRANFERRING,
        TRANSFER_COMPLETE,
        SUCCESSFUL,
        STOPPED
    }
}
