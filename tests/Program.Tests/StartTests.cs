/*
 * On a first start, with no terminal id in local storage, the home page shows a dialog for picking
 * a terminal. The chosen id is then set on the API client and written to local storage.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Server.Client.Pages;
using Shared.Client.Interfaces;
using Xunit;

namespace Terminal.Tests;

public class StartTests() : TerminalTestContext(storedTerminalId: null)
{
    [Fact]
    public void FirstStartAsksForAHandheldTerminalAndRemembersTheChoice()
    {
        var cut = RenderPage<Home>();
        cut.WaitForAssertion(() => cut.Find(".mud-dialog .mud-select"), Timeout);

        // Confirming with nothing selected leaves the dialog open.
        cut.InvokeAsync(() => cut.Find(".mud-dialog button").Click()).Wait();
        Assert.NotEmpty(cut.FindAll(".mud-dialog"));

        cut.InvokeAsync(() => cut.Find(".mud-dialog .mud-select .mud-input-control").MouseDown()).Wait();
        cut.WaitForAssertion(() => Assert.Equal(
            new[] { "Terminal 01", "Terminal 02" },
            cut.FindAll(".mud-popover-open .mud-list-item").Select(item => item.TextContent.Trim())), Timeout);
        // Picks the second entry, Terminal 02, from the opened select list.
        cut.InvokeAsync(() => cut.FindAll(".mud-popover-open .mud-list-item")[1].Click()).Wait();
        cut.InvokeAsync(() => cut.Find(".mud-dialog button").Click()).Wait();

        const string terminal02 = "0000000c-0000-0000-0000-000000000002";
        cut.WaitForAssertion(() => Assert.Equal(Guid.Parse(terminal02), Services.GetRequiredService<IApiClient>().TerminalId), Timeout);
        Assert.Empty(cut.FindAll(".mud-dialog"));
        // Exactly one localStorage write is made, storing the id as a JSON string (quotes
        // included) under "terminalId", which is the same format the test context returns from
        // getItem.
        var stored = Assert.Single(JSInterop.Invocations["localStorage.setItem"]);
        Assert.Equal(new object?[] { "terminalId", $"\"{terminal02}\"" }, stored.Arguments);
    }
}
