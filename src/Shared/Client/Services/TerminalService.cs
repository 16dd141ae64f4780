/*
 * Terminal lookups on the hub: one terminal by id, which may come back null, or every terminal
 * with a given type code.
 */
using Shared.Client.Hubs;
using Shared.Data.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services;

public class TerminalService(BaseApiHubClient hub) : ITerminalService
{
    public Task<Terminal?> FindByIdAsync(Guid id) => hub.InvokeAsync<Terminal?>("Terminal_FindById", id);

    public Task<List<Terminal>> GetByTerminalTypeCodeAsync(string terminalTypeCode) => hub.InvokeAsync<List<Terminal>>("Terminal_GetByTerminalTypeCode", terminalTypeCode);
}
