/*
 * Small helpers that run SQL text on an open DbConnection, each creating its own command.
 * Overloads that take string arguments fill {0}-style placeholders using the invariant culture.
 * QueryReader returns an open reader that the caller must dispose.
 */
using Newtonsoft.Json;
using System.Data.Common;
using System.Globalization;

namespace Quanotra.Banking.EventStore.Implementation.ES;

internal static class SQLiteExtensions
{
    public static string QueryScalar(this DbConnection conn, string query, params string[] args)
    {
        using (var cmd = conn.CreateCommand())
        {
            cmd.Connection = conn;
            cmd.CommandText = string.Format(CultureInfo.InvariantCulture, query, args);

            var res = cmd.ExecuteScalar();
            // Strings and primitive values come back through ToString; any other value, such as a
            // byte array, comes back as JSON. When the query returns no row, ExecuteScalar gives
            // null and GetType throws NullReferenceException.
            if (res is string || res.GetType().IsPrimitive)
            {
                return res.ToString();
            }
            return JsonConvert.SerializeObject(res);
        }
    }

    /// <summary>
    /// Runs the text exactly as given, without string.Format, so braces inside a script such as a
    /// dump need no escaping.
    /// </summary>
    public static int Statement(this DbConnection conn, string statement)
    {
        using (var cmd = conn.CreateCommand())
        {
            cmd.Connection = conn;
            cmd.CommandText = statement;
            return cmd.ExecuteNonQuery();
        }
    }

    public static int Statement(this DbConnection conn, string statement, params string[] args)
    {
        using (var cmd = conn.CreateCommand())
        {
            cmd.Connection = conn;
            cmd.CommandText = string.Format(CultureInfo.InvariantCulture, statement, args);

            return cmd.ExecuteNonQuery();
        }
    }

    public static int Statement(this DbConnection conn, string statement, params DbParameter[] args)
    {
        using (var cmd = conn.CreateCommand())
        {
            cmd.Connection = conn;
            cmd.CommandText = string.Format(CultureInfo.InvariantCulture, statement, args);
            foreach (var arg in args)
            {
                cmd.Parameters.Add(arg);
            }

            return cmd.ExecuteNonQuery();
        }
    }

    public static DbDataReader QueryReader(this DbConnection conn, string query, params string[] args)
    {
        // Not disposed here: disposing a SqliteCommand closes the reader it returned.
        var cmd = conn.CreateCommand();
        cmd.Connection = conn;
        cmd.CommandText = string.Format(CultureInfo.InvariantCulture, query, args);

        return cmd.ExecuteReader();
    }
}
