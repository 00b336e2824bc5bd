/*
 * Abstract base for API transport classes that keeps one injected integration transport, which
 * subclasses reach through a protected read-only field.
 */
namespace DalviDex.Integration.DalsaTra
{
  using System.Net.Http;

  using Xamarin.CommunityToolkit.Helpers;

  public abstract class AbstractDalsaTraIntegrationApiTransport
  {
    protected readonly IDalsaTraIntegrationTransport dalsaTraIntegrationTransport;

    public AbstractDalsaTraIntegrationApiTransport(IDalsaTraIntegrationTransport dalsaTraIntegrationTransport)
    {
      // Stored as given; this constructor does not reject a null argument.
      this.dalsaTraIntegrationTransport = dalsaTraIntegrationTransport;
    }
  }
}
