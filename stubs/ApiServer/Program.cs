// Stand-in for the central server of the warehouse system, which can't be had here: the SignalR hub that the
// terminal talks to, serving the methods of ApiHub from an in-memory store read from data.json.
using ApiServer;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
builder.Services.AddCors();
builder.Services.AddSingleton(Store.Load(Path.Combine(AppContext.BaseDirectory, "data.json")));

var app = builder.Build();
app.UseCors(policy => policy.SetIsOriginAllowed(_ => true).AllowAnyHeader().AllowAnyMethod().AllowCredentials());
app.MapHub<ApiHub>("/hubs/api");
app.Run();
