/*
 * Models protocol return codes as values compared by their six-character code alone. Known codes
 * exist once as static instances, and ToReturnCode finds them through the dictionary, copying an
 * instance only when a text or argument must be added. Unknown codes become new instances with no
 * symbolic name. GetText turns a code into a message, and ThrowException raises it as an
 * EbicsException.
 */
using Quanotra.Ebics.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace Quanotra.Ebics.Core.Exceptions
{
    public sealed class ReturnCode
      : IEquatable<ReturnCode>
    {
        /// <summary>
        /// Static initializers run in declaration order, so these fields must stay above the
        /// dictionary; if they were moved below it, the dictionary would store null values.
        /// </summary>
        public static ReturnCode EBICS_OK = new ReturnCode("000000", "EBICS_OK");
        public static ReturnCode EBICS_DOWNLOAD_POSTPROCESS_DONE = new ReturnCode("011000", "EBICS_DOWNLOAD_POSTPROCESS_DONE");
        public static ReturnCode EBICS_DOWNLOAD_POSTPROCESS_SKIPPED = new ReturnCode("011001", "EBICS_DOWNLOAD_POSTPROCESS_SKIPPED");
        public static ReturnCode EBICS_TX_SEGMENT_NUMBER_UNDERRUN = new ReturnCode("011101", "EBICS_TX_SEGMENT_NUMBER_UNDERRUN");
        public static ReturnCode EBICS_AUTHENTICATION_FAILED = new ReturnCode("061001", "EBICS_AUTHENTICATION_FAILED");
        public static ReturnCode EBICS_INVALID_REQUEST = new ReturnCode("061002", "EBICS_INVALID_REQUEST");
        public static ReturnCode EBICS_INTERNAL_ERROR = new ReturnCode("061099", "EBICS_INTERNAL_ERROR");
        public static ReturnCode EBICS_TX_RECOVERY_SYNC = new ReturnCode("061101", "EBICS_TX_RECOVERY_SYNC");
        public static ReturnCode EBICS_NO_DOWNLOAD_DATA_AVAILABLE = new ReturnCode("090005", "EBICS_NO_DOWNLOAD_DATA_AVAILABLE");
        public static ReturnCode EBICS_INVALID_USER_OR_USER_STATE = new ReturnCode("091002", "EBICS_INVALID_USER_OR_USER_STATE");
        public static ReturnCode EBICS_USER_UNKNOWN = new ReturnCode("091003", "EBICS_USER_UNKNOWN");
        public static ReturnCode EBICS_INVALID_USER_STATE = new ReturnCode("091004", "EBICS_INVALID_USER_STATE");
        public static ReturnCode EBICS_INVALID_ORDER_TYPE = new ReturnCode("091005", "EBICS_INVALID_ORDER_TYPE");
        public static ReturnCode EBICS_UNSUPPORTED_ORDER_TYPE = new ReturnCode("091006", "EBICS_UNSUPPORTED_ORDER_TYPE");
        public static ReturnCode EBICS_USER_AUTHENTICATION_REQUIRED = new ReturnCode("091007", "EBICS_USER_AUTHENTICATION_REQUIRED");
        public static ReturnCode EBICS_BANK_PUBKEY_UPDATE_REQUIRED = new ReturnCode("091008", "EBICS_BANK_PUBKEY_UPDATE_REQUIRED");
        public static ReturnCode EBICS_SEGMENT_SIZE_EXCEEDED = new ReturnCode("091009", "EBICS_SEGMENT_SIZE_EXCEEDED");
        public static ReturnCode EBICS_TX_UNKNOWN_TXID = new ReturnCode("091101", "EBICS_TX_UNKNOWN_TXID");
        public static ReturnCode EBICS_TX_ABORT = new ReturnCode("091102", "EBICS_TX_ABORT");
        public static ReturnCode EBICS_TX_MESSAGE_REPLAY = new ReturnCode("091103", "EBICS_TX_MESSAGE_REPLAY");
        public static ReturnCode EBICS_TX_SEGMENT_NUMBER_EXCEEDED = new ReturnCode("091104", "EBICS_TX_SEGMENT_NUMBER_EXCEEDED");
        public static ReturnCode EBICS_ORDERID_ALREADY_EXISTS = new ReturnCode("091115", "EBICS_ORDERID_ALREADY_EXISTS");
        public static ReturnCode EBICS_MAX_TRANSACTIONS_EXCEEDED = new ReturnCode("091119", "EBICS_MAX_TRANSACTIONS_EXCEEDED");
        public static ReturnCode EBICS_X509_CERTIFICATE_NOT_VALID_YET = new ReturnCode("091209", "EBICS_X509_CERTIFICATE_NOT_VALID_YET");
        public static ReturnCode EBICS_SIGNATURE_VERIFICATION_FAILED = new ReturnCode("091301", "EBICS_SIGNATURE_VERIFICATION_FAILED");

        /// <summary>
        /// Each key repeats its instance's code; a duplicate key here would throw while the type is
        /// being initialized.
        /// </summary>
        private static Dictionary<String, ReturnCode> returnCodes = new Dictionary<String, ReturnCode>()
        {
            { "000000", ReturnCode.EBICS_OK },
            { "011000", ReturnCode.EBICS_DOWNLOAD_POSTPROCESS_DONE },
            { "011001", ReturnCode.EBICS_DOWNLOAD_POSTPROCESS_SKIPPED },
            { "011101", ReturnCode.EBICS_TX_SEGMENT_NUMBER_UNDERRUN },
            { "061001", ReturnCode.EBICS_AUTHENTICATION_FAILED },
            { "061002", ReturnCode.EBICS_INVALID_REQUEST },
            { "061099", ReturnCode.EBICS_INTERNAL_ERROR },
            { "061101", ReturnCode.EBICS_TX_RECOVERY_SYNC },
            { "090005", ReturnCode.EBICS_NO_DOWNLOAD_DATA_AVAILABLE },
            { "091002", ReturnCode.EBICS_INVALID_USER_OR_USER_STATE },
            { "091003", ReturnCode.EBICS_USER_UNKNOWN },
            { "091004", ReturnCode.EBICS_INVALID_USER_STATE },
            { "091005", ReturnCode.EBICS_INVALID_ORDER_TYPE },
            { "091006", ReturnCode.EBICS_UNSUPPORTED_ORDER_TYPE },
            { "091007", ReturnCode.EBICS_USER_AUTHENTICATION_REQUIRED },
            { "091008", ReturnCode.EBICS_BANK_PUBKEY_UPDATE_REQUIRED },
            { "091009", ReturnCode.EBICS_SEGMENT_SIZE_EXCEEDED },
            { "091101", ReturnCode.EBICS_TX_UNKNOWN_TXID },
            { "091102", ReturnCode.EBICS_TX_ABORT },
            { "091103", ReturnCode.EBICS_TX_MESSAGE_REPLAY },
            { "091104", ReturnCode.EBICS_TX_SEGMENT_NUMBER_EXCEEDED },
            { "091115", ReturnCode.EBICS_ORDERID_ALREADY_EXISTS },
            { "091119", ReturnCode.EBICS_MAX_TRANSACTIONS_EXCEEDED },
            { "091209", ReturnCode.EBICS_X509_CERTIFICATE_NOT_VALID_YET },
            { "091301", ReturnCode.EBICS_SIGNATURE_VERIFICATION_FAILED }
        };

        /// <summary>
        /// When text is not null it overrides the resource message in GetText.
        /// </summary>
        private String code;
        private String symbol;
        private String text;

        private ReturnCode(String code, String symbol, String text = null, String argument = null)
        {
            this.code = code;
            this.symbol = symbol;
            this.text = text;
            this.Argument = argument;
        }

        /// <summary>
        /// Returns this when the text is unchanged, null or empty, so the shared static instances
        /// are never altered here and a copy is made only for a new text.
        /// </summary>
        private ReturnCode WithText(String text)
        {
            if ((this.text == text) || String.IsNullOrEmpty(text))
            {
                return this;
            }
            else
            {
                return new ReturnCode(this.code, this.symbol, text, this.Argument);
            }
        }
        /// <summary>
        /// Same rule as WithText, applied to the argument; when chained after WithText, the copy
        /// keeps any text set there.
        /// </summary>
        private ReturnCode WithArgument(String argument)
        {
            if ((this.Argument == argument) || String.IsNullOrEmpty(argument))
            {
                return this;
            }
            else
            {
                return new ReturnCode(this.code, this.symbol, this.text, argument);
            }
        }

        /// <summary>
        /// Compares Code through null-conditional access, so two nulls are equal, and a null
        /// against an instance compares null with that instance's code.
        /// </summary>
        public static bool operator ==(ReturnCode a, ReturnCode b)
        {
            return a?.Code == b?.Code;
        }

        public static bool operator !=(ReturnCode a, ReturnCode b)
        {
            return a?.Code != b?.Code;
        }

        /// <summary>
        /// For example, "091005" with text "x" returns a copy of EBICS_INVALID_ORDER_TYPE carrying
        /// "x" that still equals the static instance, while "123456" returns a new instance whose
        /// SymbolicName is null; a null code throws ArgumentNullException from the dictionary
        /// lookup.
        /// </summary>
        public static ReturnCode ToReturnCode(String code, String text = null, String argument = null)
        {
            ReturnCode returnCode;
            if (ReturnCode.returnCodes.TryGetValue(code, out returnCode))
            {
                return returnCode.WithText(text).WithArgument(argument);
            }
            else
            {
                return new ReturnCode(code, null, text, argument);
            }
        }

        /// <summary>
        /// Wraps this instance, with its text and argument, in an EbicsException and throws it, so
        /// the method never returns normally.
        /// </summary>
        public void ThrowException()
        {
            throw new EbicsException(this);
        }

        public bool Ok
        {
            get
            {
                // The code test comes first, so the symbolic name is read only for "000000", whose
                // instances all come from the dictionary entry named EBICS_OK; an unknown code,
                // whose name is null, fails on the code test.
                return this.Code == ReturnCode.EBICS_OK.Code && this.SymbolicName.Contains("EBICS_OK");
            }
        }

        public String Code
        {
            get
            {
                return this.code;
            }
        }

        public String SymbolicName
        {
            get
            {
                return this.symbol;
            }
        }

        public String Argument { get; }

        /// <summary>
        /// Uses the stored text, or else the resource string keyed by the code, and prefixes a
        /// non-empty argument, so argument "A1" with text "failed" gives "A1: failed".
        /// </summary>
        public String GetText(IConfiguration configuration)
        {
            var txt = this.text ?? configuration.Res.GetString(this.code);
            if (!String.IsNullOrEmpty(this.Argument))
            {
                return this.Argument + ": " + txt;
            }
            else
            {
                return txt;
            }
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ReturnCode);
        }

        /// <summary>
        /// The null test runs the overloaded != operator, which compares codes, and equality then
        /// rests on Code alone, matching GetHashCode.
        /// </summary>
        public bool Equals(ReturnCode other)
        {
            return other != null &&
                   this.Code == other.Code;
        }

        /// <summary>
        /// The hash comes from Code only, so copies made by WithText or WithArgument hash and
        /// compare the same as their static instance.
        /// </summary>
        public override int GetHashCode()
        {
            return -434485196 + EqualityComparer<string>.Default.GetHashCode(this.Code);
        }
    }
}
