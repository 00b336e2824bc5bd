/*
 * Request lifecycle stages, declared in order from Pending to Finished.
 */
namespace SharedCore.Request
{
    public enum RequestState
    {
        Pending,
        VerifyingPreconditions,
        Processing,
        Finished
    }
}
