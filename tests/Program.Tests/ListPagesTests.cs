/*
 * bUnit tests of the home, transport and document list pages rendered inside MainLayout against
 * the test server's data. They check which documents each page links to, and that the Documents
 * page reloads both on an entity change event and when its DocType route value changes.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Server.Client.Pages;
using Shared.Data.Entities;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Xunit;

namespace Terminal.Tests;

public class ListPagesTests : TerminalTestContext
{
    [Fact]
    public void HomeBadgeCountsTheTransportDocumentsInTransit()
    {
        var cut = RenderPage<Home>();

        cut.WaitForAssertion(() => Assert.Contains("Recebimentos de Transporte", cut.Markup), Timeout);
        // The badge shows 2, matching the two in-transit transport documents GT0001 and GT0002
        // that the Transport page lists.
        Assert.Equal("2", cut.Find(".mud-badge").TextContent.Trim());
        Assert.Equal("Transport", cut.Find("a").GetAttribute("href"));
    }

    [Fact]
    public void TransportListsTheTransportDocumentsInTransitOnly()
    {
        var cut = RenderPage<Transport>();

        cut.WaitForAssertion(() => Assert.Equal(
            new[] { "Documents/GT/GT0001", "Documents/GT/GT0002" },
            cut.FindAll("a[href^='Documents/']").Select(a => a.GetAttribute("href"))), Timeout);
    }

    [Fact]
    public async Task DocumentsListsTheOpenDocumentsOfTheTypeAndReloadsWhenAProductChanges()
    {
        // The list starts with the open RM documents RM0001 and RM0002.
        var cut = RenderPage<Documents>(("DocType", "RM"));
        cut.WaitForAssertion(() => Assert.Equal(
            new[] { "Documents/RM/RM0001", "Documents/RM/RM0002" },
            cut.FindAll("a[href^='Documents/']").Select(a => a.GetAttribute("href"))), Timeout);

        var documentService = Services.GetRequiredService<IDocumentService>();
        var document = (await documentService.FindByBarcodeAsync("RM0002", []))!;
        document.DocumentStatusId = (await Services.GetRequiredService<IDocumentStatusService>().GetAllAsync()).First(ds => ds.Code == "finished").Id;
        await documentService.SaveRMAsync(document);
        // After RM0002 is saved as finished, a Product change is published by hand with a random
        // id, which triggers the reload that drops RM0002 from the list.
        Services.GetRequiredService<IEntityEventStore>().Publish(new EntityChangedEvent<Product>(Guid.NewGuid()));

        cut.WaitForAssertion(() => Assert.Equal(
            new[] { "Documents/RM/RM0001" },
            cut.FindAll("a[href^='Documents/']").Select(a => a.GetAttribute("href"))), Timeout);
    }

    [Fact]
    public void DocumentsLoadsTheNewTypeWhenTheRouteChangesOnTheSamePage()
    {
        var cut = RenderPage<Documents>(("DocType", "RM"));
        cut.WaitForAssertion(() => Assert.Contains("Documents/RM/RM0001", cut.Markup), Timeout);

        // Re-rendering with the same page type and a new DocType keeps the Documents instance and
        // only updates its parameters, so the page must reload on the parameter change.
        cut.Render(layout => layout.Add(l => l.Body, Page<Documents>(("DocType", "GT"))));

        cut.WaitForAssertion(() => Assert.Equal(
            new[] { "Documents/GT/GT0003" },
            cut.FindAll("a[href^='Documents/']").Select(a => a.GetAttribute("href"))), Timeout);
        // The title changes along with the list.
        Assert.Contains("Guias de Transporte", cut.Markup);
    }
}
