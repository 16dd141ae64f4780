/*
 * Routes each published event to the handlers registered for its exact runtime type, so handlers
 * for a base type or an interface are not called. Publish copies the handler list under the lock
 * and then calls the handlers outside it, so a handler may register or unregister during the loop.
 */
using Shared.Events.Interfaces;

namespace Shared.Events;

public class EntityEventStore : IEntityEventStore
{
    private readonly Dictionary<Type, List<(Delegate Handler, Action<object> Invoke)>> _handlers = new();

    public void RegisterHandler<TEvent>(Action<TEvent> handler)
    {
        lock (_handlers)
        {
            if (!_handlers.TryGetValue(typeof(TEvent), out var handlers))
                _handlers[typeof(TEvent)] = handlers = new List<(Delegate, Action<object>)>();
            handlers.Add((handler, evt => handler((TEvent)evt)));
        }
    }

    public void UnregisterHandler<TEvent>(Action<TEvent> handler)
    {
        // Removes every registration whose stored delegate equals the given one, compared by
        // method and target rather than by the casting wrapper; an unknown type or handler does
        // nothing.
        lock (_handlers)
            if (_handlers.TryGetValue(typeof(TEvent), out var handlers))
                handlers.RemoveAll(registered => registered.Handler.Equals(handler));
    }

    public void Publish(object evt)
    {
        List<Action<object>> handlers;
        lock (_handlers)
            handlers = _handlers.TryGetValue(evt.GetType(), out var registered) ? registered.Select(h => h.Invoke).ToList() : new List<Action<object>>();
        foreach (var handler in handlers)
            handler(evt);
    }
}
