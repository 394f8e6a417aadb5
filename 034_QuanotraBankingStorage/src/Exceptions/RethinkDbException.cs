/*
 * Wraps RethinkDB failures as banking exceptions tagged with this layer's code, the source
 * "RethinkDb" and an error code.
 */
namespace Quanotra.Banking.Storage.Exceptions
{
        
    using Quanotra.Banking.Base.Exceptions;


    /// <summary>
		/// The <c>RethinkDbException</c> class reports exceptions from RethinkDB.
		/// </summary>
    public class RethinkDbException : BankingException
    {
        /// <summary>
        /// The code is passed on as the enum member's name, so renaming a member changes the
        /// reported code.
        /// </summary>
        public RethinkDbException(string message, Errors code, System.Exception innerException = null)
            : base (message, LayerInfo.Code, "RethinkDb", code.ToString (), innerException)
        {
        }

        public enum Errors
        {
            MacOSLongStartup,
        }
    }
}
