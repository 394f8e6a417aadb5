/*
 * Exposes fixed identifier strings as static read-only properties and builds the list of reserved
 * private keys from them.
 */
using System.Collections.Generic;

namespace Quanotra.Sync.Common
{
    /// <summary>
    /// Well-known private key identifiers
    /// </summary>
    public class PrivateKeys
    {
        public static string NoId
        {
            get { return "@SyncNoId"; }
        }
        public static string GestionPEId
        {
            get { return "@GestionPE"; }
        }
        public static string Prefix
        {
            get { return "syn"; }
        }

        /// <summary>
        /// Get the private keys
        /// </summary>
        public static List<string> GetPrivateKeys()
        {
            // Only NoId is included, and each call returns a new list, so callers can change it
            // freely.
            return new List<string>() { PrivateKeys.NoId };
        }

    }
}
