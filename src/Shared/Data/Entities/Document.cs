/*
 * Document record exchanged with the hub. It carries a barcode, type, status, supplier,
 * destination location and series, each as an id with an optional loaded object, plus its lines.
 */
namespace Shared.Data.Entities;

public class Document
{
    public Guid? Id { get; set; }
    public string Barcode { get; set; } = string.Empty;
    public Guid? DocumentTypeId { get; set; }
    public string? DocumentTypeCode { get; set; }
    public Guid? DocumentStatusId { get; set; }
    public DocumentStatus? DocumentStatus { get; set; }
    public Guid? SupplierId { get; set; }
    public Supplier? Supplier { get; set; }
    public Guid? DestinationLocationId { get; set; }
    public Location? DestinationLocation { get; set; }
    public Guid? SeriesId { get; set; }
    public List<DocumentLine>? DocumentLines { get; set; }
}
