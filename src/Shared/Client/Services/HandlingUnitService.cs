/*
 * Asks the hub, in a single call, for the handling units matching a list of ids.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class HandlingUnitService(BaseApiHubClient hub) : IHandlingUnitService
{
    public Task<List<HandlingUnit>> GetByIdsAsync(List<Guid> ids) => hub.InvokeAsync<List<HandlingUnit>>("HandlingUnit_GetByIds", ids);
}
