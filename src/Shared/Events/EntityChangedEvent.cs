/*
 * Event carrying the id of one changed entity of type T.
 */
namespace Shared.Events;

public record EntityChangedEvent<T>(Guid Id);
