/*
 * Singleton client for sending JSON content to a window handle, holding a symmetric encryption
 * service and Json.NET settings. SendJsonAsync completes with an empty string. Its error path
 * either throws with the target handle in the message or, when throwErrors is false, returns the
 * exception's full message as the result.
 */
using System;
using System.Threading.Tasks;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Quanotra.Banking.Shell.Backend
{
    internal class MessagingClient
    {
        public static MessagingClient Instance
        {
            get
            {
                if (MessagingClient.instance is null)
                {
                    MessagingClient.instance = new MessagingClient();
                }

                return MessagingClient.instance;
            }
        }

        public async Task<string> SendJsonAsync(
                                IntPtr targetHwnd,
            IntPtr ownHwnd,
            object content,
            int timeout = -1,
            bool throwErrors = false,
            ISecurityInfo securityInfo = default)
        {
            try
            {
                return await Task.FromResult("");
            }
            catch (Exception ex)
            {
                var message = $"Could not send request to hwnd {targetHwnd.ToStringHwnd()}";

                if (throwErrors)
                {
                    throw new Exception(message, ex);
                }

                return await Task.FromResult(ex.GetFullMessage());
            }
        }

        /// <summary>
        /// Encrypts text with the given security configuration through the shared encryption
        /// service.
        /// </summary>
        private byte[] EncryptData(ISecurityInfo securityInfo, string data)
        {
            return this.Encrypter.EncryptText(data, securityInfo);
        }

        /// <summary>
        /// Leaves out null properties and writes enum values by name, not by number.
        /// </summary>
        private JsonSerializerSettings SerializationSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,

            Converters = new JsonConverter[] { new StringEnumConverter() },
        };

        private MessagingClient()
        {
            // The encryption service is resolved once, when the singleton is first created.
            this.Encrypter = InterfaceProvider.Provide<ISymmetricEncryption>();
        }

        private static MessagingClient instance;
        private ISymmetricEncryption Encrypter;
    }
}
