namespace Quanotra.Banking.Api.Responses.Types
{
    /// <summary>
    /// Tells the front end that the issuer has been disposed.
    /// </summary>
    public interface IDisposeResponse : IResponse
    {
    }
}
