// Stand-in for the central server: the hub methods that the terminal calls (label printing is not served).
using Microsoft.AspNetCore.SignalR;
using Shared.Data.Entities;
using Shared.Data.Messages;

namespace ApiServer;

public class ApiHub(Store store) : Hub
{
    private T Read<T>(Func<Store, T> query)
    {
        lock (store)
            return query(store);
    }

    public List<DocumentType> DocumentType_GetAll() => Read(s => s.DocumentTypes.ToList());

    public List<DocumentStatus> DocumentStatus_GetAll() => Read(s => s.DocumentStatuses.ToList());

    public List<LotType> LotType_GetAll() => Read(s => s.LotTypes.ToList());

    public List<HandlingUnitType> HandlingUnitType_GetAll() => Read(s => s.HandlingUnitTypes.ToList());

    public List<Document> Document_GetAll() => Read(s => s.Documents.Select(s.Fill).ToList());

    public List<Document> Document_GetAllOfType(Guid documentTypeId) =>
        Read(s => s.Documents.Where(d => d.DocumentTypeId == documentTypeId).Select(s.Fill).ToList());

    public Document? Document_FindByBarcode(string barcode, string[] relations) =>
        Read(s => s.Documents.Where(d => d.Barcode == barcode).Select(s.Fill).FirstOrDefault());

    public async Task Document_SaveRM(Document document)
    {
        lock (store)
            store.SaveRM(document);
        await Clients.Others.SendAsync(EntitiesChangedMessage.Method,
            new EntitiesChangedMessage { EntityType = nameof(Document), Ids = [document.Id!.Value] });
    }

    public Product? Product_FindBySupplierGTIN(Guid supplierId, string gtin) =>
        Read(s => s.FindSupplierProduct(sp => sp.SupplierId == supplierId && sp.GTIN == gtin));

    public Product? Product_FindBySupplierReference(Guid supplierId, string reference) =>
        Read(s => s.FindSupplierProduct(sp => sp.SupplierId == supplierId && sp.Reference == reference));

    public Product? Product_FindByReference(string reference) =>
        Read(s => s.FindProduct(s.Products.Find(p => p.Reference == reference)?.Id));

    public Product? Product_FindById(Guid id, string[] relations) => Read(s => s.FindProduct(id));

    public List<HandlingUnit> HandlingUnit_GetByIds(List<Guid> ids) =>
        Read(s => s.HandlingUnits.Where(hu => ids.Contains(hu.Id!.Value)).ToList());

    public Terminal? Terminal_FindById(Guid id) => Read(s => s.Terminals.Find(t => t.Id == id));

    public List<Terminal> Terminal_GetByTerminalTypeCode(string terminalTypeCode) =>
        Read(s => s.Terminals.Where(t => t.TerminalTypeCode == terminalTypeCode).ToList());
}
