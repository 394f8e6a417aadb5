/*
 * Checks command-line args for exact --squirrel-<name> flags and runs the matching install or
 * uninstall callback, returning whether any known flag was present.
 */
namespace Quanotra.Banking.Base.Implementation.Core
{
    using System;
    using System.Linq;

    using Quanotra.Banking.Base.Core;

    static class ArgsExtensions
    {
        public static bool Arg(this string[] args, string arg)
        {
            return args.Contains("--squirrel-" + arg);
        }
    }
    class Updater : IUpdater
    {
        public bool Handle(string[] args, Action install, Action uninstall)
        {
            var ret = true;

            try
            {
                // Only the first matching branch runs, so install wins if uninstall is also
                // passed.
                if (args.Arg ("install") || args.Arg ("firstrun") || args.Arg ("updated"))
                {
                    install.Invoke();
                }
                else if (args.Arg ("uninstall"))
                {
                    uninstall.Invoke();
                }
                else if (args.Arg ("obsolete"))
                {
                    // Do nothing
                }
                else
                {
                    // Obsolete counts as handled; only unrecognised args return false.
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                // A throwing callback is only logged, and Handle still returns true.
                Console.WriteLine ("Could not handle squirrel events. Reason:");
                Console.WriteLine (ex.Message);
            }

            return ret;
        }
    }
}
