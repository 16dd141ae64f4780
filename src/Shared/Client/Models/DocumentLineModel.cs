/*
 * Wraps a document line entity so its allocations can be edited as an observable list while the
 * line quantity follows their sum. The constructor subscribes to each existing allocation and to
 * the list itself. Each list change moves the subscription onto added items and off removed ones.
 * Quantity is recalculated on any allocation or list change. GetDocumentLine writes the edited
 * values back into the wrapped entity and returns that same instance.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Shared.Data.Entities;

namespace Shared.Client.Models;

/// <summary>A document line being received; its quantity follows its allocations.</summary>
public class DocumentLineModel
{
    private readonly DocumentLine _documentLine;

    public DocumentLineModel(DocumentLine documentLine)
    {
        _documentLine = documentLine;
        Product = documentLine.Product;
        UOM = documentLine.UOM;
        // Starts from the stored value. It is replaced by the allocation sum only once an
        // allocation or the list changes.
        Quantity = documentLine.Quantity;
        // A null allocation list becomes an empty collection.
        DocumentLineAllocations = new ObservableCollection<DocumentLineAllocationModel>(
            (documentLine.DocumentLineAllocations ?? new List<DocumentLineAllocation>()).Select(dla => new DocumentLineAllocationModel(dla)));
        foreach (var allocation in DocumentLineAllocations)
            allocation.PropertyChanged += OnAllocationChanged;
        DocumentLineAllocations.CollectionChanged += OnAllocationsChanged;
    }

    public Guid? Id => _documentLine.Id;
    public Guid? ProductId => _documentLine.ProductId;
    public double OrderedQuantity => _documentLine.OrderedQuantity;
    public Product? Product { get; set; }
    public UOM? UOM { get; set; }
    public double Quantity { get; set; }
    public ObservableCollection<DocumentLineAllocationModel> DocumentLineAllocations { get; }

    private void OnAllocationsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (DocumentLineAllocationModel allocation in e.NewItems ?? Array.Empty<object>())
            allocation.PropertyChanged += OnAllocationChanged;
        foreach (DocumentLineAllocationModel allocation in e.OldItems ?? Array.Empty<object>())
            allocation.PropertyChanged -= OnAllocationChanged;
        // Removing an allocation of 3 from allocations of 3 and 2 leaves Quantity at 2.
        UpdateQuantity();
    }

    private void OnAllocationChanged(object? sender, PropertyChangedEventArgs e) => UpdateQuantity();

    private void UpdateQuantity() => Quantity = DocumentLineAllocations.Sum(dla => dla.Quantity);

    public DocumentLine GetDocumentLine()
    {
        _documentLine.Product = Product;
        _documentLine.UOM = UOM;
        _documentLine.Quantity = Quantity;
        // Builds fresh allocation entities from the models on each call, replacing the entity's
        // list.
        _documentLine.DocumentLineAllocations = DocumentLineAllocations.Select(dla => dla.GetDocumentLineAllocation()).ToList();
        return _documentLine;
    }
}
