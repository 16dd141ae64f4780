/*
 * Product lookups by supplier GTIN, supplier reference, plain reference, or id with relations.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface IProductService
{
    Task<Product?> FindBySupplierGTINAsync(Guid supplierId, string gtin);
    Task<Product?> FindBySupplierReferenceAsync(Guid supplierId, string reference);
    Task<Product?> FindByReferenceAsync(string reference);
    Task<Product?> FindByIdAsync(Guid id, string[] relations);
}
