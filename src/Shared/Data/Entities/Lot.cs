/*
 * A lot with a code, a lot type, a series and its product; each reference is optional.
 */
namespace Shared.Data.Entities;

public class Lot
{
    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public Guid? LotTypeId { get; set; }
    public LotType? LotType { get; set; }
    public Guid? SeriesId { get; set; }
    public Guid? ProductId { get; set; }
    public Product? Product { get; set; }
}
