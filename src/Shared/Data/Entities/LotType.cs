/*
 * A lot type with an id and a code that defaults to empty.
 */
namespace Shared.Data.Entities;

public class LotType
{
    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
}
