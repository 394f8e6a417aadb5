using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Transmission.PostFinance
{
    /// <summary>
    /// Result of Mobile ID login phase 1 (e-finance), handed back to phase 2.
    /// </summary>
    public interface IMobileIdSession
    {
        string TempSessionId { get; }
    }

    /// <summary>
    /// Result of mobile login phase 1 (PostFinance signer), handed back to phase 2.
    /// </summary>
    public interface IPostFinanceMobileSession
    {
        string TempSessionId { get; }
    }

    // The factories read and write the phase 1 results as JSON, so a front end can hand them back.

    public interface IMobileIdSessionFactory : IJsonSerializable<IMobileIdSession>
    {
    }

    public interface IPostFinanceMobileSessionFactory : IJsonSerializable<IPostFinanceMobileSession>
    {
    }

    public interface IPostFinanceAppSessionFactory : IJsonSerializable<IPostFinanceAppSession>
    {
    }

    public interface IPostFinanceIdLoginChallengeFactory : IJsonSerializable<IPostFinanceIdLoginChallenge>
    {
    }

    public interface IPostFinanceLoginChallengeFactory : IJsonSerializable<IPostFinanceLoginChallenge>
    {
    }
}
