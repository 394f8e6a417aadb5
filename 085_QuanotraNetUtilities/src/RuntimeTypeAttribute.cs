#nullable enable

using System;

namespace Quanotra.Net.Utilities
{
    /// <summary>
    /// The <see cref="RuntimeTypeAttribute"/> attribute can be used to associate
    /// a type to a GUID that can be used to find the type at a later time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class RuntimeTypeAttribute : Attribute
    {
        /// <summary>
        /// A null or empty string maps to Guid.Empty; any other text that is not a GUID makes
        /// Guid.Parse throw when the attribute is read.
        /// </summary>
        public RuntimeTypeAttribute(string id)
            : this(string.IsNullOrEmpty(id) ? Guid.Empty : Guid.Parse(id))
        {
        }

        public RuntimeTypeAttribute(Guid id)
        {
            this.Id = id;
        }

        public Guid Id
        {
            get;
        }
    }
}
