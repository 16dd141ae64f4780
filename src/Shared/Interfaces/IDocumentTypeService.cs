/*
 * Contract for loading the full list of document types asynchronously.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IDocumentTypeService
{
    Task<List<DocumentType>> GetAllAsync();
}
