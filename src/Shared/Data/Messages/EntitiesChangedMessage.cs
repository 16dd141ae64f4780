namespace Shared.Data.Messages;

/// <summary>What the central server pushes when entities of one type change.</summary>
public class EntitiesChangedMessage
{
    public const string Method = "EntitiesChanged";

    public string EntityType { get; set; } = string.Empty;
    public List<Guid> Ids { get; set; } = new();
}
