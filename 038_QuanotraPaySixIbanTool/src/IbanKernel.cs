/*
 * Wraps the native IBAN kernel. Each instance converts an account number and complement into an
 * IBAN, an Iid and a PC string in its constructor and keeps the result code. Convert makes the
 * native call and turns code 31 into an exception. For codes 23 and 11 it rebuilds one specific
 * 27-character account shape. Version queries the kernel again on every read.
 */
using System;
using System.Text;

namespace Quanotra.Pay.SixIbanTool
{
    public sealed class IbanKernel
    {
        public IbanKernel(string accountNumber, string accountComplement)
        {
            // Nulls become empty strings so Convert can read Length and call StartsWith without
            // null checks.
            this.AccountNumber = accountNumber ?? "";
            this.AccountComplement = accountComplement ?? "";

            // The native conversion runs here, so constructing an instance can throw and needs the
            // kernel library to be loadable.
            var result = Convert(this.AccountNumber, this.AccountComplement);

            Iban = result.iban;
            this.Iid = result.iid;
            this.PC = result.pc;
            this.ResultCode = result.resultCode;
        }

        public string AccountNumber { get; }

        public string AccountComplement { get; }

        public string Iban { get; }

        public string Iid { get; }

        public string PC { get; }

        public int ResultCode { get; }

        public static string Version
        {
            get
            {
                return GetIbanKernelVersion();
            }
        }

        private static string GetIbanKernelVersion()
        {
            var major = 0;
            var minor = 0;

            var validThru = new StringBuilder(32);
            var validThruLen = validThru.Capacity;

            if (!Interop.IT_IBANVersion(ref major, ref minor, validThru, validThruLen))
            {
                throw new InvalidOperationException("IBANKernel.dll cannot be initialized");
            }

            return $"{major >> 16}.{major & 0xFFFF}.{minor >> 16}.{minor & 0xFFFF}";
        }

        public static void Configure(string rootPath)
        {
            Setup.Configure(rootPath);
        }

        private static (string iban, string iid, string pc, int resultCode) Convert(string account, string complement)
        {
            // Each buffer's capacity is passed alongside it as the length the native call may
            // write.
            var ibanBuf = new StringBuilder(64);
            var iidBuf = new StringBuilder(32);
            var pcBuf = new StringBuilder(32);

            var resultCode = Interop.IT_IBANConvert(
                account, complement,
                ibanBuf, ibanBuf.Capacity,
                iidBuf, iidBuf.Capacity,
                pcBuf, pcBuf.Capacity);

            if (resultCode == 31)
            {
                throw new InvalidOperationException("IBANKernel.dll expired and must be replaced by a newer version; see https://www.six-interbank-clearing.com/en/home/standardization/iban/iban-tool.html");
            }

            // Codes 23 and 11 get a second attempt only when the account has 27 characters and the
            // complement has 9 starting with "07". Example: complement "071234567" becomes
            // "12345", and the new account is SynthesizeIban of "CH00" + "12345" + the account's
            // characters 14 to 25.
            if (resultCode == 23 || resultCode == 11)
            {
                if (account.Length == 27 && complement.Length == 9 && complement.StartsWith("07", StringComparison.Ordinal))
                {
                    complement = complement.Substring(2, 5);
                    account = Pay.SixIbanTool.Iban.SynthesizeIban($"CH00{complement}" + account.Substring(14, 12));

                    // For code 11 the synthesized IBAN and the short complement are returned
                    // directly as IBAN and Iid, with an empty PC and code 11 kept.
                    if (resultCode == 11)
                    {
                        return (account, complement, "", resultCode);
                    }

                    // For code 23 the kernel runs again on the rebuilt values, and its refilled
                    // buffers and new code become the result.
                    resultCode = Interop.IT_IBANConvert(
                        account, complement,
                        ibanBuf, ibanBuf.Capacity,
                        iidBuf, iidBuf.Capacity,
                        pcBuf, pcBuf.Capacity);
                }
            }

            return (ibanBuf.ToString(), iidBuf.ToString(), pcBuf.ToString(), resultCode);
        }
    }
}
