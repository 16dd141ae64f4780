/*
 * A terminal with a name, a type code and label printing settings. Its name is also its display
 * text.
 */
namespace Shared.Data.Entities;

public class Terminal
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? TerminalTypeCode { get; set; }
    public Guid? LabelPrinterTerminalId { get; set; }
    public string? LabelPrinter { get; set; }
    public string? LabelReport { get; set; }

    public override string ToString() => Name;
}
