using Quanotra.Net.Utilities;

// The credential policies are stored with their RuntimeType ids.
[assembly: ContainsRuntimeTypes]
