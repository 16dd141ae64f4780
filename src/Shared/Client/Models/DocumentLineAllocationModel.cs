/*
 * Editable copy of one line allocation that raises a change notice when its quantity is set, and
 * turns back into an entity for saving. The copying constructor fills the backing field directly,
 * so no notice fires while the object is built.
 */
using System.ComponentModel;
using Shared.Data.Entities;

namespace Shared.Client.Models;

public class DocumentLineAllocationModel : INotifyPropertyChanged
{
    private double _quantity;

    public DocumentLineAllocationModel()
    {
    }

    public DocumentLineAllocationModel(DocumentLineAllocation documentLineAllocation)
    {
        Id = documentLineAllocation.Id;
        Product = documentLineAllocation.Product;
        UOM = documentLineAllocation.UOM;
        Lot = documentLineAllocation.Lot;
        DestinationHandlingUnitId = documentLineAllocation.DestinationHandlingUnitId;
        DestinationHandlingUnit = documentLineAllocation.DestinationHandlingUnit;
        _quantity = documentLineAllocation.Quantity;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public Guid? Id { get; set; }
    public Product? Product { get; set; }
    public UOM? UOM { get; set; }
    public Lot? Lot { get; set; }
    public Guid? DestinationHandlingUnitId { get; set; }
    public HandlingUnit? DestinationHandlingUnit { get; set; }

    public double Quantity
    {
        get => _quantity;
        // Notifies on every set, even when the value is unchanged, so a listener such as
        // DocumentLineModel re-sums each time.
        set
        {
            _quantity = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Quantity)));
        }
    }

    /// <summary>
    /// Ids are read from the attached objects. The handling unit falls back to the stored id when
    /// no object is attached: a null DestinationHandlingUnit with stored id X yields X.
    /// </summary>
    public DocumentLineAllocation GetDocumentLineAllocation() => new DocumentLineAllocation
    {
        Id = Id,
        ProductId = Product?.Id,
        Product = Product,
        UOMId = UOM?.Id,
        UOM = UOM,
        LotId = Lot?.Id,
        Lot = Lot,
        DestinationHandlingUnitId = DestinationHandlingUnit?.Id ?? DestinationHandlingUnitId,
        DestinationHandlingUnit = DestinationHandlingUnit,
        Quantity = Quantity
    };
}
