using System;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.Payment.Generation
{
    internal static class AdviceModeExtensions
    {
        /// <summary>
        /// Maps an advice mode to its upper-case code; any unlisted value gives null.
        /// </summary>
        public static string Convert(this AdviceMode mode)
        {
            switch (mode)
            {
                case AdviceMode.Noa:
                    return "NOA";
                case AdviceMode.Sia:
                    return "SIA";
                case AdviceMode.Cwd:
                    return "CWD";
                case AdviceMode.Cnd:
                    return "CND";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Case-insensitive reverse of Convert, so "cwd" and "CWD" both parse; blank or unknown
        /// input gives null rather than an error.
        /// </summary>
        public static AdviceMode? ToAdviceMode(this string mode)
        {
            if (string.IsNullOrWhiteSpace(mode))
            {
                return null;
            }

            switch (mode.ToUpperInvariant())
            {
                case "NOA":
                    return AdviceMode.Noa;
                case "SIA":
                    return AdviceMode.Sia;
                case "CWD":
                    return AdviceMode.Cwd;
                case "CND":
                    return AdviceMode.Cnd;
                default:
                    return null;
            }
        }
    }
}
