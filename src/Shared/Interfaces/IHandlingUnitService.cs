/*
 * Looks up handling units for a list of ids.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IHandlingUnitService
{
    Task<List<HandlingUnit>> GetByIdsAsync(List<Guid> ids);
}
