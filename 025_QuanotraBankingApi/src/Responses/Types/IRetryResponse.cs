namespace Quanotra.Banking.Api.Responses.Types
{
    /// <summary>
    /// Tells the front end that the command failed and is retried.
    /// </summary>
    public interface IRetryResponse : IResponse
    {
    }
}
