/*
 * Specializes SAML session authentication, forwarding the app scheme to the base and checking
 * server contact through the connection status of this module's ServerConnection with the flag set
 * to true.
 */
using SharedCore.Request;
using SharedCore.Server;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.Request;

public class AuthenticateAssistedLivingSamlSessionRequest : AbstractAuthenticateSamlSessionRequest
{

    public AuthenticateAssistedLivingSamlSessionRequest(string appScheme) : base(appScheme)
    {
    }

    protected override Task<ServerConnectionState> VerifyServerContact()
    {
        return Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
    }
}
