/*
 * Assembly marker; the runtime type resolver scans only assemblies carrying it.
 */
#nullable enable

using System;

namespace Quanotra.Net.Utilities
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ContainsRuntimeTypesAttribute : Attribute
    {
    }
}
