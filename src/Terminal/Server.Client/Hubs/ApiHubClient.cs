/*
 * A hub client whose only code passes the entity event store to its base class.
 */
using Shared.Client.Hubs;
using Shared.Events.Interfaces;

namespace Server.Client.Hubs;

public class ApiHubClient : BaseApiHubClient
{
    public ApiHubClient(IEntityEventStore entityEventStore) : base(entityEventStore)
    {
    }
}
