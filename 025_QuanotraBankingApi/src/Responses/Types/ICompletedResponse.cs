namespace Quanotra.Banking.Api.Responses.Types
{
    /// <summary>
    /// Tells the front end that the command has run to its end.
    /// </summary>
    public interface ICompletedResponse : IResponse
    {
    }
}
