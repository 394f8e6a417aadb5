/*
 * Runs the login handshakes and the logout against the e-finance host by posting URL-encoded forms
 * and reading fields from the DATA element of each response. Two login flows share the same two
 * endpoints. LoginPhase1 and LoginPhase2 trade credentials for a challenge, then a passcode plus
 * the temporary id for a session id. MobileLoginPhase1 and MobileLoginPhase2 send the credentials,
 * then only the temporary id. Each call runs the shared status check on the decoded UTF-8 text
 * before reading any field. The resulting PostFinanceLoginSession holds the id that Logout and the
 * transmitter send as p_sess_id.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    internal class PostFinanceSigner : IPostFinanceSigner
    {
        private readonly string VendorId = "YOUR_VENDOR_ID";
        private readonly string Version = "1.0.0";
        /// <summary>
        /// Login1Url serves the first step of both login flows and Login2Url the second; the flows
        /// differ only in the form fields they post.
        /// </summary>
        private readonly string Login1Url = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_sess.sw_login_a";
        private readonly string Login2Url = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_sess.sw_login_b";
        private readonly string LogoutUrl = EFinanceHost.Root + "/ap/ba/ef/fsw/onl_kdl_sess.sw_sess_exit";

        public async Task<IPostFinanceLoginChallenge> LoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token)
        {
            // Precondition: credentials must be a PostFinanceLoginCredentials. Any other type
            // casts to null, and the Password read below then throws NullReferenceException.
            var credentialsFull = credentials as PostFinanceLoginCredentials;

            // Only the password is validated, and before any request is made. A null, empty or
            // whitespace password raises CredentialsException, while FinanceNumber and UserId are
            // sent as given.
            if (string.IsNullOrWhiteSpace(credentialsFull.Password))
            {
                throw new CredentialsException("Missing password", CredentialsException.Errors.MissingPassword);
            }

            var formData = new Dictionary<string, string>();

            formData.Add("p_etn_nr", credentialsFull.FinanceNumber);
            formData.Add("p_userid", credentialsFull.UserId);
            formData.Add("p_passw", credentialsFull.Password);
            formData.Add("p_spr_cd", "2");
            formData.Add("p_ursprung", VendorId);
            formData.Add("p_ursprung_vers", Version);
            formData.Add("p_ss_vers_major", "7");
            formData.Add("p_ss_vers_minor", "20");
            // This is the only field that differs from MobileLoginPhase1, which sends
            // MobileSignature here and reads no CHALLENGE from the reply.
            formData.Add("p_log_ver", "PFID");

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.Login1Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            var challenge = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "CHALLENGE");
            var tempSessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_TEMP_ID");

            // TemporarySessionId is what LoginPhase2 posts back with the passcode; the challenge
            // text is handed to the caller unchanged.
            return new PostFinanceLoginChallenge(challenge, tempSessionId);
        }

        public async Task<ILoginSession> LoginPhase2(IUserConfig config, IPostFinanceLoginChallenge loginChallenge, string passcode, CancellationToken token)
        {
            // Precondition: the challenge must be the PostFinanceLoginChallenge built by
            // LoginPhase1 or rebuilt by the challenge factory. Any other implementation casts to
            // null, and reading TemporarySessionId then throws.
            var challengeFull = loginChallenge as PostFinanceLoginChallenge;

            var formData = new Dictionary<string, string>();

            formData.Add("p_passcode", passcode);
            formData.Add("p_sess_temp_id", challengeFull.TemporarySessionId);

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.Login2Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            // SESS_ID becomes the session id that Logout and every transmitter request send as
            // p_sess_id.
            var sessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_ID");

            return new PostFinanceLoginSession(sessionId);
        }

        public async Task<IPostFinanceMobileSession> MobileLoginPhase1(IUserConfig config, ILoginCredentials credentials, CancellationToken token)
        {
            // Same precondition and password check as LoginPhase1: other credential types cast to
            // null.
            var credentialsFull = credentials as PostFinanceLoginCredentials;

            if (string.IsNullOrWhiteSpace(credentialsFull.Password))
            {
                throw new CredentialsException("Missing password", CredentialsException.Errors.MissingPassword);
            }

            var formData = new Dictionary<string, string>();

            formData.Add("p_etn_nr", credentialsFull.FinanceNumber);
            formData.Add("p_userid", credentialsFull.UserId);
            formData.Add("p_passw", credentialsFull.Password);
            formData.Add("p_spr_cd", "2");
            formData.Add("p_ursprung", VendorId);
            formData.Add("p_ursprung_vers", Version);
            formData.Add("p_ss_vers_major", "7");
            formData.Add("p_ss_vers_minor", "20");
            formData.Add("p_log_ver", "MobileSignature");

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);
            var response = await RequestSubmitter.Instance.PostAsync(config, this.Login1Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            // Only SESS_TEMP_ID is read here. This flow yields no challenge, and the id is all
            // MobileLoginPhase2 needs.
            var tempSessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_TEMP_ID");

            return new PostFinanceMobileSession(tempSessionId);
        }

        public async Task<ILoginSession> MobileLoginPhase2(IUserConfig config, IPostFinanceMobileSession mobileSession, CancellationToken token)
        {
            var mobileSessionFull = mobileSession as PostFinanceMobileSession;

            var formData = new Dictionary<string, string>();

            // Only the temporary id is posted to the second-step endpoint; unlike LoginPhase2, no
            // passcode is sent.
            formData.Add("p_sess_temp_id", mobileSessionFull.TempSessionId);

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.Login2Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            var sessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_ID");

            // A null SESS_ID gives a null result instead of a session, so callers must check the
            // returned value before passing it on, for example to Logout, whose cast would then
            // yield null and throw.
            if (sessionId != null)
            {
                return new PostFinanceLoginSession(sessionId);
            }

            return null;
        }

        public async Task<bool> Logout(IUserConfig config, ILoginSession session, CancellationToken token)
        {
            // Precondition: session must be a PostFinanceLoginSession from one of the second login
            // steps.
            var sessionFull = session as PostFinanceLoginSession;
            var formData = new Dictionary<string, string>();

            formData.Add("p_sess_id", sessionFull.SessionId);

            var postdata = DataFormEncoder.Instance.EncodeAsUrl(formData);

            var response = await RequestSubmitter.Instance.PostAsync(config, this.LogoutUrl, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), postdata, token);
            var responseText = response.ToUTF8String();

            ResponseStatusChecker.Instance.CheckResponseStatus(config, responseText);

            var status = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_EXIT");

            // True only when SESS_EXIT is exactly the text 0; any other value gives false.
            return (status == "0");
        }
    }
}
