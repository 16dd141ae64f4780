/*
 * Event carrying the ids of all changed entities of type T.
 */
namespace Shared.Events;

public record EntitiesChangedEvent<T>(List<Guid> Ids);
