/*
 * One line of a document: product and unit, received and ordered quantities, and its allocations,
 * which may be null.
 */
namespace Shared.Data.Entities;

public class DocumentLine
{
    public Guid? Id { get; set; }
    public string? LineType { get; set; }
    public Guid? ProductId { get; set; }
    public Product? Product { get; set; }
    public Guid? UOMId { get; set; }
    public UOM? UOM { get; set; }
    public double Quantity { get; set; }
    public double OrderedQuantity { get; set; }
    public List<DocumentLineAllocation>? DocumentLineAllocations { get; set; }
}
