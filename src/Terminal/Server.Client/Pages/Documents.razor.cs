/*
 * Lists the open documents of the document type named in the route and keeps that list current. On
 * every parameter set, the page hides its body behind isLoading. It then looks up the document
 * type whose Code equals DocType and the status coded "open", and fills documents through
 * RefreshDocuments. A product-changed handler registered with the entity event store reruns
 * RefreshDocuments and rerenders, and Dispose removes that handler. BuildRenderTree draws a back
 * link, the type description and one card per document linking to its detail route.
 */
using MudBlazor;
using Shared.Client.Interfaces;
using Shared.Data.Entities;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shared.Events;
namespace Server.Client.Pages;

[Route("/Documents/{DocType}")]
public class Documents : ComponentBase, IDisposable
{
    [Inject] private IEntityEventStore EntityEventStore { get; set; } = default!;
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; } = default!;
    [Inject] private IDocumentStatusService DocumentStatusService { get; set; } = default!;
    [Inject] private IDocumentService DocumentService { get; set; } = default!;

    /// <summary>
    /// While true, BuildRenderTree emits only the page title, so the body never renders against
    /// half-loaded fields.
    /// </summary>
    private bool isLoading = false;
    /// <summary>
    /// Used as the page title; it reads "Loading" until OnParametersSetAsync has set documentType.
    /// </summary>
    private string Title => documentType?.Description ?? "Loading";

    /// <summary>
    /// Route segment from /Documents/{DocType}; it is matched against DocumentType.Code and reused
    /// to build each document's link.
    /// </summary>
    [Parameter] public string DocType { get; set; } = string.Empty;

    private List<Document> documents;
    private DocumentType documentType;
    private DocumentStatus openDocumentStatus;
    [CascadingParameter(Name = "ChangeLoaderVisibility")] public Action<bool> ChangeLoaderVisibility { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Title)));
        builder.CloseComponent();

        // Returning after the title keeps the title visible during loading while skipping every
        // element that reads documentType or documents.
        if (isLoading)
            return;

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "height: 100%; background:black; font-size: 12px");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex flex-column");
        builder.AddAttribute(7, "style", "height: 100%; width: 100%; max-width: 600px; margin: 0 auto; background:white");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "p-1 d-flex");
        builder.AddAttribute(10, "Style", "color: white; background:black");
        builder.OpenElement(11, "div");
        builder.OpenComponent<MudLink>(12);
        builder.AddComponentParameter(13, "Class", "px-4 py-3 d-block mr-2");
        builder.AddComponentParameter(14, "Href", "/");
        builder.AddComponentParameter(15, "Style", "background: #4B5563; color: #E5E7EB !important");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(back =>
            back.AddMarkupContent(17, "<i class=\"fa-sharp fa-light fa-chevron-left\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "style", "margin: auto");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "style", "margin-left: -40px");
        builder.AddContent(23, documentType?.Description);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "<div></div>");
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "relative d-flex flex-column flex-grow-1 px-2");
        builder.AddAttribute(28, "style", "overflow: hidden; color: #E5E7EB; background:#1F2937;");
        builder.OpenComponent<MudGrid>(29);
        builder.AddComponentParameter(30, "Spacing", 4);
        builder.AddComponentParameter(31, "Class", "mt-8");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(grid =>
        {
            // The null fallback covers renders that happen before RefreshDocuments has first
            // assigned the list.
            foreach (var document in documents ?? new List<Document>())
            {
                grid.OpenComponent<MudItem>(33);
                // Cards span the full row at xs and half a row at sm and md, giving two columns on
                // wider screens.
                grid.AddComponentParameter(34, "xs", 12);
                grid.AddComponentParameter(35, "sm", 6);
                grid.AddComponentParameter(36, "md", 6);
                grid.AddAttribute(37, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudLink>(38);
                    item.AddComponentParameter(39, "Underline", Underline.None);
                    // Each iteration's document is its own closure variable, so every card links
                    // to and shows its own barcode.
                    item.AddComponentParameter(40, "Href", GetDocumentLink(DocType, document.Barcode));
                    item.AddAttribute(41, "ChildContent", (RenderFragment)(link =>
                    {
                        link.OpenComponent<MudCard>(42);
                        link.AddComponentParameter(43, "Elevation", 25);
                        link.AddComponentParameter(44, "Class", "rounded-lg");
                        link.AddAttribute(45, "ChildContent", (RenderFragment)(card =>
                        {
                            card.OpenComponent<MudCardContent>(46);
                            card.AddComponentParameter(47, "Class", "d-flex justify-center");
                            card.AddAttribute(48, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenElement(49, "div");
                                content.AddAttribute(50, "class", "d-flex justify-center pr-10");
                                content.OpenComponent<MudText>(51);
                                content.AddComponentParameter(52, "Typo", Typo.h6);
                                content.AddAttribute(53, "ChildContent", (RenderFragment)(text => text.AddContent(54, document.Barcode)));
                                content.CloseComponent();
                                content.CloseElement();
                            }));
                            card.CloseComponent();
                        }));
                        link.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        Console.WriteLine("Documents.OnParametersSet");
    }
    protected override void OnInitialized()
    {
        Console.WriteLine("Documents.OnInitialized");
        EntityEventStore.RegisterHandler<EntityChangedEvent<Product>>(OnProductChanged);
    }
    /// <summary>
    /// Runs on every parameter set, so moving from one DocType to another on this same component
    /// reloads the type, the status and the list. DocType must match a Code among the returned
    /// types and an "open" status must exist, because First throws InvalidOperationException when
    /// nothing matches. The loader and isLoading are reset only after all three loads finish.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        isLoading = true;
        ChangeLoaderVisibility(true);

        var documentTypes = await DocumentTypeService.GetAllAsync();
        documentType = documentTypes.First(dt => dt.Code == DocType);

        var documentStatuses = await DocumentStatusService.GetAllAsync();
        openDocumentStatus = documentStatuses.First(ds => ds.Code == "open");

        await RefreshDocuments();

        isLoading = false;
        ChangeLoaderVisibility(false);
    }
    /// <summary>
    /// The event may be raised outside the renderer's synchronization context, so InvokeAsync runs
    /// the refresh there. StateHasChanged is needed because the change comes from neither a UI
    /// event nor a parameter update. The Task returned by InvokeAsync is not awaited.
    /// </summary>
    private void OnProductChanged(EntityChangedEvent<Product> evt) => InvokeAsync(async () =>
    {
        await RefreshDocuments();
        StateHasChanged();
    });
    /// <summary>
    /// Unregisters the same instance method that OnInitialized registered, so the store stops
    /// calling into a disposed page.
    /// </summary>
    public void Dispose() => EntityEventStore.UnregisterHandler<EntityChangedEvent<Product>>(OnProductChanged);
    /// <summary>
    /// Returns a path without a leading slash, which resolves against the app's base URI; DocType
    /// "GR" and barcode "123" yield "Documents/GR/123".
    /// </summary>
    private string GetDocumentLink(string docType, string barcode)
    {
        return $"Documents/{docType}/{barcode}";
    }
    /// <summary>
    /// Needs documentType and openDocumentStatus already set by OnParametersSetAsync. It fetches
    /// every document of the type, keeps those whose status id equals the open status id, and
    /// replaces the list.
    /// </summary>
    protected async Task RefreshDocuments()
    {
        var docs = await DocumentService.GetAllOfType((Guid)documentType.Id);
        documents = docs.Where(d => d.DocumentStatusId == openDocumentStatus.Id).ToList();
    }
}
