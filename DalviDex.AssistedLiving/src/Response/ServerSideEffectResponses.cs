/*
 * Empty result types for the client-information-displayed, server sync and unauthenticate calls.
 */
using SharedCore.Response;

namespace DalviDex.AssistedLiving.Response
{
    public class ClientInformationDisplayedResponse : AbstractResponse
    {
    }

    public class ServerSyncResponse : AbstractResponse
    {
    }

    public class UnauthenticateResponse : AbstractResponse
    {
    }
}
