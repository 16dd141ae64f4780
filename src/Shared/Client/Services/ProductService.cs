/*
 * Product lookups on the hub: by supplier and GTIN, by supplier and reference, by reference alone,
 * or by id with named relations. Each lookup forwards its arguments to the named server method,
 * and its result may be null.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class ProductService(BaseApiHubClient hub) : IProductService
{
    public Task<Product?> FindBySupplierGTINAsync(Guid supplierId, string gtin) => hub.InvokeAsync<Product?>("Product_FindBySupplierGTIN", supplierId, gtin);

    public Task<Product?> FindBySupplierReferenceAsync(Guid supplierId, string reference) => hub.InvokeAsync<Product?>("Product_FindBySupplierReference", supplierId, reference);

    public Task<Product?> FindByReferenceAsync(string reference) => hub.InvokeAsync<Product?>("Product_FindByReference", reference);

    public Task<Product?> FindByIdAsync(Guid id, string[] relations) => hub.InvokeAsync<Product?>("Product_FindById", id, relations);
}
