/*
 * Extends the inherited precondition check for requests with a caller-chosen core type: once the
 * base checks pass, an unauthorized user makes the request fail with a SharedCoreException
 * carrying the Logout code.
 */
using SharedCore.Exceptions;
using SharedCore.Request;
using DalviDex.AssistedLiving.Model;
using SharedCore.Response;
using System;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Request;

public abstract class AbstractLoggedInRequest<R, C> : AbstractActivatedLicenseRequest<R, C>
    where R : AbstractResponse
    where C : IAssistedLivingSupportedCore
{
    protected override async Task VerifyPreconditions()
    {
        await base.VerifyPreconditions();

        if (!Core.AssistedLivingManager.Authorization.IsAuthorized) throw new SharedCoreException(SharedCoreErrorCode.Logout);
    }
}
