/*
 * Creates RethinkDB or LiteDB database handles from a user configuration, with an optional folder
 * that defaults to null.
 */
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Storage.Database
{
    public interface IDatabaseFactory
    {
        IRethinkDatabase CreateRethinkDb(IUserConfig config, string folder = null);
        ILiteDatabase CreateLiteDb(IUserConfig config, string folder = null);
    }
}
