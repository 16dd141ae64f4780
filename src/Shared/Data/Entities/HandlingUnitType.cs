/*
 * A handling unit type: optional id and a code, such as the pallet constant.
 */
namespace Shared.Data.Entities;

public class HandlingUnitType
{
    public const string Pallet = "pallet";

    public Guid? Id { get; set; }
    public string Code { get; set; } = string.Empty;
}
