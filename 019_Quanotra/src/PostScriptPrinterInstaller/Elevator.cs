using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Quanotra.PostScriptPrinterInstaller
{
    /// <summary>
    /// Detects administrator rights and relaunches this program elevated through the shell.
    /// </summary>
    public static class Elevator
    {
        public static bool IsUserAnAdministrator
        {
            get
            {
                try
                {
                    // Any failure of the shell32 call counts as not an administrator, so the
                    // caller falls back to elevating.
                    return Elevator.IsUserAnAdmin();
                }
                catch
                {
                    return false;
                }
            }
        }

        [DllImport("shell32.dll", SetLastError = true)]
        static extern bool IsUserAnAdmin();

        public static bool LaunchElevated(string arguments)
        {
            //  Lance une nouvelle instance du programme en mode administrateur.
            //  Pour cela, on envoie la commande au shell 'runas', en nommant cette
            //  instance explicitement.

            ProcessStartInfo info = new ProcessStartInfo ();

            // The "runas" verb only takes effect through the shell, so UseShellExecute must stay
            // true.
            info.UseShellExecute = true;
            info.WorkingDirectory = Directory.GetCurrentDirectory ();
            info.FileName        = Application.ExecutablePath;
            info.Arguments       = arguments;
            info.Verb            = "runas";
            info.ErrorDialog     = true;

            try
            {
                Process process = Process.Start (info);
                // This blocks until the elevated instance ends, and only its exit code 0 counts as
                // success.
                process.WaitForExit ();

                //  L'utilisateur a bel et bien accepté de lancer l'instance admin
                //  du programme. Le résultat n'est pas obligatoirement joyeux, mais
                //  l'exécution de l'élévation de permission a marché.

                if (process.ExitCode == 0)
                {
                    return true;
                }
            }
            catch
            {
                //  L'utilisateur a annulé l'élévation de permission...
            }

            return false;
        }
    }
}
