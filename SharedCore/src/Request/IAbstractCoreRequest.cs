/*
 * Lets a request receive the ISharedCore that executes it and check whether one has been set.
 */
namespace SharedCore.Request
{
    public interface IAbstractCoreRequest
    {
        void SetExecutingCore(ISharedCore core);
        bool IsExecutingCoreSet();
    }
}
