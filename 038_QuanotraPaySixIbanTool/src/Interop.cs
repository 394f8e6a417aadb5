/*
 * Declares the native IBAN kernel entry points twice, once for the 32-bit and once for the 64-bit
 * library. Wrappers pick one by process bitness. SetDllDirectory is imported to set the DLL search
 * directory. Callers pass StringBuilder buffers for the native side to fill, together with their
 * capacities.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Quanotra.Pay.SixIbanTool
{
    internal static class Interop
    {
        /// <summary>
        /// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error after a
        /// false return.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool SetDllDirectory(string pathName);

        /// <summary>
        /// Binds IBANKernel.dll with cdecl and ANSI strings. By default the bool result is
        /// marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        private static class Interop32
        {
            [DllImport("IBANKernel.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern bool IT_IBANVersion(
                ref int major,
                ref int minor,
                StringBuilder validThru,
                int validThruLen);

            [DllImport("IBANKernel.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int IT_IBANConvert(
                string accountNumber,
                string instituteId,
                StringBuilder iban,
                int ibanLength,
                StringBuilder bc,
                int bcLength,
                StringBuilder pc,
                int pcLength,
                StringBuilder reserved = null,
                int reservedLength = 0);
        }

        /// <summary>
        /// Same signatures as Interop32, but bound to IBANKernel64.dll.
        /// </summary>
        private static class Interop64
        {
            [DllImport("IBANKernel64.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern bool IT_IBANVersion(
                ref int major,
                ref int minor,
                StringBuilder validThru,
                int validThruLen);

            [DllImport("IBANKernel64.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern int IT_IBANConvert(
                string accountNumber,
                string instituteId,
                StringBuilder iban,
                int ibanLength,
                StringBuilder bc,
                int bcLength,
                StringBuilder pc,
                int pcLength,
                StringBuilder reserved = null,
                int reservedLength = 0);
        }

        /// <summary>
        /// A process can only load native libraries of its own bitness, so the choice follows
        /// Is64BitProcess. Because P/Invoke binds on first call, the other library is never loaded.
        /// </summary>
        public static bool IT_IBANVersion(
                ref int major,
                ref int minor,
                StringBuilder validThru,
                int validThruLen)
        {
            if (System.Environment.Is64BitProcess)
            {
                return Interop64.IT_IBANVersion(ref major, ref minor, validThru, validThruLen);
            }
            else
            {
                return Interop32.IT_IBANVersion(ref major, ref minor, validThru, validThruLen);
            }
        }

        /// <summary>
        /// Returns the kernel's result code unchanged. The reserved buffer defaults to null with
        /// length 0, and IbanKernel never passes it.
        /// </summary>
        public static int IT_IBANConvert(
                string accountNumber,
                string instituteId,
                StringBuilder iban,
                int ibanLength,
                StringBuilder bc,
                int bcLength,
                StringBuilder pc,
                int pcLength,
                StringBuilder reserved = null,
                int reservedLength = 0)
        {
            if (System.Environment.Is64BitProcess)
            {
                return Interop64.IT_IBANConvert(accountNumber, instituteId, iban, ibanLength, bc, bcLength, pc, pcLength, reserved, reservedLength);
            }
            else
            {
                return Interop32.IT_IBANConvert(accountNumber, instituteId, iban, ibanLength, bc, bcLength, pc, pcLength, reserved, reservedLength);
            }
        }
    }
}
