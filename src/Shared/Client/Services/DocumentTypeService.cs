/*
 * Fetches all document types from the hub through one named server method.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class DocumentTypeService(BaseApiHubClient hub) : IDocumentTypeService
{
    public Task<List<DocumentType>> GetAllAsync() => hub.InvokeAsync<List<DocumentType>>("DocumentType_GetAll");
}
