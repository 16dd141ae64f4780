/*
 * Fetches all handling unit types from the hub through one named server method.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class HandlingUnitTypeService(BaseApiHubClient hub) : IHandlingUnitTypeService
{
    public Task<List<HandlingUnitType>> GetAllAsync() => hub.InvokeAsync<List<HandlingUnitType>>("HandlingUnitType_GetAll");
}
