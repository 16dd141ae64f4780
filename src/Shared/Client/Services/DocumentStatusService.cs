/*
 * Fetches all document statuses from the hub through one named server method.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class DocumentStatusService(BaseApiHubClient hub) : IDocumentStatusService
{
    public Task<List<DocumentStatus>> GetAllAsync() => hub.InvokeAsync<List<DocumentStatus>>("DocumentStatus_GetAll");
}
