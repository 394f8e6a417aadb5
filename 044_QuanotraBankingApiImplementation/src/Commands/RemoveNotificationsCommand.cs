/*
 * Carries an array of namespace names and a RemoveChildren flag for the RemoveNotifications
 * command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class RemoveNotificationsCommand : Command
    {
        public RemoveNotificationsCommand(Guid identification, IUserConfig userConfig, IContext context, string[] namespaces, bool removeChildren)
            : base(identification, userConfig, context, CommandType.RemoveNotifications)
        {
            this.Namespaces = namespaces;
            this.RemoveChildren = removeChildren;
        }

        public string[] Namespaces { get; }
        public bool RemoveChildren { get; }

        /// <summary>
        /// A null array throws after the base checks. An empty array, or blank names inside it,
        /// pass, unlike AddElementsNotificationsCommand, which rejects a blank namespace.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.Namespaces is null)
            {
                throw new ArgumentNullException(nameof(this.Namespaces));
            }
        }
    }
}
