/*
 * A unit of measure with an id and a code that defaults to empty.
 */
namespace Shared.Data.Entities;

public class UOM
{
    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
}
