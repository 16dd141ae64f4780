/*
 * Opens one SignalR connection to the hub URL, sends calls through it by server method name, and
 * turns each change notice the server pushes into typed events in the event store. ConnectAsync
 * must run before InvokeAsync or the helper methods, because the connection field stays null until
 * then. Each notice names an entity type, which is looked up next to Document. One list event is
 * published first, then one event per id.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Shared.Data.Entities;
using Shared.Data.Messages;
using Shared.Events;
using Shared.Events.Interfaces;

namespace Shared.Client.Hubs;

/// <summary>The connection to the central server's hub: invokes its methods and publishes the entity changes it pushes.</summary>
public class BaseApiHubClient : IAsyncDisposable
{
    private readonly IEntityEventStore _entityEventStore;
    private HubConnection? _connection;

    public BaseApiHubClient(IEntityEventStore entityEventStore)
    {
        _entityEventStore = entityEventStore;
    }

    public async Task ConnectAsync(string url)
    {
        _connection = new HubConnectionBuilder().WithUrl(url).WithAutomaticReconnect().Build();
        _connection.On<EntitiesChangedMessage>(EntitiesChangedMessage.Method, PublishEntitiesChanged);
        await _connection.StartAsync();
    }

    public Task<T> InvokeAsync<T>(string methodName, params object?[] args) => _connection!.InvokeCoreAsync<T>(methodName, args);

    public Task<bool> Terminal_PrintLabelsAsync(Guid printServerId, Guid documentId, string? printer, string? report, int copies)
        => InvokeAsync<bool>("Terminal_PrintLabels", printServerId, documentId, printer, report, copies);

    public ValueTask DisposeAsync() => _connection?.DisposeAsync() ?? ValueTask.CompletedTask;

    private void PublishEntitiesChanged(EntitiesChangedMessage message)
    {
        // Builds a full type name in the namespace of Document, so "Product" becomes
        // Shared.Data.Entities.Product. A name not found in that assembly and namespace resolves
        // to null, and the notice is dropped.
        var entityType = typeof(Document).Assembly.GetType($"{typeof(Document).Namespace}.{message.EntityType}");
        if (entityType is null)
            return;
        // Closes the generic event over the resolved type at runtime, so subscribers to
        // EntitiesChangedEvent<Product> receive it.
        _entityEventStore.Publish(Activator.CreateInstance(typeof(EntitiesChangedEvent<>).MakeGenericType(entityType), message.Ids)!);
        foreach (var id in message.Ids)
            _entityEventStore.Publish(Activator.CreateInstance(typeof(EntityChangedEvent<>).MakeGenericType(entityType), id)!);
    }
}
