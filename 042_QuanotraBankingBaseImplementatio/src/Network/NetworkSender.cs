/*
 * Base for the HttpClient and RestSharp senders. Subclasses implement SendRequestAsync and share
 * EncryptData, which turns a serialized body into encrypted bytes. It does so with the
 * ISymmetricEncryption instance obtained from InterfaceProvider when the sender is constructed.
 */
using Quanotra.Banking.Base.Crypto;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Implementation.Network
{
    /// <summary>
    /// Http sender implementation
    /// </summary>
    internal abstract class NetworkSender
    {
        private ISymmetricEncryption Encrypter;

        public abstract Task<Tuple<HttpStatusCode, string>> SendRequestAsync(NetworkRequest request);

        public NetworkSender()
        {
            this.Encrypter = InterfaceProvider.Provide<ISymmetricEncryption>();
        }

        protected byte[] EncryptData(ISecurityInfo securityInfo, string data)
        {
            return this.Encrypter.EncryptText(data, securityInfo);
        }
    }
}
