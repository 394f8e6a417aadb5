namespace Quanotra.Synchro.Login.Storage
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface of the login storage class.
    /// </summary>
    public interface ILoginStorage
    {
        /// <summary>
        /// Get an account asynchronously.
        /// </summary>
        /// <returns>Return the stored data.</returns>
        Task<string> GetAccount();

        /// <summary>
        /// Save an account.
        /// </summary>
        /// <param name="account">Account to store.</param>
        /// <param name="userName">WESTEROS Single sign-on username.</param>
        Task SaveAccount(string account, string userName);

        /// <summary>
        /// Delete stored account.
        /// </summary> 
        void DeleteAccount();

        /// <summary>
        /// Get a stored key.
        /// </summary>
        Task<string> GetKey();

        /// <summary>
        /// Save a key.
        /// </summary>
        /// <param name="key">Key to store.</param>
        Task SaveKey(string key);

        /// <summary>
        /// Return the full path of the login token file.
        /// </summary>
        string TokenFilePath { get; }
    }
}
