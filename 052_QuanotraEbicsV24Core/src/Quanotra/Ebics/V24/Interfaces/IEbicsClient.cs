/*
 * Describes an EBICS 2.4 client that works on an IEbicsCoreSession. The bank, partner and user are
 * created first and then joined, with a password, key store and bank keys, into a session. Under
 * the EBICS standard a new subscriber sends INI and HIA with its keys, and only then can HPB
 * return the bank's keys. Data then moves through Send and Fetch, and Ack answers a fetched order
 * by its transaction id.
 */
using System;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Letters;
using Quanotra.Ebics.Interfaces;

namespace Quanotra.Ebics.V24.Interfaces
{
	/// <summary>
	/// EBICS 2.4 client: the 2.5 client's operations on a session seen through IEbicsCoreSession.
	/// </summary>
	public interface IEbicsClient : IDisposable
	{
		IBank CreateBank(string hostId, string url, string name, bool useCertificate);

		IPartner CreatePartner(string partnerId, string hostId);

		IUser CreateUser(string userId, string partnerId, string name, string email, string country, string organization);

		IEbicsCoreSession CreateSession(IUser user, IPartner partner, IBank bank, string password, IKeyStore keyStore, IBankKeys bankKeys);

		IKeyStore GenerateKeyStore(IEbicsCoreSession session);

		IBankKeys ExportBankKeys(IEbicsCoreSession session);

		ILetters GenerateInitializationLetters(IEbicsCoreSession session, LetterType type);

		/// <summary>
		/// Takes the key store as raw bytes, so a password can be checked before any session
		/// exists.
		/// </summary>
		bool IsPasswordCorrect(byte[] keyStore, string password);

		void SendINIRequest(IEbicsCoreSession session);

		void SendHIARequest(IEbicsCoreSession session);

		IHPBResult SendHPBRequest(IEbicsCoreSession session);

		void RevokeSubscriber(IEbicsCoreSession session);

		void Send(IEbicsCoreSession session, OrderType orderType, OrderAttribute orderAttribute, byte[] fileContent);

		/// <summary>
		/// isTest defaults to false, so callers that omit it make a normal fetch.
		/// </summary>
		byte[] Fetch(IEbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest = false);

		Tuple<byte[], byte[]> FetchSafe(IEbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest = false);

		void Ack(IEbicsCoreSession session, OrderType orderType, byte[] transactionId);
	}
}
