/*
 * Checks the licence gate in front of a request built on AbstractActivatedLicenseRequest. A
 * PipelineTestCore that holds a stored core token refuses the request with a distinct error code
 * until three things hold: the core is registered, its init is complete, and the request carries
 * that same token. Refusal runs a request that must throw and returns only its error code, so each
 * assertion compares codes.
 */
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Request;
using SharedCore.Response;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    [Collection("SharedCore services")]
    public class LicenceGateTests
    {
        /// <summary>
        /// Its own work always succeeds, so any exception seen in these tests comes from the checks
        /// around ProcessRequest.
        /// </summary>
        private class LicensedRequest : AbstractActivatedLicenseRequest<GenericResponse, ISharedCore>
        {
            protected override Task<GenericResponse> ProcessRequest()
            {
                return Task.FromResult(new GenericResponse());
            }
        }

        private static async Task<SharedCoreErrorCode> Refusal(Core core, string token)
        {
            SharedCoreException exception = await Assert.ThrowsAsync<SharedCoreException>(
                () => core.ProcessRequest<LicensedRequest, GenericResponse>(new LicensedRequest { Token = token }));
            return exception.GetEnumErrorCode();
        }

        [Fact]
        public async Task OnlyARegisteredCoreAndItsOwnTokenPassTheGate()
        {
            PipelineTestCore core = await PipelineTestCore.CreateInitialized("core-token");

            // The token matches, but Registered is still false, so the request is refused as
            // unregistered and not for its token.
            Assert.Equal(SharedCoreErrorCode.CoreNotRegistered, await Refusal(core, "core-token"));

            core.Registered = true;
            // Once the core is registered, a different token and a missing token are both refused
            // as LicenseDenied.
            Assert.Equal(SharedCoreErrorCode.LicenseDenied, await Refusal(core, "another-token"));
            Assert.Equal(SharedCoreErrorCode.LicenseDenied, await Refusal(core, null));

            Assert.NotNull(await core.ProcessRequest<LicensedRequest, GenericResponse>(new LicensedRequest { Token = "core-token" }));

            core.InitCompleted = false;
            // Even with registration and the right token, clearing InitCompleted brings back a
            // refusal, now with InitNotCompleted.
            Assert.Equal(SharedCoreErrorCode.InitNotCompleted, await Refusal(core, "core-token"));
        }

        [Fact]
        public async Task ACoreWithoutATokenRefusesEveryCaller()
        {
            // An empty stored token matches no caller: neither an empty nor a null request token
            // gets through.
            PipelineTestCore core = await PipelineTestCore.CreateInitialized(string.Empty);
            core.Registered = true;

            Assert.Equal(SharedCoreErrorCode.LicenseDenied, await Refusal(core, string.Empty));
            Assert.Equal(SharedCoreErrorCode.LicenseDenied, await Refusal(core, null));
        }
    }
}
