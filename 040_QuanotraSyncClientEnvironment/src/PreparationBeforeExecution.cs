/*
 * Holds a set of read-only flags, fixed at construction in the order of the constructor's
 * parameters. SyncEnvironment.Compose reads them to decide whether to load the configuration
 * (ConfigId or ConfigPath), create the token validator, register a new configuration, check the
 * login and check that the mandate folders exist.
 */
using System;

namespace Quanotra.Sync.Client.Environment
{
    public class PreparationBeforeExecution
    {
        public PreparationBeforeExecution(bool accountCommand, bool checkLogin, bool checkConfigurationAlreadySaved, bool checkMandateFoldersPresence, bool removeIfNoConnection, bool configId, bool configPath)
        {
            this.AccountCommand = accountCommand;
            this.CheckLogin = checkLogin;
            this.CheckConfigurationAlreadySaved = checkConfigurationAlreadySaved;
            this.CheckMandateFoldersPresence = checkMandateFoldersPresence;
            this.RemoveIfNoConnection = removeIfNoConnection;
            this.ConfigId = configId;
            this.ConfigPath = configPath;
        }

        public bool AccountCommand { get; }

        public bool CheckLogin { get; }

        public bool CheckConfigurationAlreadySaved { get; }

        public bool CheckMandateFoldersPresence { get; }

        public bool RemoveIfNoConnection { get; }

        public bool ConfigId { get; }

        public bool ConfigPath { get; }
    }
}
