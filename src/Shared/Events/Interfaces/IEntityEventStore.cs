/*
 * Register, unregister and publish contract for in-process events keyed by event type.
 */
namespace Shared.Events.Interfaces;

public interface IEntityEventStore
{
    void RegisterHandler<TEvent>(Action<TEvent> handler);
    void UnregisterHandler<TEvent>(Action<TEvent> handler);
    void Publish(object evt);
}
