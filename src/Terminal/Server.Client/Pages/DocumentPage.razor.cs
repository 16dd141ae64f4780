/*
 * Loads the document whose barcode is in the route, and turns scanned codes into quantities on
 * that document's lines before saving it back. Scanned text arrives from two places: the layout
 * service's text-input event and the barcode field when Enter is pressed. Both go through
 * ProcessBarcode. That method either reads the text as GS1 data, selects a line by product code,
 * or adds a lot quantity to the selected line. The state that the scan, pack and save steps share
 * lives in document, the editable documentLines models, selectedLine and HandlingUnits.
 * OnInitializedAsync must finish its lookups and the document load before scans have any effect,
 * because ProcessBarcode returns false while document is null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Components;
using Server.Client.Dialogs;
using Server.Client.Lib;
using Server.Client.Services;
using Shared.Client.Models;
using Shared.Data.Entities;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using System.Collections.ObjectModel;
using System.Text;

namespace Server.Client.Pages
{
    public partial class DocumentPage
    {

        [Inject]
        LayoutService layoutService { get; set; }

        [Inject]
        GS1Encoder gs1Encoder { get; set; }

        [Inject]
        ISnackbar Snackbar { get; set; }

        [Inject]
        IProductService ProductService { get; set; }

        [Inject]
        ILotTypeService LotTypeService { get; set; }

        [Inject]
        IHandlingUnitTypeService HandlingUnitTypeService { get; set; }

        [Inject]
        IHandlingUnitService HandlingUnitService { get; set; }

        [Inject]
        IDocumentTypeService DocumentTypeService { get; set; }

        [Inject]
        IDocumentStatusService DocumentStatusService { get; set; }

        [Inject]
        IEntityEventStore EntityEventStore { get; set; }

        [Inject]
        IDocumentService DocumentService { get; set; }

        [Inject]
        IDialogService DialogService { get; set; }

        [Inject]
        IJSRuntime JSRuntime { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The cascading callback is invoked without a null check in OnInitializedAsync, so an
        /// ancestor must supply it.
        /// </summary>
        [CascadingParameter(Name = "ChangeLoaderVisibility")]
        public Action<bool> ChangeLoaderVisibility { get; set; }

        bool isSettingsOpen;

        bool isLoading;

        /// <summary>
        /// This is where Save navigates after success; for example, DocType "X" gives
        /// "/Documents/X".
        /// </summary>
        private string PreviousUrl => "/Documents/" + DocType;

        protected async Task RequestFullscreen()
        {
            await JSRuntime.InvokeVoidAsync("requestFullScreen");
        }

        private string Title => Barcode;

        private int LineCount => document?.DocumentLines?.Count() ?? 0;

        private bool DocIsNull => document == null;

        /// <summary>
        /// The prompt follows selectedLine: with no line chosen the next scan should be a product
        /// code, otherwise a lot code for that line.
        /// </summary>
        private string OperationDescription => selectedLine == null ? "Leia Código do Produto" :  "Leia Lote do Produto";

        [Parameter]
        public string DocType { get; set; } = string.Empty;

        [Parameter]
        public string Barcode { get; set; } = string.Empty;

        string barcodeText = string.Empty;

        /// <summary>
        /// Stays null when FindByBarcodeAsync finds nothing, in which case ProcessBarcode returns
        /// false and Save returns without doing anything.
        /// </summary>
        Document? document;

        /// <summary>
        /// Scans and packing edit these models, not document.DocumentLines; Save converts them back
        /// and replaces the document's lines with them.
        /// </summary>
        List<DocumentLineModel> documentLines = new List<DocumentLineModel>();

        /// <summary>
        /// Lot scans and quantity dialogs apply to this line; it is set by clicking a line, by
        /// scanning a product code, or by a GS1 scan.
        /// </summary>
        DocumentLineModel? selectedLine;

        DocumentStatus? closedDocumentStatus;

        List<LotType> LotTypes = new List<LotType>();

        /// <summary>
        /// Resolved once at start-up; every pallet that PackLines creates takes its Id.
        /// </summary>
        HandlingUnitType _palletHandlingUnitType;
        /// <summary>
        /// Holds the handling units already referenced by allocations plus any that PackLines
        /// creates; PackLines numbers new pallets from their highest Counter.
        /// </summary>
        List<HandlingUnit> HandlingUnits = new List<HandlingUnit>();

        /// <summary>
        /// First throws if no status has code "finished" or no handling unit type is a pallet, so
        /// start-up fails rather than later scans. The handler is attached before LoadDocument, but
        /// an early scan is still ignored because document is null until the load completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            ChangeLoaderVisibility(true);
            await gs1Encoder.Init();
            List<DocumentStatus> statuses = await DocumentStatusService.GetAllAsync();
            closedDocumentStatus = statuses.First(ds => ds.Code == "finished");

            List<HandlingUnitType> handlingUnitTypes = await HandlingUnitTypeService.GetAllAsync();
            _palletHandlingUnitType = handlingUnitTypes.First(hut => hut.Code == HandlingUnitType.Pallet);

            LotTypes = await LotTypeService.GetAllAsync();
            layoutService.OnTextInputAction += OnTextInput;
            await LoadDocument();
            isLoading = false;
            ChangeLoaderVisibility(false);
        }

        /// <summary>
        /// async void means the caller cannot await this or see its exceptions, and the bool from
        /// ProcessBarcode is discarded here.
        /// </summary>
        private async void OnTextInput(string text) => await ProcessBarcode(text);

        /// <summary>
        /// Removes the handler attached in OnInitializedAsync, so the layout service stops calling
        /// into this page.
        /// </summary>
        public void Dispose() => layoutService.OnTextInputAction -= OnTextInput;

        protected async Task LoadDocument()
        {
            // The nested paths load each allocation's lot, product, UOM and destination handling
            // unit, which lot matching, packing and the handling-unit id collection below read.
            string[] loadRelations = new string[]
            {
                nameof(Document.DocumentLines),
                nameof(Document.Supplier),
                nameof(Document.DestinationLocation),
                $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
                $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
                $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
                $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
                $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
                $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
                $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}"
            };

            

            document = await DocumentService.FindByBarcodeAsync(Barcode, loadRelations);
            Console.WriteLine($"Barcode: {Barcode}, doc is null: {document == null}");

            // Lines with LineType "section" are dropped here, so they can never be selected or
            // packed, and they are absent from the list that Save writes back.
            documentLines = document?.DocumentLines
                ?.Where(dl => dl.LineType != "section")
                .Select(dl => new DocumentLineModel(dl))
                .ToList()
                ?? new List<DocumentLineModel>();

            // Gathers the destination handling unit ids of existing allocations so that PackLines
            // continues the existing pallet numbering; an id shared by several allocations appears
            // once per allocation.
            List<Guid> handlingUnitsIds = documentLines.SelectMany(dl => dl.DocumentLineAllocations ?? new ObservableCollection<DocumentLineAllocationModel>())
                .Where(dla => dla.DestinationHandlingUnitId != null)
                .Select(dla => dla.DestinationHandlingUnitId.Value)
                .ToList();

            HandlingUnits = await HandlingUnitService.GetByIdsAsync(handlingUnitsIds);
            StateHasChanged();
        }

        public void PackLines()
        {
            // Only allocations without a destination handling unit are packed; allocations already
            // on a pallet keep it.
            List<DocumentLineAllocationModel> allocationsToUpdate = documentLines.SelectMany(dl => dl.DocumentLineAllocations)
                .Where(dla => dla.DestinationHandlingUnit == null)
                .ToList();
            
            if(allocationsToUpdate.Count() == 0)
            {
                Snackbar.Add("Não existem produtos para paletizar", Severity.Error, config =>
                {
                    config.SnackbarVariant = Variant.Filled;
                });
                return;
            }

            // The cast to int? makes Max return null on an empty list instead of throwing, so the
            // first pallet gets counter 1; for example, counters 3 and 7 give 8 and label
            // "PAL0008".
            var maxCounter = (HandlingUnits
                .Select(hu => (int?)hu.Counter)
                .Max() ?? 0) + 1;

            HandlingUnit newHandlingUnit = new HandlingUnit
            {
                HandlingUnitTypeId = _palletHandlingUnitType.Id,
                Counter = maxCounter,
                LabelCode = "PAL" + maxCounter.ToString("D4")
            };

            // The new pallet goes into HandlingUnits so that a second PackLines call numbers after
            // it; the allocations point at it through DestinationHandlingUnit.
            HandlingUnits.Add(newHandlingUnit);

            foreach (var allocation in allocationsToUpdate)
            {
                allocation.DestinationHandlingUnit = newHandlingUnit;
            }
        }

        void HandleLineClick(DocumentLineModel documentLine)
        {
            SelectDocumentLine(documentLine);
        }

        /// <summary>
        /// Reselecting the current line returns early and skips the rerender.
        /// </summary>
        void SelectDocumentLine(DocumentLineModel documentLine)
        {
            if (selectedLine == documentLine)
                return;

            selectedLine = documentLine;
            StateHasChanged();
        }

        /// <summary>
        /// Both Code and Key are checked for Enter. The text is copied before CloseSettings
        /// rerenders, and the field is cleared only when processing succeeds, so a rejected code
        /// stays visible.
        /// </summary>
        private async void HandleBarcodeKeyUp(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Key == "Enter")
            {
                string text = barcodeText;
                // close settings
                CloseSettings();
                if (await ProcessBarcode(text))
                {
                    barcodeText = "";
                }
            }
        }

        protected void OpenSettings()
        {
            isSettingsOpen = true;
            StateHasChanged();
        }

        protected void CloseSettings()
        {
            isSettingsOpen = false;
            StateHasChanged();
        }

        /// <summary>
        /// Each entry is split on spaces into "(AI)" and its first value word; for example, "(02)
        /// 123" gives key "02" and value "123". A later duplicate AI overwrites an earlier one.
        /// Without AI 02 the method returns false with no message; AI 37 sets the count (default 0)
        /// and AI 10 sets the vendor lot.
        /// </summary>
        protected async Task<bool> ProcessGS1(string[] hri)
        {
            // convert hri into dictionary
            Dictionary<string, string> codes = new Dictionary<string, string>();

            foreach (var line in hri)
            {
                var components = line.Split(' ');
                var key = components[0].Trim(new char[] { '(', ')' });
                var value = components[1];
                codes[key] = value;
            }

            if (!(codes.TryGetValue("02", out string gtin) && gtin != null))
                return false;

            // SupplierId.Value requires the document to have a supplier, because the GTIN is
            // looked up per supplier.
            var productByGtin = await ProductService.FindBySupplierGTINAsync(document.SupplierId.Value, gtin);

            if (productByGtin == null)
            {
                Snackbar.Add("Codigo não encontrado", Severity.Error, config =>
                {
                    config.SnackbarVariant = Variant.Filled;
                });
                await JSRuntime.InvokeVoidAsync("playAudio", "audio/training-program-incorrect2-88735.mp3");
                return false;
            }

            double lineQuantity = 0;
            if (codes.TryGetValue("37", out string quantity))
                if (quantity != null && double.TryParse(quantity, out var q))
                    lineQuantity = q;

            string acceptedVendorLot = "";
            if (codes.TryGetValue("10", out string vendorLot))
                if (vendorLot is not null)
                    acceptedVendorLot = vendorLot;


            // Only the first line with this product receives GS1 scans, even when several lines
            // share it.
            var documentLine = documentLines.FirstOrDefault(dl => dl.ProductId == productByGtin.Id);

            if (documentLine == null)
            {
                Snackbar.Add("Produto inválido para este documento", Severity.Error, config =>
                {
                    config.SnackbarVariant = Variant.Filled;
                });
                return false;
            }

            // LoadProduct appends a new allocation with the scanned count and lot, updates the
            // line total, and makes this line the selected one.
            await LoadProduct(documentLine, productByGtin.Id.Value, lineQuantity, acceptedVendorLot);
            await JSRuntime.InvokeVoidAsync("playAudio", "audio/ping-82822.mp3");

            StateHasChanged();

            return true;
        }

        /// <summary>
        /// Tries each reading of the text in order and stops at the first match: GS1 data, the
        /// supplier's reference, the plain product reference, and finally a lot code for
        /// selectedLine. It returns true when the scan was applied.
        /// </summary>
        protected async Task<bool> ProcessBarcode(string barcodeText)
        {
            Console.WriteLine(barcodeText);
            if (document == null)
                return false;

            // A non-empty result means the text decoded as GS1; an empty one falls through to the
            // product and lot lookups.
            var gs1Decode = await gs1Encoder.TryParse(barcodeText);

            if(gs1Decode.Length > 0)
            {
                return await ProcessGS1(gs1Decode);
            }

            var productBySupplierReference = await ProductService.FindBySupplierReferenceAsync(document.SupplierId.Value, barcodeText);

            if(productBySupplierReference is not null)
            {
                // Scanning the product of the line that is already selected counts as success and
                // changes nothing.
                if (selectedLine is not null)
                {
                    if (selectedLine.ProductId == productBySupplierReference.Id)
                        return true;
                }

                var productDocLine = documentLines.FirstOrDefault(dl => dl.ProductId == productBySupplierReference.Id);

                if (productDocLine == null)
                {
                    Snackbar.Add("Produto inválido para este documento", Severity.Error, config =>
                    {
                        config.SnackbarVariant = Variant.Filled;
                    });
                    return false;
                }

                selectedLine = productDocLine;
                StateHasChanged();
                return true;
            }

            var productByReference = await ProductService.FindByReferenceAsync(barcodeText);

            if(productByReference is not null)
            {
                if(selectedLine is not null)
                {
                    if(selectedLine.ProductId == productByReference.Id)
                        return true;
                }

                var docLine = documentLines.FirstOrDefault(dl => dl.ProductId == productByReference.Id);
                if(docLine == null)
                {
                    Snackbar.Add("Produto inválido para este documento", Severity.Error, config =>
                    {
                        config.SnackbarVariant = Variant.Filled;
                    });
                    return false;
                }

                selectedLine = docLine;
                StateHasChanged();
                return true;
            }

            // Past this point the text matched no product, so it is read as a lot code, which
            // needs a selected line.
            if(selectedLine == null)
            {
                Snackbar.Add("Codigo não encontrado", Severity.Error, config =>
                {
                    config.SnackbarVariant = Variant.Filled;
                });
                await JSRuntime.InvokeVoidAsync("playAudio", "audio/training-program-incorrect2-88735.mp3");
                return false;
            }

            // First throws if no lot type has code "purchased".
            var purchasedLotType = LotTypes.First(lt => lt.Code == "purchased");

            // Reuses an unpacked allocation with the same lot code so repeated scans accumulate;
            // once that allocation is on a pallet, the same lot starts a new allocation.
            var relevantDocumentLineAllocation = selectedLine.DocumentLineAllocations?
                .FirstOrDefault(dla => dla.Lot?.Code == barcodeText && dla.DestinationHandlingUnit == null);

            if (relevantDocumentLineAllocation == null)
            {
                // The new allocation starts at quantity 0 and carries a new purchased lot tagged
                // with the document's series; the dialog quantity is added below.
                relevantDocumentLineAllocation = new DocumentLineAllocationModel
                {
                    Product = selectedLine.Product,
                    Quantity = 0,
                    UOM = selectedLine.UOM,
                    Lot = new Lot
                    {
                        Code = barcodeText,
                        LotType = purchasedLotType,
                        SeriesId = document.SeriesId,
                        Product = selectedLine.Product
                    }
                };
                selectedLine.DocumentLineAllocations?.Add(relevantDocumentLineAllocation);
            }

            DialogOptions dialogOptions = new DialogOptions
            {
                Position = DialogPosition.TopCenter,
            };

            // The dialog starts at 1; if it returns no double, for example when closed, 1 is still
            // added.
            var parameters = new DialogParameters<QuantityDialog>();
            parameters.Add(x => x.Quantity, 1);

            var dialog = await DialogService.ShowAsync<QuantityDialog>(null, parameters, dialogOptions);
            var result = await dialog.Result;
            double lineQuantity = 1;
            if(result is not null && result.Data is not null)
            {
                if(result.Data is double d)
                {
                    lineQuantity = d;
                }
            }

            await JSRuntime.InvokeVoidAsync("playAudio", "audio/ping-82822.mp3");

            relevantDocumentLineAllocation.Quantity += lineQuantity;
            // The line quantity is rebuilt from all its allocations; for example, allocations of 2
            // and 5 give 7.
            selectedLine!.Quantity = selectedLine.DocumentLineAllocations.Sum(dla => dla.Quantity);
            StateHasChanged();

            return true;
        }

        /// <summary>
        /// Reloads the product with its UOM and type and assigns it to the line. A lot is created
        /// only for a non-blank vendorLot, otherwise the allocation has no lot.
        /// </summary>
        protected async Task LoadProduct(DocumentLineModel documentLine, Guid productId, double quantity = 0, string vendorLot = "")
        {
            var product = await ProductService.FindByIdAsync(productId, new string[]
            {
                nameof(Product.UOM),
                nameof(Product.ProductType)
            });

            documentLine.Product = product;

            Lot lot = null;

            if (!string.IsNullOrWhiteSpace(vendorLot))
            {
                var purchasedLotType = LotTypes.First(lt => lt.Code == "purchased");

                lot = new Lot
                {
                    Code = vendorLot,
                    LotType = purchasedLotType,
                    Product = product,
                };
            }          


            documentLine.DocumentLineAllocations!.Add(new DocumentLineAllocationModel
            {
                Product = product,
                Quantity = quantity,
                UOM = documentLine.UOM,
                Lot = lot
            });

            // This is the same recomputation as the lot path: the line total equals the sum of its
            // allocation quantities.
            documentLine.Quantity = documentLine.DocumentLineAllocations.Sum(dla => dla.Quantity);

            SelectDocumentLine(documentLine);
        }

        /// <summary>
        /// Asks before closing an unfulfilled document, writes the line models back, saves, and
        /// then navigates away; any exception is reported in a dialog instead.
        /// </summary>
        protected async Task Save()
        {
            try
            {
                if (document == null)
                {
                    return;
                }

                bool close = true;

                // Any line below its ordered quantity triggers the question. Cancel returns null
                // and aborts the save, "Não" saves without closing, and "Sim" saves and closes.
                if (!documentLines.All(line => line.Quantity >= line.OrderedQuantity))
                {
                    var closingChoice = await DialogService.ShowMessageBox("Atenção!", "O documento não foi totalmente satisfeito!\nTem a certeza que quer fechar o documento?", yesText: "Sim",noText: "Não", cancelText: "Cancelar");

                    if (closingChoice == null)
                        return;

                    close = (bool)closingChoice;
                }

                if (close)
                {
                    document.DocumentStatus = closedDocumentStatus;
                    document.DocumentStatusId = closedDocumentStatus.Id;
                }

                // Rebuilds the entity lines from the edited models, which replaces the lines
                // loaded with the document.
                document.DocumentLines = documentLines.Select(dlm => dlm.GetDocumentLine()).ToList();

                await DocumentService.SaveRMAsync(document);

                await DialogService.ShowMessageBox("Successo", "Registo Atualizado!", cancelText: "OK");

                // Navigation happens only after the save and confirmation have completed without
                // throwing.
                NavigationManager.NavigateTo(PreviousUrl, false);
            }
            catch (Exception ex)
            {
                // Walks the InnerException chain and puts each message on its own line, so the
                // dialog shows the root cause as well as the outer error.
                StringBuilder sb = new StringBuilder();

                while(ex != null)
                {
                    sb.AppendLine(ex.Message);
                    ex = ex.InnerException;
                }

                await DialogService.ShowMessageBox("Erro", "Erro: " + sb, cancelText: "OK");
            }
        }
    }
}
