/*
 * A product type with an id and a code that defaults to empty.
 */
namespace Shared.Data.Entities;

public class ProductType
{
    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
}
