/*
 * bUnit tests that drive the receipt of RM0001, and once RM0003, on DocumentPage the way a user
 * would. Barcodes go through MainLayout's scanner handler one key at a time, the lot quantity
 * dialog is filled in, and buttons are clicked by their text. Each step waits with
 * WaitForAssertion because the page loads and saves through the test server asynchronously. A
 * line's card is read as whitespace-collapsed text, which the asserts match as "received /
 * ordered" and "quantity - lot | pallet".
 */
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Server.Client.Layout;
using Server.Client.Pages;
using Shared.Interfaces;
using Xunit;

namespace Terminal.Tests;

/// <summary>Receiving RM0001 (Parafuso M8: 10 ordered, SUP-N-001; Porca M8: 5 ordered, SUP-N-002), scanned through MainLayout.</summary>
public class DocumentPageTests : TerminalTestContext
{
    private IRenderedComponent<MainLayout> OpenRM0001()
    {
        var cut = RenderPage<DocumentPage>(("DocType", "RM"), ("Barcode", "RM0001"));
        // Waiting for Porca M8 proves the document and its lines have loaded before any scan is
        // sent.
        cut.WaitForAssertion(() => Assert.Contains("Porca M8", cut.Markup), Timeout);
        return cut;
    }

    // a keyboard-wedge scanner: one key at a time, then Enter
    private static void Scan(IRenderedComponent<MainLayout> cut, string code)
    {
        // Enter is appended after the characters, and each key is awaited on the renderer's
        // dispatcher so the layout gets the keys in order.
        foreach (var key in code.Select(c => c.ToString()).Append("Enter"))
            cut.InvokeAsync(() => cut.Instance.OnScannerKey(key)).Wait();
    }

    private static void ScanLot(IRenderedComponent<MainLayout> cut, string lot, double quantity)
    {
        Scan(cut, lot);
        // The quantity dialog opens only after the lot scan is handled, so the test waits for its
        // input before typing.
        cut.WaitForAssertion(() => cut.Find(".mud-dialog input"), Timeout);
        cut.Find(".mud-dialog input").Input(quantity.ToString());
        Click(cut, ".mud-dialog button", "OK");
        // Waiting until the dialog has closed makes sure the next scan reaches the page and not
        // the dialog.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Timeout);
    }

    /// <summary>
    /// Clicks the last element whose trimmed text equals the given text. If none matches, Last
    /// throws, which lets WaitForAssertion retry until the button appears.
    /// </summary>
    private static void Click(IRenderedComponent<MainLayout> cut, string selector, string text) =>
        cut.InvokeAsync(() => cut.FindAll(selector).Last(b => b.TextContent.Trim() == text).Click()).Wait();

    /// <summary>
    /// Takes the single card containing the product name, which throws on zero or several matches.
    /// Whitespace runs are collapsed to single spaces so that texts like "6 / 10" match however the
    /// markup is spaced.
    /// </summary>
    private static string Line(IRenderedComponent<MainLayout> cut, string product) =>
        Regex.Replace(cut.FindAll(".mud-card").Single(card => card.TextContent.Contains(product)).TextContent, @"\s+", " ");

    [Fact]
    public void SupplierReferenceSelectsItsLine()
    {
        var cut = OpenRM0001();

        Scan(cut, "SUP-N-002");

        // The selected line is the card whose style has an outline, and the prompt below asks for
        // the product's lot next.
        cut.WaitForAssertion(() => Assert.Contains("Porca M8", cut.Find(".mud-card[style*='outline']").TextContent), Timeout);
        Assert.Contains("Leia Lote do Produto", cut.Markup);
    }

    [Fact]
    public void LotScanAddsTheQuantityToThatLotsAllocation()
    {
        var cut = OpenRM0001();
        Scan(cut, "SUP-N-001");

        ScanLot(cut, "L1", 4);
        ScanLot(cut, "L1", 2);

        // 4 and then 2 on the same lot L1 add up to one allocation of 6 out of the 10 ordered.
        cut.WaitForAssertion(() => Assert.Contains("6 / 10", Line(cut, "Parafuso M8")), Timeout);
        Assert.Contains("6 - L1", Line(cut, "Parafuso M8"));
    }

    [Fact]
    public void GS1CodeAddsAnAllocationWithItsCountAndLot()
    {
        // The mocked encoder accepts only this caret-prefixed string, and its human-readable
        // fields give the count (37) 3 and the lot (10) L2.
        GS1.Setup<bool>("trySetDataStr", i => (string?)i.Arguments[0] == "^(02)05601234000023(37)3(10)L2").SetResult(true);
        GS1.Setup<string[]>("getHRI").SetResult(["(02) 05601234000023", "(37) 3", "(10) L2"]);
        var cut = OpenRM0001();

        Scan(cut, "(02)05601234000023(37)3(10)L2");

        // The scan lands on Porca M8 as 3 of the 5 ordered, without a line being selected first.
        cut.WaitForAssertion(() => Assert.Contains("3 / 5", Line(cut, "Porca M8")), Timeout);
        Assert.Contains("3 - L2", Line(cut, "Porca M8"));
    }

