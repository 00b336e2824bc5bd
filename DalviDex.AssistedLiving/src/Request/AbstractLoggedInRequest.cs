/*
 * Same login gate as the two-parameter variant, with the core type fixed to
 * IAssistedLivingSupportedCore: base preconditions run first, then an unauthorized user raises the
 * Logout error.
 */
using SharedCore.Exceptions;
using SharedCore.Request;
using DalviDex.AssistedLiving.Model;
using SharedCore.Response;
using System;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Request;

public abstract class AbstractLoggedInRequest<R> : AbstractActivatedLicenseRequest<R, IAssistedLivingSupportedCore>
    where R : AbstractResponse
{
    protected override async Task VerifyPreconditions()
    {
        await base.VerifyPreconditions();

        if (!Core.AssistedLivingManager.Authorization.IsAuthorized) throw new SharedCoreException(SharedCoreErrorCode.Logout);
    }
}
