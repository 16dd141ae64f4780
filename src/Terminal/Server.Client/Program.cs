/*
 * Starts the terminal's WebAssembly client: it registers the root components and services, builds
 * the host, connects the hub, and then runs the app. The connection is opened once on the single
 * shared hub instance, so every service resolved later sends its calls over it. The hub URL comes
 * from the ApiHubUrl configuration key.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using Server.Client;
using Server.Client.Hubs;
using Server.Client.Lib;
using Server.Client.Services;
using Shared.Client.API;
using Shared.Client.Hubs;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");
builder.Services.AddTerminalServices();

var host = builder.Build();
// Runs after Build, because the hub comes from the built container, and before RunAsync, so
// components start with a live connection.
await host.Services.GetRequiredService<BaseApiHubClient>().ConnectAsync(builder.Configuration["ApiHubUrl"]!);
await host.RunAsync();

namespace Server.Client
{
    public static class TerminalServices
    {
        public static IServiceCollection AddTerminalServices(this IServiceCollection services)
        {
            services.AddMudServices();
            services.AddBlazoredLocalStorage();
            services.AddSingleton<IEntityEventStore, EntityEventStore>();
            services.AddSingleton<ApiHubClient>();
            // Registers the base type as a forward to the ApiHubClient singleton, so both names
            // resolve to one object and one connection.
            services.AddSingleton<BaseApiHubClient>(sp => sp.GetRequiredService<ApiHubClient>());
            services.AddSingleton<IApiClient, ApiClient>();
            services.AddSingleton<IDocumentService, DocumentService>();
            services.AddSingleton<IDocumentTypeService, DocumentTypeService>();
            services.AddSingleton<IDocumentStatusService, DocumentStatusService>();
            services.AddSingleton<ILotTypeService, LotTypeService>();
            services.AddSingleton<IHandlingUnitTypeService, HandlingUnitTypeService>();
            services.AddSingleton<IProductService, ProductService>();
            services.AddSingleton<IHandlingUnitService, HandlingUnitService>();
            services.AddSingleton<ITerminalService, TerminalService>();
            services.AddSingleton<LayoutService>();
            // Scoped, unlike the rest; in WebAssembly a scope generally lasts for the app's
            // lifetime.
            services.AddScoped<GS1Encoder>();
            return services;
        }
    }
}
