using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Context holding an optional instance id and redirection flag.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.IContext"/>
    internal class Context : IContext
    {
        /// <summary>
        /// Returns a new context and leaves this one untouched, because Context is immutable; the
        /// redirection flag carries over as it is, including null.
        /// </summary>
        public IContext WithInstanceId(System.Guid instanceId)
        {
            return new Context(instanceId, Redirected);
        }

        /// <summary>
        /// Keeps the current instance id, null included, and replaces only the redirection flag.
        /// </summary>
        public IContext WithRedirection(bool redirected)
        {
            return new Context(InstanceId, redirected);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Context"/> class.
        /// </summary>
        /// <param name="instanceId">The optional instance id.</param>
        /// <param name="redirected">The optional redirection flag.</param>
        public Context(Guid? instanceId, bool? redirected)
        {
            InstanceId = instanceId;
            Redirected = redirected;
        }

        /// <summary>
        /// Gets the optional instance id.
        /// </summary>
        /// <value>The instance id.</value>
        public Guid? InstanceId { get; }

        /// <summary>
        /// Gets the optional redirection flag.
        /// </summary>
        /// <value>The redirection flag.</value>
        public bool? Redirected { get; }
    }
}
