/*
 * Performs a two-step login and a logout against EFinanceHost, using URL-encoded POST requests.
 * Each of the three login methods sends the credentials to the first login endpoint with its own
 * p_log_ver value and gets back a temporary session id. A second call to the next endpoint then
 * trades that id for the session id kept in EFinanceLoginSession. Every reply is decoded as UTF-8
 * and passed to ResponseStatusChecker before DataExtractor reads values from its DATA block. Phase
 * 2 of a method takes the object returned by its own phase 1.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Transmission.Implementation.Login;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
	internal class EFinanceSigner : IEFinanceSigner
	{
		/// <summary>
		/// Phase 1 of the PFID login: the reply's DATA block yields a challenge along with the
		/// temporary session id. Both go into the returned PostFinanceIdLoginChallenge for
		/// PostFinanceIdLoginPhase2.
		/// </summary>
		public async Task<IPostFinanceIdLoginChallenge> PostFinanceIdLoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token)
		{
			var loginCredentials = credentials as EFinanceLoginCredentials;

			// A null, empty or whitespace-only password is refused before any request is sent.
			if (string.IsNullOrWhiteSpace(loginCredentials.Password))
			{
				throw new ArgumentNullException("Credentials.Password", "Missing password");
			}

			var parameters = new Dictionary<string, string>
			{
				{ "p_etn_nr", loginCredentials.EFinanceNumber },
				{ "p_userid", loginCredentials.UserId },
				{ "p_passw", loginCredentials.Password },

				{ "p_spr_cd", this.GetLanguageCode(config) }, // 2=French

				{ "p_ursprung", this.VendorId },
				{ "p_ursprung_vers", this.Version },
				{ "p_ss_vers_major", this.EFinanceMajorVersion},
				{ "p_ss_vers_minor", this.EFinanceMinorVersion},
				{ "p_log_ver", "PFID" },
			};

			var request = DataFormEncoder.Instance.EncodeAsUrl(parameters);
			// Posts the encoded pairs with the URL-encoded content type, passing the cancellation
			// token through, and decodes the reply bytes as UTF-8 text.
			var data = (await RequestSubmitter.Instance.PostAsync(config, Login1Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), request, token)).ToUTF8String();

			// Called before any value is extracted, so values are only read after the reply's
			// status has been checked.
			ResponseStatusChecker.Instance.CheckResponseStatus(config, data);

			var challenge = DataExtractor.Instance.ExtractTextElement(data, "DATA", "CHALLENGE");
			var tempSessionId = DataExtractor.Instance.ExtractTextElement(data, "DATA", "SESS_TEMP_ID");

			return new PostFinanceIdLoginChallenge(challenge, tempSessionId);
		}

		/// <summary>
		/// Sends the user's passcode with the temporary session id from phase 1. The SESS_ID value
		/// read from the reply becomes the session id of the returned EFinanceLoginSession.
		/// </summary>
		public async Task<ILoginSession> PostFinanceIdLoginPhase2(IUserConfig config, IPostFinanceIdLoginChallenge loginChallenge, string passcode, CancellationToken token)
		{
			var postFinanceLoginChallenge = loginChallenge as PostFinanceIdLoginChallenge;

			var parameters = new Dictionary<string, string>
			{
				{ "p_passcode", passcode },
				{ "p_sess_temp_id", postFinanceLoginChallenge.TemporarySessionId },
			};

			var request = DataFormEncoder.Instance.EncodeAsUrl(parameters);
			var data = (await RequestSubmitter.Instance.PostAsync(config, Login2Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), request, token)).ToUTF8String();

			ResponseStatusChecker.Instance.CheckResponseStatus(config, data);

			var loginSessionId = DataExtractor.Instance.ExtractTextElement(data, "DATA", "SESS_ID");

			return new EFinanceLoginSession(loginSessionId);
		}


		/// <summary>
		/// Same request as PostFinanceIdLoginPhase1 but with p_log_ver set to MobileSignature; only
		/// the temporary session id is read back, wrapped in a MobileIdSession.
		/// </summary>
		public async Task<IMobileIdSession> MobileIdLoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token)
		{
			var loginCredentials = credentials as EFinanceLoginCredentials;

			if (string.IsNullOrWhiteSpace(loginCredentials.Password))
			{
				throw new ArgumentNullException("Credentials.Password", "Missing password");
			}

			var parameters = new Dictionary<string, string>
			{
				{ "p_etn_nr", loginCredentials.EFinanceNumber },
				{ "p_userid", loginCredentials.UserId },
				{ "p_passw", loginCredentials.Password },

				{ "p_spr_cd", this.GetLanguageCode(config) },

				{ "p_ursprung", this.VendorId },
				{ "p_ursprung_vers", this.Version },
				{ "p_ss_vers_major", this.EFinanceMajorVersion },
				{ "p_ss_vers_minor", this.EFinanceMinorVersion },
				{ "p_log_ver", "MobileSignature" },
			};

			var request = DataFormEncoder.Instance.EncodeAsUrl(parameters);
			var data = (await RequestSubmitter.Instance.PostAsync(config, Login1Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), request, token)).ToUTF8String();

			ResponseStatusChecker.Instance.CheckResponseStatus(config, data);

			var tempSessionId = DataExtractor.Instance.ExtractTextElement(data, "DATA", "SESS_TEMP_ID");

			return new MobileIdSession(tempSessionId);
		}

		/// <summary>
		/// Sends only the temporary session id, with no passcode.
		/// </summary>
		public async Task<ILoginSession> MobileIdLoginPhase2(IUserConfig config, IMobileIdSession session, CancellationToken token)
		{
			var mobileIdSession = session as MobileIdSession;

			var parameters = new Dictionary<string, string>
			{
				{ "p_sess_temp_id", mobileIdSession.TempSessionId },
			};

			var request = DataFormEncoder.Instance.EncodeAsUrl(parameters);
			var data = (await RequestSubmitter.Instance.PostAsync(config, Login2Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), request, token)).ToUTF8String();

			ResponseStatusChecker.Instance.CheckResponseStatus(config, data);

			var loginSessionId = DataExtractor.Instance.ExtractTextElement(data, "DATA", "SESS_ID");

			// A reply without a SESS_ID block makes the extractor return null, and the method then
			// returns null instead of a session.
			if (loginSessionId != null)
			{
				return new EFinanceLoginSession(loginSessionId);
			}

			return null;
		}


		/// <summary>
		/// Same request with p_log_ver set to FIDO-Push. The reply supplies a FIDO_KEY value next
		/// to the temporary session id, and both are kept in the returned PostFinanceAppSession.
		/// </summary>
		public async Task<IPostFinanceAppSession> PostFinanceAppLoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token)
		{
			var loginCredentials = credentials as EFinanceLoginCredentials;

			if (string.IsNullOrWhiteSpace(loginCredentials.Password))
			{
				throw new ArgumentNullException("Credentials.Password", "Missing password");
			}

			var parameters = new Dictionary<string, string>
			{
				{ "p_etn_nr", loginCredentials.EFinanceNumber },
				{ "p_userid", loginCredentials.UserId },
				{ "p_passw", loginCredentials.Password },
				{ "p_spr_cd", this.GetLanguageCode(config) },

				{ "p_ursprung", this.VendorId },
				{ "p_ursprung_vers", this.Version },
				{ "p_ss_vers_major", this.EFinanceMajorVersion},
				{ "p_ss_vers_minor", this.EFinanceMinorVersion},
				{ "p_log_ver", "FIDO-Push" },
			};

			var request = DataFormEncoder.Instance.EncodeAsUrl(parameters);
			var data = (await RequestSubmitter.Instance.PostAsync(config, Login1Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), request, token)).ToUTF8String();

			ResponseStatusChecker.Instance.CheckResponseStatus(config, data);

			var fido = DataExtractor.Instance.ExtractTextElement(data, "DATA", "FIDO_KEY");
			var tempSessionId = DataExtractor.Instance.ExtractTextElement(data, "DATA", "SESS_TEMP_ID");

			return new PostFinanceAppSession(fido, tempSessionId);
		}

		/// <summary>
		/// Mirrors MobileIdLoginPhase2: it takes the temporary session id from the
		/// PostFinanceAppSession and returns null when no SESS_ID comes back.
		/// </summary>
		public async Task<ILoginSession> PostFinanceAppLoginPhase2(IUserConfig config, IPostFinanceAppSession session, CancellationToken token)
		{
			var postFinanceAppSession = session as PostFinanceAppSession;

			var parameters = new Dictionary<string, string>
			{
				{ "p_sess_temp_id", postFinanceAppSession.TemporarySessionId },
			};

			var request = DataFormEncoder.Instance.EncodeAsUrl(parameters);
			var data = (await RequestSubmitter.Instance.PostAsync(config, Login2Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), request, token)).ToUTF8String();

			ResponseStatusChecker.Instance.CheckResponseStatus(config, data);

			var loginSessionId = DataExtractor.Instance.ExtractTextElement(data, "DATA", "SESS_ID");

			if (loginSessionId != null)
			{
				return new EFinanceLoginSession(loginSessionId);
			}

			return null;
		}


		// Logout
		//
		public async Task<bool> Logout(IUserConfig config, ILoginSession session, CancellationToken token)
		{
			InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(config, "Tranmission::EFinanceSigner - Logging out");

			// Only the session id of the EFinanceLoginSession is sent, to the logout endpoint.
			var parameters = new Dictionary<string, string>
			{
				{ "p_sess_id", (session as EFinanceLoginSession).SessionId },
			};

			var request = DataFormEncoder.Instance.EncodeAsUrl(parameters);
			var data = (await RequestSubmitter.Instance.PostAsync(config, LogoutUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), request, token)).ToUTF8String();

			ResponseStatusChecker.Instance.CheckResponseStatus(config, data);

			// True only when the SESS_EXIT value is exactly "0"; any other value, or a missing
			// block, gives false.
			return DataExtractor.Instance.ExtractTextElement(data, "DATA", "SESS_EXIT") == "0";
		}


		/// <summary>
		/// Uses the part of the locale before the first hyphen, lower-cased. For example, de-CH
		/// gives de and code 1, while fr-CH, en-US, an empty locale or any other language all give
		/// 2.
		/// </summary>
		private string GetLanguageCode(IUserConfig config)
		{
			if (string.IsNullOrWhiteSpace(config.Locale))
			{
				return "2";
			}

			switch (config.Locale.Split('-').First().ToLowerInvariant())
			{
				case "fr":
					return "2";

				case "de":
					return "1";

				default:
					return "2";
			}
		}


		/// <summary>
		/// Fixed values sent with every phase-1 request as p_ursprung, p_ursprung_vers,
		/// p_ss_vers_major and p_ss_vers_minor.
		/// </summary>
		private readonly string VendorId = "<vendor-id>";
		private readonly string Version = "1.0.0";
		private readonly string EFinanceMajorVersion = "11";
		private readonly string EFinanceMinorVersion = "01";

		/// <summary>
		/// Built on EFinanceHost.Root. Phase 1 of every login method posts to the first endpoint
		/// and phase 2 to the second.
		/// </summary>
		private readonly string Login1Url = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_sess.sw_login_a";
		private readonly string Login2Url = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_sess.sw_login_b";
		private readonly string LogoutUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_sess.sw_sess_exit";
	}
}
