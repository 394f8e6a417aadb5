/*
 * Resolves a stored login token in two steps: a pointer file named token.login in the token folder
 * holds a file name, which is combined with a folder chosen by authentication type to locate the
 * real token file. That file's text is returned as-is or deserialized into a caller-chosen type.
 * Reads and writes share one static lock, so they cannot interleave within the process.
 */
using Quanotra.Auth;
using Quanotra.Configuration.Model;
using Quanotra.Sync;
using Quanotra.Sync.Storage;
using Quanotra.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Quanotra.Account.Common
{
    public class TokenManager
    {
		private static readonly object _locker = new object();  

        /// <summary>
        /// Rebuilt from LocalStore.Current on every access, so a changed TokenFolder takes effect
        /// without restarting.
        /// </summary>
        private static string tokenPath
        {
            get
            {
                var tokenPath = LocalStore.Current.TokenFolder;
                return Path.Combine(tokenPath, "token.login");
            }
        }


        /// <summary>
        /// T must match the JSON stored in the token file, and the exceptions thrown by GetToken
        /// pass through unchanged.
        /// </summary>
        public static T InitializeAccount<T>(AuthType authentication)
        {
            var token = TokenManager.GetToken(authentication);
            return JsonConvert.DeserializeObject<T>(token);
        }


        
        /// <summary>
        /// Deletes only the pointer file, leaving the per-type token files in place, but GetToken
        /// then throws because the pointer is gone.
        /// </summary>
        public static void RemoveToken()
        {
            if (File.Exists(tokenPath))
            {
                TextFile.Delete(tokenPath);
            }
        }

        /// <summary>
        /// Both the pointer file and the file it names must exist, otherwise "No token found" is
        /// thrown. For example, a pointer holding abc with OAuthV2 resolves to abc inside
        /// TokenOAuthV2Folder.
        /// </summary>
        public static string GetToken(AuthType authentication)
        {
            if( File.Exists(tokenPath) )
            {
                string? path = null;
                switch (authentication)
                {
                    case AuthType.Libcreact:
                        path = LocalStore.Current.TokenLibCreActFolder;
                        break;
                    case AuthType.OAuthV1:
                        path = LocalStore.Current.TokenOAuthFolder;
                        break;
                    case AuthType.OAuthV2:
                        path = LocalStore.Current.TokenOAuthV2Folder;
                        break;
                    default:
                        throw new Exception("Unknown authentication");
                }

                // The pointer file's entire text is used as the file name.
                var tokenName = ReadToken(tokenPath);
                var tkPath = Path.Combine(path, tokenName);

                if( File.Exists(tkPath) )
                {
                    return ReadToken(tkPath);
                }
            }

            throw new Exception("No token found");
        }

        private static string ReadToken(string tokenPath)
        {
            lock (_locker)
            {
                return TextFile.ReadAllText(tokenPath);
            }
        }
        /// <summary>
        /// Writes to whatever path is given and does not touch the pointer file.
        /// </summary>
        public static void WriteToken(string path, string token)
        {
            lock (_locker)
            {
                TextFile.ManageFile(path, new List<string> { token}, WritingType.Text);
            }
        }


    }
}
