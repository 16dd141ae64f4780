/*
 * A product with a name, an optional reference, a unit of measure and a product type, each given
 * as an id and an object.
 */
namespace Shared.Data.Entities;

public class Product
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Reference { get; set; }
    public Guid? UOMId { get; set; }
    public UOM? UOM { get; set; }
    public Guid? ProductTypeId { get; set; }
    public ProductType? ProductType { get; set; }
}
