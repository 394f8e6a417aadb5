/*
 * Carries a namespace and an array of element ids for the AddElementsNotifications command type,
 * and checks that the namespace is not blank after the base checks run.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class AddElementsNotificationsCommand : Command
    {
        public AddElementsNotificationsCommand(Guid identification, IUserConfig userConfig, IContext context, string nameSpace, string[] elementsIds)
            : base(identification, userConfig, context, CommandType.AddElementsNotifications)
        {
            this.Namespace = nameSpace;
            this.ElementsIds = elementsIds;
        }

        public string Namespace { get; }
        public string[] ElementsIds { get; }

        /// <summary>
        /// A Namespace that is null, empty or only whitespace, such as "  ", throws
        /// ArgumentNullException named Namespace. ElementsIds is not checked, so a null or empty
        /// array passes.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (string.IsNullOrWhiteSpace(this.Namespace))
            {
                throw new ArgumentNullException(nameof(this.Namespace));
            }
        }
    }
}
