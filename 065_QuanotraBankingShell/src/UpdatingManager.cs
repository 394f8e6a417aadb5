/*
 * Registers and unregisters the shell's executable and resource folder in the current user's
 * registry when the updater invokes the install or uninstall callbacks; on non-Windows platforms
 * Handle returns false without calling the updater.
 */
using System.IO;
using Microsoft.Win32;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Storage.File;

namespace Quanotra.Banking.Shell
{
    class UpdatingManager
    {
        public static UpdatingManager Instance { get { if (instance == null) instance = new UpdatingManager(); return instance; } }
        UpdatingManager() { }
        static UpdatingManager instance = null;


        public bool Handle(string[] args)
        {
            if (InterfaceProvider.Provide<IPlatform>().GetPlatform() != Platforms.Windows)
                return false;

            return InterfaceProvider.Provide<IUpdater>().Handle(args, Install, Uninstall);
        }

        void Install()
        {
            var path = InterfaceProvider.Provide<IFileSystem>().GetProgramFolderPath();
            // CreateSubKey opens the key if it already exists, so a repeated install overwrites
            // the two values.
            var rg = Registry.CurrentUser.CreateSubKey(@"Software\Quanotra\Crésus Banking\Service");
            rg.SetValue("bin", Path.Combine(path, "Quanotra.Banking.Shell.exe"), RegistryValueKind.String);
            var resources = Path.Combine(path, "Resources");
            rg.SetValue("home", resources, RegistryValueKind.String);
        }

        void Uninstall()
        {
            var rg = Registry.CurrentUser.CreateSubKey(@"Software\Quanotra");
            rg.DeleteSubKey(@"Crésus Banking\Service");
            // After the Service key is gone, the parent is deleted only when no sibling subkeys
            // remain, leaving other entries intact.
            var key = rg.CreateSubKey(@"Crésus Banking");
            if (key.GetSubKeyNames().Length == 0)
                rg.DeleteSubKey(@"Crésus Banking");
        }
    }
}