    [Fact]
    public void UnknownCodeWithNoLineSelectedIsNotFound()
    {
        var cut = OpenRM0001();

        Scan(cut, "NOPE-1");

        // With no line selected, an unrecognised code only raises a not-found snackbar.
        cut.WaitForAssertion(() => Assert.Contains("Codigo não encontrado", cut.Find(".mud-snackbar").TextContent), Timeout);
    }

    [Fact]
    public void RemainingQuantityOnTheSecondLotFillsTheLineExactly()
    {
        var cut = OpenRM0001();
        Scan(cut, "SUP-N-002");
        ScanLot(cut, "L1", 2);
        ScanLot(cut, "L2", 1);

        // After 2 on L1 and 1 on L2, 3 of 5 are received; +2 brings the line to 5 / 5.
        Click(cut, "button", "+2");

        cut.WaitForAssertion(() => Assert.Contains("5 / 5", Line(cut, "Porca M8")), Timeout);
        // The extra 2 join the last scanned lot, so L2 goes from 1 to 3.
        Assert.Contains("3 - L2", Line(cut, "Porca M8"));
    }

    [Fact]
    public void PaletizarPacksTheUnpackedAllocationsOnANewPallet()
    {
        var cut = OpenRM0001();
        Click(cut, "button", "Paletizar");
        // With nothing allocated, Paletizar only shows a message and creates no pallet.
        cut.WaitForAssertion(() => Assert.Contains("Não existem produtos para paletizar", cut.Find(".mud-snackbar").TextContent), Timeout);

        Scan(cut, "SUP-N-002");
        ScanLot(cut, "L1", 2);
        Click(cut, "button", "Paletizar");
        // The unpacked allocation of 2 on L1 goes onto a new pallet labelled PAL0001.
        cut.WaitForAssertion(() => Assert.Contains("PAL0001", Line(cut, "Porca M8")), Timeout);
    }

    [Fact]
    public void PaletizarNumbersTheNewPalletAfterTheSavedOnes()
    {
        var cut = RenderPage<DocumentPage>(("DocType", "RM"), ("Barcode", "RM0003"));
        // RM0003 already has an allocation saved on PAL0001, so the next new pallet has to be
        // numbered after it.
        cut.WaitForAssertion(() => Assert.Contains("2 - LOT-S3 | PAL0001", Line(cut, "Anilha M8")), Timeout);

        Scan(cut, "SUP-S-003");
        ScanLot(cut, "L9", 1);
        Click(cut, "button", "Paletizar");

        // The new pallet takes the next label, PAL0002, rather than reusing PAL0001.
        cut.WaitForAssertion(() => Assert.Contains("1 - L9 | PAL0002", Line(cut, "Anilha M8")), Timeout);
    }

    [Fact]
    public async Task GravarOnAPartlyReceivedDocumentAsksAndOnSimStoresItFinished()
    {
        var cut = OpenRM0001();
        Scan(cut, "SUP-N-002");
        ScanLot(cut, "L1", 2);
        Click(cut, "button", "Paletizar");

        // Only Porca M8 has anything received (2 of 5), so saving asks for confirmation; the click
        // on Sim is retried until the confirmation dialog exists.
        Click(cut, "button", "Gravar");
        cut.WaitForAssertion(() => Click(cut, ".mud-dialog button", "Sim"), Timeout);
        cut.WaitForAssertion(() => Assert.Contains("Registo Atualizado!", cut.Find(".mud-dialog").TextContent), Timeout);
        Click(cut, ".mud-dialog button", "OK");
        cut.WaitForAssertion(() => Assert.EndsWith("/Documents/RM", Services.GetRequiredService<NavigationManager>().Uri), Timeout);

        // Reloads the document through the service, so the asserts check what the server stored,
        // not the page's copy.
        var saved = (await Services.GetRequiredService<IDocumentService>().FindByBarcodeAsync("RM0001", []))!;
        Assert.Equal("finished", saved.DocumentStatus!.Code);
        var line = saved.DocumentLines!.Single(l => l.Product?.Name == "Porca M8");
        Assert.Equal(2, line.Quantity);
        var allocation = Assert.Single(line.DocumentLineAllocations!);
        Assert.Equal(("L1", "PAL0001"), (allocation.Lot!.Code, allocation.DestinationHandlingUnit!.LabelCode));
        // The lot scanned by code has been stored and given an id of its own.
        Assert.NotNull(allocation.Lot.Id);
    }
}
