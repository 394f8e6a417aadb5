/*
 * Reads commands from JSON and writes them back out. The constructor builds one settings object
 * whose converters let Json.NET turn the abstract ICommand and its interface-typed members into
 * concrete objects. These members include context, files, user config, payments, dynamic fields,
 * login and app sessions, accounts and accounting plans. Each is handled either by a fixed
 * interface-to-class mapping or by a converter typed on the matching factory interface.
 */
using Quanotra.Banking.Api.Commands;

using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Utils;

using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Dynamic.Factories;
using Quanotra.Banking.Transmission.Login;
using Quanotra.Banking.Transmission.PostFinance;

using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Commands
{  
    internal sealed class CommandFactory : ICommandFactory, IJsonSerializable<ICommand>
    {
        public CommandFactory()
        {
            var deserializationSettings = new JsonSerializerSettings();
            deserializationSettings.Converters = new List<JsonConverter>()
            {
                new CommandConverter(),

                new InterfaceConverter<IContext, Context>(),

                new FactoryElementConverter<IFileFactory, IFile>(),
                new FactoryElementConverter<IUserConfigFactory, IUserConfig>(),
                
                new FactoryElementConverter<IAtomicPaymentFactory, Model.Payment.IAtomicPayment>(),
                new FactoryElementConverter<IDynamicFieldFactory, Model.Dynamic.IDynamicField>(),
                
                new FactoryElementConverter<ILoginSessionFactory, ILoginSession>(),
                new FactoryElementConverter<IMobileIdSessionFactory, IMobileIdSession>(),
                new FactoryElementConverter<IPostFinanceAppSessionFactory, IPostFinanceAppSession>(),
                new FactoryElementConverter<IPostFinanceIdLoginChallengeFactory, IPostFinanceIdLoginChallenge>(),

                new FactoryElementConverter<IBankAccountFactory, Model.Account.IBankAccount>(),
                new FactoryElementConverter<IAccountingPlanFactory, Model.Account.IAccountingPlan>(),
            };

            this.DeserializationSettings = deserializationSettings;
        }
        
        public ICommand CreateFromJson(string commandJson)
        {
            // Parsing goes through the converters above. Malformed JSON makes Json.NET throw, and
            // the text null gives a null command.
            var command = JsonConvert.DeserializeObject<ICommand>(commandJson, this.DeserializationSettings);

            return command;
        }

        public string ExportToJson(ICommand command)
        {
            // Writing uses Json.NET defaults, not DeserializationSettings, so the converters take
            // part only in reading.
            return JsonConvert.SerializeObject(command);
        }

        /// <summary>
        /// Built once per factory and reused for every call to CreateFromJson.
        /// </summary>
        private readonly JsonSerializerSettings DeserializationSettings;
    }
}
