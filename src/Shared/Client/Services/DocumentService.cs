/*
 * Document calls on the hub; each one forwards its arguments to the server method named by the
 * string.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class DocumentService(BaseApiHubClient hub) : IDocumentService
{
    public Task<List<Document>> GetAllAsync() => hub.InvokeAsync<List<Document>>("Document_GetAll");

    public Task<List<Document>> GetAllOfType(Guid documentTypeId) => hub.InvokeAsync<List<Document>>("Document_GetAllOfType", documentTypeId);

    /// <summary>
    /// The relations array is sent unchanged to the server method.
    /// </summary>
    public Task<Document?> FindByBarcodeAsync(string barcode, string[] relations) => hub.InvokeAsync<Document?>("Document_FindByBarcode", barcode, relations);

    public Task SaveRMAsync(Document document) => hub.InvokeAsync<object?>("Document_SaveRM", document);
}
