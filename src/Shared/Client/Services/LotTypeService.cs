/*
 * Fetches all lot types from the hub in one call.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class LotTypeService(BaseApiHubClient hub) : ILotTypeService
{
    public Task<List<LotType>> GetAllAsync() => hub.InvokeAsync<List<LotType>>("LotType_GetAll");
}
