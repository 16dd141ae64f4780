/*
 * Holds the shared hub connection and a settable terminal id for the rest of the client.
 */
using Shared.Client.Hubs;
using Shared.Client.Interfaces;

namespace Shared.Client.API;

public class ApiClient : IApiClient
{
    public ApiClient(BaseApiHubClient hub)
    {
        Hub = hub;
    }

    public Guid? TerminalId { get; set; }
    public BaseApiHubClient Hub { get; }
}
