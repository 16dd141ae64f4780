/*
 * A document type with an id, a code and an optional description.
 */
namespace Shared.Data.Entities;

public class DocumentType
{
    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string? Description { get; set; }
}
