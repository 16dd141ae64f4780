/*
 * Renders one document line as a card: the product name with an edit-icon button, the line
 * quantity against the ordered quantity, and one row per allocation showing its quantity, optional
 * lot code and optional destination handling unit label. Each allocation row carries three buttons
 * whose handlers change that allocation or the line's allocation list: top up by the line's
 * remaining quantity, add an amount chosen in a quantity dialog, or remove the allocation. The
 * card is built by hand in BuildRenderTree, and the handlers rely on the component re-rendering
 * after each click to show the new figures.
 */
using Shared.Client.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Server.Client.Dialogs;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Server.Client.Components;

public class DocumentLineComponent : ComponentBase
{
    [Parameter]
    public DocumentLineModel DocumentLine { get; set; }

    [Parameter]
    public bool IsSelected { get; set; }

    /// <summary>
    /// Any attributes the parent passes that match no parameter land here and are spread onto the
    /// card before the fixed Class, id and Style, so the fixed values win on a name clash.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> AdditionalAttributes { get; set; } = new Dictionary<string, object>();

    [Inject]
    private IDialogService DialogService { get; set; }

    /// <summary>
    /// Line-level gap between ordered and entered quantity, recomputed on every read; e.g. ordered
    /// 10 and quantity 7 give 3, while quantity 12 gives -2.
    /// </summary>
    private double RemainingQuantity => DocumentLine.OrderedQuantity - DocumentLine.Quantity;
    /// <summary>
    /// Green only on an exact match, so both short (7/10) and over (12/10) lines show red.
    /// </summary>
    private string QuantityColor
    {
        get
        {
            if (DocumentLine.Quantity == DocumentLine.OrderedQuantity)
            {
                return Colors.Green.Darken1;
            }
            return Colors.Red.Darken1;
        }
    }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can pair frames between renders; inside
    /// the allocation loop the same numbers repeat for every row.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddComponentParameter(2, "Class", "mb-1");
        builder.AddComponentParameter(3, "id", DocumentLine.Id.Value);
        builder.AddComponentParameter(4, "Style", IsSelected ? "outline: 3px solid gray" : "");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCardContent>(6);
            cardBuilder.AddComponentParameter(7, "Style", "padding: 5px");
            cardBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(9, "div");
                contentBuilder.AddAttribute(10, "class", "d-flex align-center justify-space-between");
                contentBuilder.OpenElement(11, "p");
                contentBuilder.AddAttribute(12, "class", "m-0");
                contentBuilder.AddContent(13, DocumentLine.Product?.Name);
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(14, " ");
                contentBuilder.OpenComponent<MudButton>(15);
                contentBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(editBuilder =>
                {
                    editBuilder.AddMarkupContent(17, "<i class=\"fa-sharp fa-light fa-pen-to-square\"></i>");
                }));
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(18, " ");

                contentBuilder.OpenElement(19, "p");
                contentBuilder.AddAttribute(20, "class", "m-0");
                contentBuilder.OpenElement(21, "span");
                contentBuilder.AddAttribute(22, "style", "color: " + QuantityColor);
                contentBuilder.AddContent(23, DocumentLine.Quantity);
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(24, " ");
                contentBuilder.AddMarkupContent(25, "<span> / </span> ");
                contentBuilder.OpenElement(26, "span");
                contentBuilder.AddContent(27, DocumentLine.OrderedQuantity);
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(28, " ");

                contentBuilder.OpenElement(29, "div");
                contentBuilder.AddAttribute(30, "class", "ml-1 mt-2");
                // A null allocation collection renders an empty container instead of throwing. The
                // foreach variable is fresh on each pass, so each row's button lambdas bind to
                // their own allocation.
                foreach (var documentLineAllocation in DocumentLine.DocumentLineAllocations ?? new ObservableCollection<DocumentLineAllocationModel>())
                {
                    contentBuilder.OpenElement(31, "div");
                    contentBuilder.AddAttribute(32, "class", "d-flex justify-space-between align-center mt-1");
                    contentBuilder.OpenElement(33, "div");
                    contentBuilder.AddContent(34, documentLineAllocation.Quantity);
                    contentBuilder.AddMarkupContent(35, " - ");
                    if (documentLineAllocation.Lot is not null)
                    {
                        contentBuilder.OpenElement(36, "span");
                        contentBuilder.AddMarkupContent(37, "<i class=\"fa-sharp fa-light fa-barcode mr-1\"></i> ");
                        contentBuilder.AddContent(38, documentLineAllocation.Lot.Code);
                        contentBuilder.CloseElement();
                    }
                    if (documentLineAllocation.DestinationHandlingUnit is not null)
                    {
                        contentBuilder.OpenElement(39, "span");
                        contentBuilder.AddMarkupContent(40, " | <i class=\"fa-sharp fa-light fa-pallet-boxes\"></i> ");
                        contentBuilder.AddContent(41, documentLineAllocation.DestinationHandlingUnit.LabelCode);
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(42, " ");

                    contentBuilder.OpenElement(43, "div");
                    contentBuilder.OpenComponent<MudButton>(44);
                    // Every row shares the same line-level remaining quantity, so all top-up
                    // buttons are disabled together once ordered equals entered quantity.
                    contentBuilder.AddComponentParameter(45, "Disabled", RemainingQuantity == 0d);
                    contentBuilder.AddComponentParameter(46, "Variant", Variant.Outlined);
                    contentBuilder.AddComponentParameter(47, "Size", Size.Small);
                    contentBuilder.AddComponentParameter(48, "Class", "p-1 ml-1");
                    // An EventCallback bound to this component triggers a re-render after the
                    // handler returns, which refreshes the quantity, colour and remaining label.
                    contentBuilder.AddComponentParameter(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) =>
                    {
                        AddRemainingQuantity(documentLineAllocation);
                    }));
                    contentBuilder.AddAttribute(50, "ChildContent", (RenderFragment)(remainingBuilder =>
                    {
                        // Positive and zero values get an explicit plus sign, negatives a minus: 3
                        // shows +3, 0 shows +0, -2 shows -2. The label uses the value from render
                        // time, while the click reads it again.
                        remainingBuilder.AddContent(51, string.Format("{0:+0;-0;+0}", RemainingQuantity));
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(52, " ");

                    contentBuilder.OpenComponent<MudButton>(53);
                    contentBuilder.AddComponentParameter(54, "Variant", Variant.Outlined);
                    contentBuilder.AddComponentParameter(55, "Size", Size.Small);
                    contentBuilder.AddComponentParameter(56, "Class", "p-1 ml-1");
                    // The handler's task is awaited by the callback, so the re-render waits for
                    // the dialog to close.
                    contentBuilder.AddComponentParameter(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => AddCustomQuantity(documentLineAllocation)));
                    contentBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(customBuilder =>
                    {
                        customBuilder.AddContent(59, "+ x");
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(60, " ");

                    contentBuilder.OpenComponent<MudButton>(61);
                    contentBuilder.AddComponentParameter(62, "Variant", Variant.Outlined);
                    contentBuilder.AddComponentParameter(63, "Size", Size.Small);
                    contentBuilder.AddComponentParameter(64, "Class", "p-2 ml-3");
                    contentBuilder.AddComponentParameter(65, "Color", Color.Error);
                    contentBuilder.AddComponentParameter(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) =>
                    {
                        DeleteDocumentLineAllocation(documentLineAllocation);
                    }));
                    contentBuilder.AddAttribute(67, "ChildContent", (RenderFragment)(deleteBuilder =>
                    {
                        deleteBuilder.AddMarkupContent(68, "<i class=\"fa-sharp fa-light fa-trash\"></i>");
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                }
                contentBuilder.CloseElement();
            }));
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected void AddRemainingQuantity(DocumentLineAllocationModel documentLineAllocation)
    {
        documentLineAllocation.Quantity += RemainingQuantity;
    }

    /// <summary>
    /// Opens the quantity dialog at the top centre with a starting value of 1 and no title, then
    /// waits for it to close before touching the allocation.
    /// </summary>
    protected async Task AddCustomQuantity(DocumentLineAllocationModel documentLineAllocation)
    {
        DialogOptions dialogOptions = new DialogOptions() { Position = DialogPosition.TopCenter };
        var parameter = new DialogParameters<QuantityDialog>
        {
            { x => x.Quantity, 1 },
        };
        var dialog = await DialogService.ShowAsync<QuantityDialog>(null, parameter, dialogOptions);
        var result = await dialog.Result;

        // Only a double result is added; a missing result, missing data or any non-double data
        // leaves the allocation unchanged, and a negative value lowers its quantity.
        if (result is not null && result.Data is not null && result.Data is double quantity)
        {
            documentLineAllocation.Quantity += quantity;
        }
    }

    /// <summary>
    /// Only reachable from a rendered row, so the allocation collection is non-null here.
    /// StateHasChanged queues a render so the removed row disappears.
    /// </summary>
    protected void DeleteDocumentLineAllocation(DocumentLineAllocationModel documentLineAllocation)
    {
        DocumentLine.DocumentLineAllocations.Remove(documentLineAllocation);
        StateHasChanged();
    }
}
