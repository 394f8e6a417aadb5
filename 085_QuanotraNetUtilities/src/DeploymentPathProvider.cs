/*
 * Holds a deployment path as a record implementing IDeploymentPathProvider.
 */
namespace Quanotra.Net.Utilities
{
    public sealed record DeploymentPathProvider(string DeploymentPath) : IDeploymentPathProvider;
}
