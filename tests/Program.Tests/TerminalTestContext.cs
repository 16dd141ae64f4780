using ApiServer;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Server.Client;
using Server.Client.Layout;
using Shared.Client.Hubs;
using Xunit;

namespace Terminal.Tests;

/// <summary>
/// The app's services joined as Program.cs joins them, connected to the central-server stand-in started
/// with its data.json; pages are rendered inside MainLayout. JavaScript is answered by bUnit's JS interop.
/// </summary>
public abstract class TerminalTestContext : BunitContext, IAsyncLifetime
{
    public const string TerminalId = "0000000c-0000-0000-0000-000000000001";
    protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// The type argument only locates the ApiServer assembly, whose top-level Program.cs builds the
    /// hub server.
    /// </summary>
    private readonly WebApplicationFactory<ApiHub> _server = new();

    protected TerminalTestContext(string? storedTerminalId = TerminalId)
    {
        Services.AddTerminalServices();
        // In loose mode, JavaScript calls with no setup return defaults instead of failing the
        // test.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Stored values are JSON strings, hence the quotes around the id; null stands for no
        // terminal stored.
        JSInterop.Setup<string?>("localStorage.getItem", "terminalId").SetResult(storedTerminalId is null ? null : $"\"{storedTerminalId}\"");
        GS1 = JSInterop.SetupModule(invocation => invocation.Identifier == "GS1Module.createEncoder");
    }

    /// <summary>The GS1 engine's encoder, as the page's GS1Encoder reaches it.</summary>
    protected BunitJSModuleInterop GS1 { get; }

    public async Task InitializeAsync()
    {
        // Kestrel on port 0 binds a real socket on a free port chosen by the OS. The SignalR
        // client connects over the network, so the address is only known after start.
        _server.UseKestrel(0);
        _server.StartServer();
        var address = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        // xUnit runs this before each test body, so every page renders already connected.
        await Services.GetRequiredService<BaseApiHubClient>().ConnectAsync(address + "/hubs/api");
    }

    async Task IAsyncLifetime.DisposeAsync()
    {
        // Disposes the bUnit context first, then stops the server it was connected to.
        await DisposeAsync();
        await _server.DisposeAsync();
    }

    protected IRenderedComponent<MainLayout> RenderPage<TPage>(params (string Name, object Value)[] parameters) where TPage : IComponent =>
        Render<MainLayout>(layout => layout.Add(l => l.Body, Page<TPage>(parameters)));

    /// <summary>The layout's body as the router gives it: the page with its route values.</summary>
    protected static RenderFragment Page<TPage>(params (string Name, object Value)[] parameters) where TPage : IComponent => builder =>
    {
        builder.OpenComponent<TPage>(0);
        foreach (var parameter in parameters)
            builder.AddAttribute(1, parameter.Name, parameter.Value);
        builder.CloseComponent();
    };
}
