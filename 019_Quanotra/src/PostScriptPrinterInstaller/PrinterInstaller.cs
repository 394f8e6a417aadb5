/*
 * Hooks printer setup into the .NET installer pipeline and also exposes it for direct calls. The
 * four lifecycle overrides only trace around the base behaviour; the actual work happens in
 * OnAfterInstall, which calls InstallPrinter once Install has finished. InstallPrinter checks for
 * a printer named "PostScript", records an install counter in the registry, then installs the
 * printer. It catches and traces any exception, so a printer failure does not fail the hosting
 * installation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;

namespace Quanotra.PostScriptPrinterInstaller
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil discover and run this class.
    /// </summary>
    [RunInstaller (true)]
    public class PrinterInstaller : Installer
    {
        private IContainer components;

        public PrinterInstaller()
        {
            InitializeComponent ();
        }

        public override void Install (IDictionary stateSaver)
        {
            Trace.WriteLine ("Before Install");
            base.Install (stateSaver);
            Trace.WriteLine ("After Install");
        }

        public override void Commit (IDictionary savedState)
        {
            Trace.WriteLine ("Before Commit");
            base.Commit (savedState);
            Trace.WriteLine ("After Commit");
        }

        public override void Rollback (IDictionary savedState)
        {
            Trace.WriteLine ("Before Rollback");
            base.Rollback (savedState);
            Trace.WriteLine ("After Rollback");
        }

        public override void Uninstall (IDictionary savedState)
        {
            Trace.WriteLine ("Before Uninstall");
            base.Uninstall (savedState);
            Trace.WriteLine ("After Uninstall");
        }

        protected override void OnAfterInstall (IDictionary savedState)
        {
            base.OnAfterInstall (savedState);
            // Runs after base.Install has completed; no exception escapes here because
            // InstallPrinter catches them all.
            PrinterInstaller.InstallPrinter ();
        }

        public static bool IsPrinterInstalled()
        {
            return PdfPrinter.HasInstalledPdfPrinter ("PostScript");
        }

        public static void InstallPrinter()
        {
            Trace.WriteLine ("On AfterInstall");

            try
            {
                if (PrinterInstaller.IsPrinterInstalled ())
                {
                    Trace.WriteLine ("PostScript printer already installed");
                }
                else
                {
                    Trace.WriteLine ("PostScript printer is being installed");
                    // Written before the printer install, so the value "1" is stored even if
                    // installation then fails; the install result itself is ignored.
                    PrinterInstaller.SetInstallCounter (1);
                    PdfPrinter.InstallPdfPrinter ("PostScript");
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception thrown: " + e.Message);
            }
        }

        /// <summary>
        /// Starts with HKLM and a backslash to match the four-letter root plus separator that
        /// Win32Registry expects.
        /// </summary>
        private const string regKey = @"HKLM\SOFTWARE\Quanotra\Quanotra PDF Printer";

        private static void SetInstallCounter(int value)
        {
            // The counter is stored as a registry string formatted with the invariant culture, so
            // 1 becomes "1"; the write's boolean result is not checked.
            Quanotra.CresusToolkit.Internal.Win32Registry.WriteStringValue (regKey, "InstallCount", value.ToString (CultureInfo.InvariantCulture));
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        private void InitializeComponent()
        {
            components = new Container ();
        }
    }
}
