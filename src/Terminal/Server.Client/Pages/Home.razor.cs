/*
 * Renders the root page, whose single card links to the transport page and carries a badge with
 * the number of GT documents in the "in_transit" status. On initialization the page shows the
 * shared loader, loads statuses and document types, and fetches the documents of the GT, RM, EX
 * and OP types to fill its counters. BuildRenderTree draws only numGTs. Until loading finishes,
 * isLoading limits rendering to the page title.
 */
using MudBlazor;
using Shared.Client.API;
using Shared.Client.Interfaces;
using Shared.Data.Entities;
using Shared.Data.Messages;
using Shared.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Server.Client.Pages;

[Route("/")]
public class Home : ComponentBase
{
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IApiClient apiClient { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;


    [Inject] private ITerminalService terminalService { get; set; } = default!;
    [Inject] private IDocumentStatusService DocumentStatusService { get; set; } = default!;
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; } = default!;
    [Inject] private IDocumentService DocumentService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;

    /// <summary>
    /// Supplied by an ancestor component; true shows the shared loading indicator and false hides
    /// it.
    /// </summary>
    [CascadingParameter(Name = "ChangeLoaderVisibility")] public Action<bool> ChangeLoaderVisibility { get; set; }

    /// <summary>
    /// Counters filled by OnInitializedAsync, each holding the number of documents counted for its
    /// type code.
    /// </summary>
    bool isLoading = false;
    int numGTs = 0;
    int numRMs = 0;
    int numEXs = 0;
    int numOPs = 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Home")));
        builder.CloseComponent();

        // The early return leaves only the title on screen while the counters are still being
        // computed.
        if (isLoading)
            return;

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "height: 100%; background:black; font-size: 12px");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex flex-column");
        builder.AddAttribute(7, "style", "height: 100%; width: 100%; max-width: 600px; margin: 0 auto; background:white");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "p-3 d-flex");
        builder.AddAttribute(10, "Style", "color: white; background:black");
        // Static header, added as raw markup in one call instead of being built element by
        // element.
        builder.AddMarkupContent(11, "<div style=\"margin: auto\"><div>Operações Disponíveis</div></div>");
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "relative d-flex flex-column flex-grow-1 px-2");
        builder.AddAttribute(15, "style", "overflow: hidden; color: #E5E7EB; background:#1F2937;");
        builder.OpenComponent<MudGrid>(16);
        builder.AddComponentParameter(17, "Class", "mt-8");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(19);
            // Spans the full row at every breakpoint, so the card stays in a single column.
            grid.AddComponentParameter(20, "xs", 12);
            grid.AddComponentParameter(21, "sm", 12);
            grid.AddComponentParameter(22, "md", 12);
            grid.AddAttribute(23, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudLink>(24);
                item.AddComponentParameter(25, "Underline", Underline.None);
                // Relative href, resolved against the app's base URI and not against the current
                // page path.
                item.AddComponentParameter(26, "Href", "Transport");
                item.AddAttribute(27, "ChildContent", (RenderFragment)(link =>
                {
                    link.OpenComponent<MudCard>(28);
                    link.AddComponentParameter(29, "Elevation", 25);
                    link.AddComponentParameter(30, "Class", "rounded-lg");
                    link.AddAttribute(31, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardContent>(32);
                        card.AddComponentParameter(33, "Class", "d-flex justify-center");
                        card.AddAttribute(34, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudBadge>(35);
                            // The badge number is the value computed during initialization;
                            // nothing on this page refreshes it afterwards.
                            content.AddComponentParameter(36, "Content", numGTs);
                            content.AddComponentParameter(37, "Origin", Origin.CenterRight);
                            content.AddAttribute(38, "ChildContent", (RenderFragment)(badge =>
                            {
                                badge.OpenElement(39, "div");
                                badge.AddAttribute(40, "class", "d-flex justify-center pr-10");
                                badge.OpenComponent<MudText>(41);
                                badge.AddComponentParameter(42, "Typo", Typo.h6);
                                badge.AddAttribute(43, "ChildContent", (RenderFragment)(text => text.AddContent(44, "Recebimentos de Transporte")));
                                badge.CloseComponent();
                                badge.CloseElement();
                            }));
                            content.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    link.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task Teste()
    {
        var terminalId = apiClient.TerminalId;
        var terminal = await terminalService.FindByIdAsync((Guid)terminalId);
        var printServerId = terminal.LabelPrinterTerminalId;
        var printer = terminal.LabelPrinter;
        var report = terminal.LabelReport;

        var documents = await DocumentService.GetAllAsync();
        if (documents.Count() == 0) {
            await DialogService.ShowMessageBox("No documents found", "Não existem Documentos", "OK");
            return;
        }
        var document = documents.FirstOrDefault(d => d.DocumentTypeCode == "GR");
        if (document == null)
        {
            await DialogService.ShowMessageBox("No document found", "GR não encontrado", "OK");
            return;
        }    
        var result = await apiClient.Hub.Terminal_PrintLabelsAsync((Guid)printServerId, (Guid)document.Id, printer, report, 1);
        await DialogService.ShowMessageBox("Result", result.ToString(), "OK");

    }
    protected override void OnParametersSet()
    {
        Console.WriteLine("Home.OnParametersSet");
    }
    protected override void OnInitialized()
    {
        Console.WriteLine("Home.OnInitialized");
    }
    /// <summary>
    /// Runs once per component instance, unlike Documents, which reloads on every parameter set.
    /// The statuses "open" and "in_transit" and the type codes GT, RM, EX and OP must all exist,
    /// because First throws InvalidOperationException when no element matches.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        isLoading = true;
        ChangeLoaderVisibility(true);

        Console.WriteLine("Home.OnInitializedAsync");
        var documentStatuses = await DocumentStatusService.GetAllAsync();
        var openDocumentStatus = documentStatuses.First(ds => ds.Code == "open");
        var inTransitDocumentStatus = documentStatuses.First(ds => ds.Code == "in_transit");

        var documentTypes = await DocumentTypeService.GetAllAsync();

        var gt = documentTypes.First(dt => dt.Code == "GT");           
        // Only the GT count is filtered by status: with 5 GT documents of which 3 are in_transit,
        // numGTs becomes 3.
        var gtDocuments = (await DocumentService.GetAllOfType((Guid)gt.Id)).Where(d => d.DocumentStatusId == inTransitDocumentStatus.Id).ToList();
        numGTs = gtDocuments.Count();

        var rm = documentTypes.First(dt => dt.Code == "RM");
        // The RM, EX and OP counts include every document of the type, whatever its status.
        var rmDocuments = await DocumentService.GetAllOfType((Guid)rm.Id);
        numRMs = rmDocuments.Count();

        var ex = documentTypes.First(dt => dt.Code == "EX");
        var exDocuments = await DocumentService.GetAllOfType((Guid)ex.Id);
        numEXs = exDocuments.Count();

        var op = documentTypes.First(dt => dt.Code == "OP");
        var opDocuments = await DocumentService.GetAllOfType((Guid)op.Id);
        numOPs = opDocuments.Count();

        Console.WriteLine("Home.OnInitializedAsync - Setting IsLoading=false");
        // The loader is hidden and isLoading cleared after all four counts are set. The framework
        // rerenders once this method completes, so the body is drawn with the final numbers.
        ChangeLoaderVisibility(false);
        isLoading = false;
    }
}
