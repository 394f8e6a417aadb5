/*
 * Maps a command name to the set of setup flags that SyncEnvironment.Compose reads to decide which
 * steps to run. Parse starts from defaults, and each case clears or sets a few of them.
 * ParseGestionPE returns a set with every flag false, which Compose uses instead when the mandate
 * id equals PrivateKeys.GestionPEId.
 */
using Quanotra.Sync.Client.Environment.Host;
using System;

namespace Quanotra.Sync.Client.Environment
{
    public class CommandParser
    {
        public static PreparationBeforeExecution Parse(string command)
        {
            // Any command not listed below, such as "share", keeps these defaults:
            // removeIfNoConnection and configPath are true and the rest are false. "sync" keeps
            // them as well and also sets checkMandatesFolders.
            bool removeIfNoConnection = true; bool removeOnAnyError = false; bool checkMandatesFolders = false; bool accountCommand = false;
            bool configPath = true; bool checkLogin = false; bool configId = false;

            // Matching is exact and case-sensitive, and "set-auth" and "set-id-srv-uri" share one
            // case.
            switch (command)
            {
                case "help":
                    removeIfNoConnection = false; configPath = false;
                    break;
                case "login":
                    removeIfNoConnection = false; configPath = false; checkLogin = true;
                    break;
                case "get-user":
                    removeIfNoConnection = false; configPath = false; checkLogin = true;
                    break;
                case "buckets":
                    removeIfNoConnection = false; configPath = false;
                    break;
                case "is-attached":
                    removeIfNoConnection = false; configPath = false;
                    break;
                case "create-crp":
                    removeIfNoConnection = false; configPath = false;
                    break;
                case "logout":
                    removeIfNoConnection = false; removeOnAnyError = true; configPath = false;
                    break;
                case "register":
                    accountCommand = true; configId = true; configPath = false;
                    break;
                case "save":
                    removeIfNoConnection = false;
                    break;
                case "set-auth":
                case "set-id-srv-uri":
                    removeIfNoConnection = false; configPath = false;
                    break;
                case "sync":
                    checkMandatesFolders = true;
                    break;
                case "create":
                    configPath = false;
                    break;
                case "sync-all":
                    removeIfNoConnection = false; configPath = false;
                    break;
                case "fix-path":
                    removeIfNoConnection = false;
                    break;
                case "none":
                    removeIfNoConnection = false; configPath = false;
                    break;
            }

            // Arguments bind to the constructor's parameters by position, not by name, so
            // checkLogin fills AccountCommand, removeIfNoConnection fills CheckLogin,
            // accountCommand fills CheckConfigurationAlreadySaved, checkMandatesFolders fills
            // CheckMandateFoldersPresence, removeOnAnyError fills RemoveIfNoConnection, configPath
            // fills ConfigId and configId fills ConfigPath. For "register", Compose therefore sees
            // CheckConfigurationAlreadySaved true and calls CreateNewConfig.
            return new PreparationBeforeExecution(checkLogin, removeIfNoConnection, accountCommand, checkMandatesFolders, removeOnAnyError, configPath, configId);
        }

        public static PreparationBeforeExecution ParseGestionPE()
        {
            bool removeIfNoConnection = false; bool removeOnAnyError = false; bool checkMandatesFolders = false;
            bool accountCommand = false; bool configPath = false; bool checkLogin = false;

            // With every flag false, Compose loads no configuration, creates no token validator
            // and skips the login and folder checks. It only builds the resolver and the agent.
            return new PreparationBeforeExecution(checkLogin, removeIfNoConnection, accountCommand, checkMandatesFolders, removeOnAnyError, configPath, false);
        }
    }
}
