using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// A core request that may only run once the core has finished its init request.
    /// </summary>
    public abstract class AbstractInitializedRequest<R, C> : AbstractCoreRequest<R, C> where R : AbstractResponse where C : ISharedCore
    {
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            if (!Core.InitCompleted)
            {
                throw new SharedCoreException(SharedCoreErrorCode.InitNotCompleted);
            }
        }
    }
}
