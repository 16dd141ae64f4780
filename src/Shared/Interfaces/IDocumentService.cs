/*
 * Document operations: list all, list by type, find by barcode with relations, and save.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IDocumentService
{
    Task<List<Document>> GetAllAsync();
    Task<List<Document>> GetAllOfType(Guid documentTypeId);
    Task<Document?> FindByBarcodeAsync(string barcode, string[] relations);
    Task SaveRMAsync(Document document);
}
