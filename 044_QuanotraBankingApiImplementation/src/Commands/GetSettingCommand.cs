/*
 * Names the setting to read in a GetSetting command; Check runs the inherited validation and then
 * requires a non-blank name.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Gets a setting.
    /// </summary>
    internal sealed class GetSettingCommand : Command
    {
        public GetSettingCommand(Guid identification, IUserConfig userConfig, IContext context, string name)
            : base(identification, userConfig, context, CommandType.GetSetting)
        {
            this.Name = name;
        }

        public override void Check()
        {
            base.Check();
            // Null, empty and whitespace names all fail, for example " ".
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                throw new ArgumentNullException(nameof(this.Name));
            }
        }

        public string Name { get; }
    }
}
