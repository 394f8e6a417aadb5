/*
 * An IResponse that adds an error Code string and a Message.
 */
namespace Quanotra.Banking.Api.Responses.Types
{
    public interface IErrorResponse : IResponse
    {
        string Code { get; }
        string Message { get; }
    }
}
