/*
 * A supplier with an id and a name that defaults to empty.
 */
namespace Shared.Data.Entities;

public class Supplier
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
