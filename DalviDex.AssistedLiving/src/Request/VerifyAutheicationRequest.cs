/*
 * ProcessRequest does no work and returns a new GenericResponse at once. The outcome therefore
 * depends only on what the logged-in base class does around it.
 */
using SharedCore.Request;
using SharedCore.Response;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Request
{
    public class VerifyAutheicationRequest : AbstractLoggedInRequest<GenericResponse, IAssistedLivingSupportedCore>
    {
        protected override Task<GenericResponse> ProcessRequest()
        {
            return Task.FromResult(new GenericResponse());
        }
    }
}
