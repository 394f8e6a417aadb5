/*
 * Installs and removes a PostScript-based PDF printer through the Windows print spooler API.
 * Installation runs in a fixed order: it looks up the driver directory for the detected
 * environment, copies the matching embedded driver files there, registers the driver at level 3,
 * then adds a printer using that driver at level 2 on the FILE: port. Both the environment string
 * and the resource folder follow Is64Bit, which treats a 32-bit process on 64-bit Windows as
 * 64-bit. Presence checks and removal both open the printer by name with full access, and removal
 * also tries to drop the driver.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Text;

namespace Quanotra.PostScriptPrinterInstaller
{
    public static class PdfPrinter
    {
        #region Constantes

        /// <summary>
        /// Same driver name is given to AddPrinterDriver, AddPrinter and DeletePrinterDriver, so
        /// all three calls refer to one driver entry.
        /// </summary>
        private const string QuanotraPdfPrinter = "Quanotra PDF Printer";
        private const string QuanotraPdfComment = "Quanotra PDF YellowTools Suite Printer";

        #endregion

        public static bool InstallPdfPrinter(string printerName)
        {
            //  Récupère le répertoire contenant les drivers d'imprimantes.
            string driverPath = PdfPrinter.GetPrinterDriverPath();
            Trace.WriteLine(string.Format("Driver directory: {0}", driverPath));

            //  Copie les fichiers du driver d'imprimante.
            var arch = PdfPrinter.Is64Bit() ? "x64drivers" : "x86drivers";
            // Only resources under the x64drivers or x86drivers folder of the Resources namespace
            // are copied; files already present in the driver directory are kept as they are.
            PdfPrinter.CopyFiles("Quanotra.PostScriptPrinterInstaller.Resources." + arch, driverPath);

            //  Installe le driver d'imprimante.
            PdfPrinter.WindowsApi.DRIVER_INFO_3 driverInfo = PdfPrinter.GetWindowsDriverInfo(PdfPrinter.QuanotraPdfPrinter);
            // The return value is only traced, so the printer is added even when driver
            // registration reports an error; the method's result reflects AddPrinter alone.
            int err = PdfPrinter.WindowsApi.AddPrinterDriver(null, 3, driverInfo);
            Trace.WriteLine(string.Format("Installation result : {0:X8}", err));

            //  Installe l'imprimante PDF en utilisant les détails du driver Quanotra.
            return PdfPrinter.InstallPrinter(printerName, PdfPrinter.QuanotraPdfPrinter, PdfPrinter.QuanotraPdfComment);
        }

        public static bool HasInstalledPdfPrinter(string printerName)
        {
            IntPtr handle;
            // Returns true only if the name can be opened with full access; the handle is closed
            // at once because it serves only as a probe.
            var pd = new WindowsApi.PRINTER_DEFAULTS { DesiredAccess = PdfPrinter.WindowsApi.PRINTER_ALL_ACCESS };
            if (WindowsApi.OpenPrinter(printerName, out handle, pd))
            {
                PdfPrinter.WindowsApi.ClosePrinter(handle);
                return true;
            }
            return false;
        }

        public static bool UninstallPdfPrinter(string printerName)
        {
            IntPtr handle;
            var pd = new WindowsApi.PRINTER_DEFAULTS { DesiredAccess = PdfPrinter.WindowsApi.PRINTER_ALL_ACCESS };
            if (WindowsApi.OpenPrinter(printerName, out handle, pd))
            {
                bool removed = WindowsApi.DeletePrinter(handle);
                // Read straight after DeletePrinter, because with SetLastError on, the following
                // ClosePrinter call would replace the last error.
                int errCode = Marshal.GetLastWin32Error();
                bool closed = PdfPrinter.WindowsApi.ClosePrinter(handle);

                Trace.WriteLine(string.Format ("UninstallPdfPrinter: DeletePrinter={0}, error code={1:X8}, ClosePrinter={2}", removed, errCode, closed));

                //  Supprime le driver d'imprimante. On ne peut pas supprimer le
                //  driver s'il y a encore des imprimantes qui l'utilisent.
                WindowsApi.DeletePrinterDriver(null, PdfPrinter.GetPrinterDriverEnvironment(), PdfPrinter.QuanotraPdfPrinter);

                // The result comes from DeletePrinter only; the driver removal outcome is neither
                // traced nor returned, and neither step runs when the printer cannot be opened.
                return removed;
            }
            return false;
        }
        /// <summary>
        /// Adds a local printer at level 2 and reports success only when AddPrinter returns a
        /// non-zero handle. That handle is closed at once, since no further call uses it.
        /// </summary>
        private static bool InstallPrinter(string printerName, string driverName, string comment)
        {
            //  Prépare la structure d'installation d'une imprimante.
            WindowsApi.PRINTER_INFO_2 i2 = new WindowsApi.PRINTER_INFO_2()
            {
                pPrinterName = printerName,
                pDriverName = driverName,
                pPrintProcessor = "WinPrint",
                pPortName = "FILE:",                                // le port "OUTPUT" serait interprété comme COM5
                pComment = comment,
                pShareName = null,
                pDatatype = "RAW",
                Priority = 1,
                DefaultPriority = 1,
                Attributes = 0,
            };

            //  Installe une nouvelle imprimante dans le système en utilisant le level 2.
            IntPtr handle = WindowsApi.AddPrinter(null, 2, i2);
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            PdfPrinter.WindowsApi.ClosePrinter(handle);
            return true;
        }

        #region Private methods

        /// <summary>
        /// Gives one environment string for locating the driver directory, describing the driver
        /// and deleting it, so all three target the same architecture.
        /// </summary>
        private static string GetPrinterDriverEnvironment()
        {
            //  Sous Windows 32-bit, le nom de l'environnement est "Windows NT x86".
            //  Sous Windows 64-bit, le nom de l'environnement est "Windows x64".
            if (!PdfPrinter.Is64Bit())
            {
                return "Windows NT x86";
            }
            else
            {
                return "Windows x64";
            }
        }

        private static string GetPrinterDriverPath()
        {
            // Récupère le répertoire des drivers d'imprimantes.
            StringBuilder sb = new StringBuilder (500);
            int count = 0;
            // The buffer capacity is passed as its size; neither the return value nor the required
            // size written to count is examined.
            PdfPrinter.WindowsApi.GetPrinterDriverDirectory (null, PdfPrinter.GetPrinterDriverEnvironment(), 1, sb, sb.Capacity, out count);
            return sb.ToString ();
        }


        private static void CopyFiles(string source, string target)
        {
            //  Copie tous les fichiers stockés dans ce projet (avec le préfixe 'source')
            //  vers le répertoire spécifié (target).
            Assembly assembly = Assembly.GetExecutingAssembly();

            foreach (var name in assembly.GetManifestResourceNames())
            {
                if (name.StartsWith(source))
                {
                    // Skips the prefix and the dot after it. For example, prefix
                    // "...Resources.x86drivers" and name "...Resources.x86drivers.FILE.DLL" give
                    // "FILE.DLL".
                    var shortName = name.Substring(source.Length + 1);
                    var target2 = Path.Combine(target, Path.GetFileName(shortName));

                    // An existing file is never overwritten, so a second install keeps whatever
                    // copy is already in the driver directory.
                    if (!File.Exists(target2))
                    {
                        using (var stream = assembly.GetManifestResourceStream(name))
                        {
                            // The whole resource is read into one buffer sized from the stream
                            // length and then written out in a single call.
                            var data = new byte[stream.Length];
                            stream.Read(data, 0, data.Length);
                            File.WriteAllBytes(target2, data);
                        }
                    }
                }
            }
        }

        private static bool Is64Bit()
        {
            // A pointer size of 8 means a 64-bit process. Otherwise the WOW64 check catches a
            // 32-bit process on 64-bit Windows: a 4-byte pointer with IsWow64Process true still
            // selects x64.
            return (IntPtr.Size == 8) || Is32BitProcessOn64BitProcessor();
        }

        private static bool Is32BitProcessOn64BitProcessor()
        {
            // Détermine s'il s'agit d'un processus 32 bits sous Windows 64 bits.
            bool retVal;
            PdfPrinter.WindowsApi.IsWow64Process (Process.GetCurrentProcess ().Handle, out retVal);
            return retVal;
        }

        private static WindowsApi.DRIVER_INFO_3 GetWindowsDriverInfo(string driverName)
        {
            // File entries are bare names, resolved in the driver directory that CopyFiles filled.
            // pDependentFiles is a list of null-terminated names closed by an extra null, hence
            // the two terminators after the single entry.
            return new WindowsApi.DRIVER_INFO_3()
            {
                cVersion = 3,
                pDependentFiles = "PSCRIPT.NTF" + '\0' + '\0',
                pConfigFile = "PS5UI.DLL",
                pDriverPath = "PSCRIPT5.DLL",
                pEnvironment = PdfPrinter.GetPrinterDriverEnvironment(),
                pHelpFile = "PSCRIPT.HLP",
                pDataFile = "QUANOTRA1.PPD",
                pName = driverName,
                pDefaultDataType = "RAW",
                pMonitorName = "",
            };
        }

        #endregion

        /// <summary>
        /// In these P/Invoke declarations the structure types are declared as classes, so each is
        /// passed to native code as a pointer to its sequential layout.
        /// </summary>
        private static class WindowsApi
        {
            public const int PRINTER_ACCESS_ADMINISTER = 4;
            public const int PRINTER_ACCESS_USE        = 8;

            public const int STANDARD_RIGHTS_REQUIRED  = 0x000F0000;
            /// <summary>
            /// Evaluates to 0x000F0000 | 4 | 8 = 0x000F000C.
            /// </summary>
            public const int PRINTER_ALL_ACCESS        = (STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE);

            //  Récupérent si on exécute in processus 32 bits sous Windows 32 ou 64 bits.
            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs (UnmanagedType.Bool)]
            public static extern bool IsWow64Process([In] IntPtr hProcess, out bool lpSystemInfo);

            // Installe un driver spécifiant.
            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern int AddPrinterDriver(string pName, int level, DRIVER_INFO_3 pDriverInfo);

            // Supprime un driver d'imprimante.
            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern int DeletePrinterDriver(string pName, string pEnvironment, string pDriverName);

            // Récupère le nom du directory des drivers d'imprimantes.
            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern int GetPrinterDriverDirectory(string pName, string pEnvironment, Int32 level,
                [Out]StringBuilder pDriverDirectory, Int32 cbBuf, out Int32 pcbNeeded);

            // Add a new printer to the system using level 2 PRINTER_INFO_2.
            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern IntPtr AddPrinter(
                [In] string pName,
                [In] UInt32 Level,
                [In] PRINTER_INFO_2 pPrinter);

            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool OpenPrinter(string printerName, out IntPtr handle, PRINTER_DEFAULTS printerDefaults);

            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool ClosePrinter(IntPtr handle);

            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern bool DeletePrinter(IntPtr handle);

            // These structures were found on MSDN:
            // http://msdn.microsoft.com/en-us/library/cc244710.aspx

            // Specifies the printer driver to be installed.
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public class DRIVER_INFO_3
            {
                /// <summary>
                /// Field order mirrors the native structure and must not change, since sequential
                /// layout maps each field by position.
                /// </summary>
                public Int32 cVersion;
                public string pName;
                public string pEnvironment;
                public string pDriverPath;
                public string pDataFile;
                public string pConfigFile;
                public string pHelpFile;
                public string pDependentFiles;
                public string pMonitorName;
                public string pDefaultDataType;
            }

            // Specifies the printer to be installed.
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public class PRINTER_INFO_2
            {
                /// <summary>
                /// Same positional rule as above; members left unset marshal as null strings, zero
                /// pointers or zero counts.
                /// </summary>
                public string pServerName;
                public string pPrinterName;
                public string pShareName;
                public string pPortName;
                public string pDriverName;
                public string pComment;
                public string pLocation;
                public IntPtr pDevMode;
                public string pSepFile;
                public string pPrintProcessor;
                public string pDatatype;
                public string pParameters;
                public IntPtr pSecurityDescriptor;
                public uint Attributes;
                public uint Priority;
                public uint DefaultPriority;
                public uint StartTime;
                public uint UntilTime;
                public uint Status;
                public uint cJobs;
                public uint AveragePPM;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public class PRINTER_DEFAULTS
            {
                /// <summary>
                /// Every member except DesiredAccess keeps its default, so the data type and device
                /// mode go to the spooler as null.
                /// </summary>
                public string pDataType;
                public DEVMODE pDevMode;
                public int DesiredAccess;
            }

            /// <summary>
            /// Declared with no fields and referenced only as the pDevMode member above, which
            /// stays null.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public class DEVMODE
            {
            }
        }
    }
}
