/*
 * Upload reply message holding a declaration id, login data for special information, notifications
 * and the per-receiver plausibility results, on top of the base id, date and SOAP file.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;

	public sealed class UploadResponse : Message
	{
		public UploadResponse(
			string id, DateTime date, FileInfo soapFile, string declarationId, LoginData specialInformationLogin,
			Notifications notifications, IEnumerable<PlausibilityResult> plausibilityResults)
			: base(id, date, soapFile)
		{
			this.declarationId = declarationId;
			this.specialInformationLogin = specialInformationLogin;
			this.notifications = notifications;
			// The results are copied once into a read-only list, and a null sequence makes ToList
			// throw. Each element's Type tells which PlausibilityResult subclass it is before
			// casting.
			this.plausibilityResults = plausibilityResults.ToList().AsReadOnly();
		}

		public string DeclarationId
		{
			get
			{
				return this.declarationId;
			}
		}

		public LoginData SpecialInformationLogin
		{
			get
			{
				return this.specialInformationLogin;
			}
		}

		public Notifications Notifications
		{
			get
			{
				return this.notifications;
			}
		}

		public ReadOnlyCollection<PlausibilityResult> PlausibilityResults
		{
			get
			{
				return this.plausibilityResults;
			}
		}

		private readonly string declarationId;
		private readonly LoginData specialInformationLogin;
		private readonly Notifications notifications;
		private readonly ReadOnlyCollection<PlausibilityResult> plausibilityResults;
	}
}
