using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Api.Commands
{
    /// <summary>
    /// Reads a command from the JSON a front end sends; its "Type" picks the command class.
    /// </summary>
    public interface ICommandFactory : IJsonSerializable<ICommand>
    {
    }
}
