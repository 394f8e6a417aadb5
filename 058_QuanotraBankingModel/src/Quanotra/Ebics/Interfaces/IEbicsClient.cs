/*
 * Declares a disposable client that builds bank, partner and user descriptions and combines them
 * with a password, a key store and bank keys into a session. Key store generation, bank key
 * export, letter generation, the INI, HIA and HPB requests, revocation, upload and download then
 * run against that session.
 */
using System;
using Quanotra.Ebics.Core;
using Quanotra.Ebics.Core.Letters;

namespace Quanotra.Ebics.Interfaces
{
	public interface IEbicsClient : IDisposable
	{
		IBank CreateBank(string hostId, string url, string name, bool useCertificate);

		IPartner CreatePartner(string partnerId, string hostId);

		IUser CreateUser(string userId, string partnerId, string name, string email, string country, string organization);

		EbicsCoreSession CreateSession(IUser user, IPartner partner, IBank bank, string password, IKeyStore keyStore, IBankKeys bankKeys);

		IKeyStore GenerateKeyStore(EbicsCoreSession session);

		IBankKeys ExportBankKeys(EbicsCoreSession session);

		ILetters GenerateInitializationLetters(EbicsCoreSession session, LetterType type);

		/// <summary>
		/// Checks a password against raw key store bytes and needs no session.
		/// </summary>
		bool IsPasswordCorrect(byte[] keyStore, string password);

		void SendINIRequest(EbicsCoreSession session);

		void SendHIARequest(EbicsCoreSession session);

		IHPBResult SendHPBRequest(EbicsCoreSession session);

		void RevokeSubscriber(EbicsCoreSession session);

		void Send(EbicsCoreSession session, OrderType orderType, OrderAttribute orderAttribute, byte[] fileContent);

		/// <summary>
		/// Downloads data of the given order type between start and end; isTest defaults to false.
		/// </summary>
		byte[] Fetch(EbicsCoreSession session, OrderType orderType, DateTime start, DateTime end, bool isTest = false);
	}
}
