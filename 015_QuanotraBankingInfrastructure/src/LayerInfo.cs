/*
 * Layer code that ConfigException, RestoreException and VersionException pass to BankingException.
 */
namespace Quanotra.Banking.Infrastructure;

public static class LayerInfo
{
    public static readonly string Code = "Infrastructure";
}
