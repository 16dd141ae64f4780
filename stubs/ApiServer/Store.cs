// Stand-in for the central server: its in-memory store, read from data.json.
using System.Text.Json;
using Shared.Data.Entities;

namespace ApiServer;

/// <summary>A product as one supplier sells it: the supplier's GTIN and reference.</summary>
public record SupplierProduct(Guid SupplierId, Guid ProductId, string GTIN, string Reference);

public class Store
{
    public List<DocumentType> DocumentTypes { get; set; } = [];
    public List<DocumentStatus> DocumentStatuses { get; set; } = [];
    public List<LotType> LotTypes { get; set; } = [];
    public List<HandlingUnitType> HandlingUnitTypes { get; set; } = [];
    public List<UOM> UOMs { get; set; } = [];
    public List<ProductType> ProductTypes { get; set; } = [];
    public List<Supplier> Suppliers { get; set; } = [];
    public List<Location> Locations { get; set; } = [];
    public List<Product> Products { get; set; } = [];
    public List<SupplierProduct> SupplierProducts { get; set; } = [];
    public List<Lot> Lots { get; set; } = [];
    public List<HandlingUnit> HandlingUnits { get; set; } = [];
    public List<Terminal> Terminals { get; set; } = [];
    public List<Document> Documents { get; set; } = [];

    public static Store Load(string path) =>
        JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))!;

    public Product? FindProduct(Guid? id)
    {
        var product = Products.Find(p => p.Id == id);
        if (product is not null)
        {
            product.UOM = UOMs.Find(u => u.Id == product.UOMId);
            product.ProductType = ProductTypes.Find(pt => pt.Id == product.ProductTypeId);
        }
        return product;
    }

    public Product? FindSupplierProduct(Func<SupplierProduct, bool> match) =>
        FindProduct(SupplierProducts.FirstOrDefault(match)?.ProductId);

    // fills what a document refers to: its type, status, supplier, location, and its lines' products, UOMs, lots and pallets
    public Document Fill(Document document)
    {
        document.DocumentTypeCode = DocumentTypes.Find(dt => dt.Id == document.DocumentTypeId)?.Code;
        document.DocumentStatus = DocumentStatuses.Find(ds => ds.Id == document.DocumentStatusId);
        document.Supplier = Suppliers.Find(s => s.Id == document.SupplierId);
        document.DestinationLocation = Locations.Find(l => l.Id == document.DestinationLocationId);
        foreach (var line in document.DocumentLines ?? [])
        {
            line.Product = FindProduct(line.ProductId);
            line.UOM = UOMs.Find(u => u.Id == line.UOMId);
            foreach (var allocation in line.DocumentLineAllocations ?? [])
            {
                allocation.Product = FindProduct(allocation.ProductId);
                allocation.UOM = UOMs.Find(u => u.Id == allocation.UOMId);
                allocation.Lot = Lots.Find(l => l.Id == allocation.LotId);
                if (allocation.Lot is not null)
                {
                    allocation.Lot.LotType = LotTypes.Find(lt => lt.Id == allocation.Lot.LotTypeId);
                    allocation.Lot.Product = FindProduct(allocation.Lot.ProductId);
                }
                allocation.DestinationHandlingUnit = HandlingUnits.Find(hu => hu.Id == allocation.DestinationHandlingUnitId);
            }
        }
        return document;
    }

    // stores a received document: its status, its lines' quantities and allocations, with their new lots and pallets
    public void SaveRM(Document document)
    {
        var stored = Documents.First(d => d.Id == document.Id);
        stored.DocumentStatusId = document.DocumentStatusId;
        var newPallets = new Dictionary<string, HandlingUnit>();
        foreach (var line in document.DocumentLines ?? [])
        {
            var storedLine = stored.DocumentLines!.First(l => l.Id == line.Id);
            storedLine.Quantity = line.Quantity;
            storedLine.DocumentLineAllocations = (line.DocumentLineAllocations ?? []).Select(allocation => new DocumentLineAllocation
            {
                Id = allocation.Id ?? Guid.NewGuid(),
                ProductId = allocation.ProductId ?? storedLine.ProductId,
                UOMId = allocation.UOMId ?? storedLine.UOMId,
                Quantity = allocation.Quantity,
                LotId = allocation.Lot is null ? null : allocation.Lot.Id ?? StoreLot(allocation.Lot, storedLine.ProductId),
                DestinationHandlingUnitId = allocation.DestinationHandlingUnit is { Id: null } pallet
                    ? StorePallet(pallet, newPallets)
                    : allocation.DestinationHandlingUnitId
            }).ToList();
        }
    }

    private Guid StoreLot(Lot lot, Guid? productId)
    {
        productId = lot.Product?.Id ?? lot.ProductId ?? productId;
        var stored = Lots.Find(l => l.Code == lot.Code && l.ProductId == productId);
        if (stored is null)
        {
            stored = new Lot { Id = Guid.NewGuid(), Code = lot.Code, LotTypeId = lot.LotType?.Id ?? lot.LotTypeId, SeriesId = lot.SeriesId, ProductId = productId };
            Lots.Add(stored);
        }
        return stored.Id!.Value;
    }

    // a new pallet that several allocations share is stored once
    private Guid StorePallet(HandlingUnit pallet, Dictionary<string, HandlingUnit> newPallets)
    {
        if (!newPallets.TryGetValue(pallet.LabelCode, out var stored))
        {
            stored = new HandlingUnit { Id = Guid.NewGuid(), LabelCode = pallet.LabelCode, Counter = pallet.Counter, HandlingUnitTypeId = pallet.HandlingUnitTypeId };
            HandlingUnits.Add(stored);
            newPallets[pallet.LabelCode] = stored;
        }
        return stored.Id!.Value;
    }
}
