/*
 * Response type that adds no members to AbstractResponse.
 */
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class GetFirmwaresResponse : AbstractResponse
    {

    }
}
