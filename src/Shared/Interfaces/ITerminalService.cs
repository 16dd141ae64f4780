/*
 * Finds a terminal by id, or lists terminals by type code.
 */
using Shared.Data.Entities;

namespace Shared.Interfaces;

public interface ITerminalService
{
    Task<Terminal?> FindByIdAsync(Guid id);
    Task<List<Terminal>> GetByTerminalTypeCodeAsync(string terminalTypeCode);
}
