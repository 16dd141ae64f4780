/*
 * One share of a line's quantity, tied to a product, unit, lot and destination handling unit, each
 * as an id and an optional object.
 */
namespace Shared.Data.Entities;

public class DocumentLineAllocation
{
    public Guid? Id { get; set; }
    public Guid? ProductId { get; set; }
    public Product? Product { get; set; }
    public Guid? UOMId { get; set; }
    public UOM? UOM { get; set; }
    public Guid? LotId { get; set; }
    public Lot? Lot { get; set; }
    public Guid? DestinationHandlingUnitId { get; set; }
    public HandlingUnit? DestinationHandlingUnit { get; set; }
    public double Quantity { get; set; }
}
