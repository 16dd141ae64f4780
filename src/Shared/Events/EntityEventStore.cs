using Shared.Events.Interfaces;

namespace Shared.Events;

public class EntityEventStore : IEntityEventStore
{
    private readonly Dictionary<Type, List<Action<object>>> _handlers = new();

    public void RegisterHandler<TEvent>(Action<TEvent> handler)
    {
        lock (_handlers)
        {
            if (!_handlers.TryGetValue(typeof(TEvent), out var handlers))
                _handlers[typeof(TEvent)] = handlers = new List<Action<object>>();
            handlers.Add(evt => handler((TEvent)evt));
        }
    }

    public void Publish(object evt)
    {
        List<Action<object>> handlers;
        lock (_handlers)
            handlers = _handlers.TryGetValue(evt.GetType(), out var registered) ? registered.ToList() : new List<Action<object>>();
        foreach (var handler in handlers)
            handler(evt);
    }
}
