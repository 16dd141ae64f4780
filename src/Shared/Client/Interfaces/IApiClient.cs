/*
 * Contract for the shared hub connection and the current terminal id.
 */
using Shared.Client.Hubs;

namespace Shared.Client.Interfaces;

public interface IApiClient
{
    Guid? TerminalId { get; set; }
    BaseApiHubClient Hub { get; }
}
