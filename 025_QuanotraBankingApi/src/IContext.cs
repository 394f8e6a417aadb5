using System;

namespace Quanotra.Banking.Api
{
    /// <summary>
    /// This interface provides all relevant data unrelated to the command to solve possible redirections because of security or updates
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Builder style: returns an IContext carrying the given instance id.
        /// </summary>
        IContext WithInstanceId(Guid instanceId);
        IContext WithRedirection(bool redirected);
        /// <summary>
        /// Null when the value was never set.
        /// </summary>
        Guid? InstanceId { get; }
        bool? Redirected { get; }
    }
}
