/*
 * An upload status response in engine form, holding the declaration id, the login data, the
 * notifications and one plausibility result for each receiver. FromModel returns null while the
 * validity plausibility check is still running. Otherwise it builds the response from the response
 * context and the plausible state. The constructor materializes the lazy plausibility results, so
 * conversion happens when the response is created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class UploadStatusResponse : Message
	{
		public UploadStatusResponse(string responseId, DateTime transmissionDate, FileInfo soapFile, string declarationId, LoginData specialInformationLogin, Sb.INotificationsGroup notifications, IEnumerable<PlausibilityResult> plausibilityResults)
			: base(responseId, transmissionDate, soapFile)
		{
			this.declarationId = declarationId;
			this.specialInformationLogin = specialInformationLogin;
			this.notifications = notifications;
			// ToList evaluates the plausibility conversion at this point. An unknown status or a
			// missing success code therefore throws during construction.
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

		public Sb.INotificationsGroup Notifications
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

		/// <summary>
		/// The original request is needed so that each result can resolve its end receiver.
		/// </summary>
		public static UploadStatusResponse FromModel(Sb.UploadStatusResponse source, Sb.UploadRequest request, FileInfo soapFile)
		{
			var state = source.PlausibilityState;

			// Callers must handle null here; it means no result can be built yet.
			if (state.ValidityPlausibilityChecking)
			{
				return null;
			}

			var plausible = state.Plausible;
			var responseContext = source.ResponseContext;

			// The login data comes from the response context, not from the plausibility state.
			LoginData loginData = LoginData.FromModel(responseContext);

			// The plausible state acts both as the notifications group and as the source of the
			// job state.
			return new UploadStatusResponse(
				responseContext.ResponseId,
				responseContext.TransmissionDate,
				soapFile,
				responseContext.DeclarationId,
				loginData,
				plausible,
				PlausibilityResult.FromModel(plausible.JobState, request)
			);
		}

		private readonly string declarationId;
		private readonly LoginData specialInformationLogin;
		private readonly Sb.INotificationsGroup notifications;
		private readonly ReadOnlyCollection<PlausibilityResult> plausibilityResults;
	}
}
