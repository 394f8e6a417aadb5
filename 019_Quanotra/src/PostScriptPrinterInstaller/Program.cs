using System;
using System.Diagnostics;
using Quanotra.CresusToolkit.Internal;
using System.Threading;
using Microsoft.Win32;

namespace Quanotra.PostScriptPrinterInstaller
{
    /// <summary>
    /// Optionally removes the old MSI package and repairs its file associations, then installs the
    /// printer, elevating first when needed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length >= 1)
            {
                if (args[0] == "-uninstall-old-msi")
                {
                    //  On démarre cette instance avec ce paramètre spécial pour
                    //  désinstaller l'ancien installeur MSI. Sa désinstallation
                    //  détruit dans HKCR les associations des fichiers suivants,
                    //  qu'il faut donc réécrire ensuite:
                    //  - .crbatch
                    //  - .ytbatch
                    //  - .ytticket

                    //  Il faut aussi corriger les commandes d'ouverture de ces
                    //  trois clés.
                    //  
                    //  Example:
                    //
                    //      HKEY_CLASSES_ROOT
                    //      +-- QuanotraCRBATCH
                    //          +-- shell
                    //              +-- open
                    //                  +-- command: "C:\Program Files\Quanotra\Applications\CrBatch.exe" "%*"

                    //  Il faut remplacer "%*" par "%1" "%2" ... "%9"

                    // The elevated copy gets this argument and a second one, so it never
                    // relaunches itself again.
                    if (!Elevator.IsUserAnAdministrator && args.Length == 1)
                    {
                        Elevator.LaunchElevated(args[0] + " -elevated");
                        return;
                    }

                    Console.WriteLine("Uninstalling old MSI");
                    // The /x option uninstalls the product with this code, and /quiet runs it
                    // without a user interface.
                    var p = Process.Start("MsiExec.exe", "/quiet /x {B23A0252-C928-4F12-8CEC-B65CBF96E2E2}");

                    if (p != null)
                    {
                        Console.WriteLine("Please wait, uninstall in progress...");
                        p.WaitForExit();
                        Console.WriteLine("Uninstall finished. Patching registry values for file associations.");
                        // A short pause before rewriting the extension keys that the uninstall
                        // removed.
                        Thread.Sleep(500);
                        Program.WriteHKCRStringValue(@".crbatch", "", "QuanotraCRBATCH");
                        Program.WriteHKCRStringValue(@".ytbatch", "", "QuanotraYTBATCH");
                        Program.WriteHKCRStringValue(@".ytticket", "", "QuanotraYTTICKET");
                    }

                    // The commands are patched even when MsiExec could not be started, so a
                    // damaged command is still repaired.
                    Program.PatchHKCRStringValue(@"QuanotraCRBATCH\shell\open\command");
                    Program.PatchHKCRStringValue(@"QuanotraYTBATCH\shell\open\command");
                    Program.PatchHKCRStringValue(@"QuanotraYTTICKET\shell\open\command");
                }
            }

            // Nothing more is done when the printer already exists, so this check must pass
            // without elevation.
            if (PrinterInstaller.IsPrinterInstalled())
            {
                return;
            }

            //  Vérifie s'il on est élevé.
            if (!Elevator.IsUserAnAdministrator)
            {
                // The MSI step elevates on its own above, so this copy only installs the printer.
                Elevator.LaunchElevated(System.Environment.CommandLine);
                return;
            }

            PrinterInstaller.InstallPrinter();
        }


        // Patch une valeur dans HKCR.
        // [Microsoft.Win32.Registry.ClassesRoot]
        // [Microsoft.Win32.Registry.CurrentUser\Software\Classes]
        // [Microsoft.Win32.Registry.LocalMachine\Software\Classes]
        // [Microsoft.Win32.Registry.Users\[sid]_Classes]
        private static void PatchHKCRStringValue(string path)
        {
            var value = Program.ReadHKCRStringValue(path, "");
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (value.Contains("\"%*\""))
            {
                // A single quoted "%*" becomes nine quoted arguments, "%1" through "%9"; any
                // further arguments are not passed on.
                value = value.Replace("\"%*\"", "\"%1\" \"%2\" \"%3\" \"%4\" \"%5\" \"%6\" \"%7\" \"%8\" \"%9\"");
                Program.WriteHKCRStringValue(path, "", value);
            }
        }

        private static string ReadHKCRStringValue(string path, string name)
        {
            // A missing key or value gives null, and a value that is not a plain string throws
            // NotSupportedException.
            using (var key = Registry.ClassesRoot.OpenSubKey(path))
            {
                if (key == null)
                {
                    return null;
                }

                var value = key.GetValue(name);

                if (value == null)
                {
                    return null;
                }

                var valueKind = key.GetValueKind(name);

                if (valueKind != RegistryValueKind.String)
                {
                    throw new System.NotSupportedException("Unsupported value type");
                }

                return (string) value;
            }
        }

        private static bool WriteHKCRStringValue(string path, string name, string value)
        {
            using (var key = Registry.ClassesRoot.CreateSubKey(path))
            {
                if (key == null)
                {
                    Trace.WriteLine("Could not write to " + path);
                    return false;
                }

                key.SetValue(name, value, RegistryValueKind.String);
                return true;
            }
        }
    }
}
