/*
 * Carries a setting name and value for the SetSetting command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class SetSettingCommand : Command
    {
        public SetSettingCommand(Guid identification, IUserConfig userConfig, IContext context, string name, string value)
            : base(identification, userConfig, context, CommandType.SetSetting)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }
        public string Value { get; }

        /// <summary>
        /// A name that is null, empty or only whitespace, such as " ", throws ArgumentNullException
        /// named Name. Value is not checked, so a null or empty value passes.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                throw new ArgumentNullException(nameof(this.Name));
            }
        }
    }
}
