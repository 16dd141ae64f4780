/*
 * A document status with an id and a code that defaults to empty.
 */
namespace Shared.Data.Entities;

public class DocumentStatus
{
    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
}
