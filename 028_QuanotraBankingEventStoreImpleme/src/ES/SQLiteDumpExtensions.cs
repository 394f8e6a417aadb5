/*
 * Turns a SQLite database's schema and rows into one SQL script, which the recovery code replays
 * to rebuild a corrupted file. Dump reads sqlite_master in three passes and hands each entry to
 * DumpRow. DumpRow appends the entry's CREATE statement and, for tables, has DumpTableData append
 * one INSERT per row. A bool passed through every call records whether the script has switched
 * writable_schema on, so the script turns it on at most once and off again before COMMIT.
 */
using System.Data.Common;
using System.Text;

namespace Quanotra.Banking.EventStore.Implementation.ES;

internal static class SQLiteDumpExtensions
{
    /// <summary>
    /// The connection is switched to writable_schema while sqlite_master is read and switched back
    /// afterwards. The script runs inside a single transaction with foreign keys off, so rows can
    /// be inserted without regard to references between tables.
    /// </summary>
    public static string Dump(this DbConnection conn)
    {
        var dump = new List<string>();
        bool writableSchema = false;

        dump.Add("PRAGMA foreign_keys=OFF;");
        dump.Add("BEGIN TRANSACTION;");
        conn.Statement("PRAGMA writable_schema=ON");
        // Ordinary tables and their data come first, then the sequence pass, then indexes,
        // triggers and views. Those last three are therefore created after the rows are in place.
        writableSchema = conn.DumpTableSchema(dump, writableSchema, new[] { "name", "type", "sql" }, $"sql NOT null AND type=='table' AND name!='Sqlite3.SQLITE_sequence'");
        writableSchema = conn.DumpTableSchema(dump, writableSchema, new[] { "name", "type", "sql" }, $"name=='Sqlite3.SQLITE_sequence'");
        writableSchema = conn.DumpTableSchema(dump, writableSchema, new[] { "sql" }, $"sql NOT null AND type IN ('index','trigger','view')");
        if (writableSchema)
        {
            dump.Add($"PRAGMA writable_schema=OFF;");
            writableSchema = false;
        }
        conn.Statement("PRAGMA writable_schema=OFF");
        dump.Add($"COMMIT;");

        // Every line is given a closing ';' because ReconstructDatabase runs the script as one
        // sequence of statements.
        return String.Join(Environment.NewLine, dump.Select(_line => _line.EndsWith(";") ? _line : _line + ";"));
    }

    /// <summary>
    /// Reads the chosen sqlite_master columns of each matching entry as strings and passes each row
    /// to DumpRow. It returns the writable_schema flag, possibly updated.
    /// </summary>
    private static bool DumpTableSchema(this DbConnection conn, List<String> dump, bool writableSchema, string[] cols, string where)
    {
        using (var reader = conn.QueryReader($"SELECT {String.Join(", ", cols)} FROM sqlite_master WHERE {where}"))
        {
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    var vals = new string[cols.Length];
                    for (int i = 0; i < cols.Length; i++)
                    {
                        vals[i] = reader.GetString(i);
                    }
                    writableSchema = conn.DumpRow(dump, writableSchema, cols, vals);
                }
            }
        }
        return writableSchema;
    }

    private static bool DumpRow(this DbConnection conn, List<String> dump, bool writableSchema, string[] cols, string[] values)
    {
        string name = cols.ValueOf("name", values);
        string type = cols.ValueOf("type", values);
        string sql = cols.ValueOf("sql", values);
        string firstRow = "";
        // sqlite_sequence gets no CREATE statement. Its rows are preceded by a DELETE, so the
        // script's values replace whatever is already there.
        if (name.Equals("sqlite_sequence", StringComparison.InvariantCultureIgnoreCase))
        {
            firstRow = $"DELETE FROM sqlite_sequence;";
        }
        else if (name.Equals("sqlite_stat1", StringComparison.InvariantCultureIgnoreCase))
        {
            // sqlite_stat1 is not recreated; an ANALYZE line is emitted in its place.
            dump.Add($"ANALYZE sqlite_master;");
        }
        else
        {
            // Any other entry whose name starts with SQLITE_ is skipped completely, with neither
            // schema nor data.
            if (name.StartsWith("SQLITE_", StringComparison.InvariantCultureIgnoreCase))
            {
                return writableSchema;
            }
            // Virtual tables are written directly into sqlite_master with rootpage 0, which needs
            // writable_schema on in the script. Single quotes in their SQL are doubled to fit in
            // the literal, and no data is dumped for them.
            if (sql.StartsWith("CREATE VIRTUAL TABLE", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!writableSchema)
                {
                    dump.Add($"PRAGMA writable_schema=ON;");
                    writableSchema = true;
                }
                var q = $"INSERT INTO sqlite_master(type,name,tbl_name,rootpage,sql)VALUES('table','{name}','{name}',0,'{sql.Replace("'", "''")}');";
                dump.Add(q);
                return writableSchema;
            }
            else
            {
                dump.Add(sql);
            }
        }
        // For tables a query is built that turns each row into INSERT text with SQLite's quote().
        // Example: table T with columns a and b gives SELECT 'INSERT INTO ' || '"T"' || ' VALUES('
        // || quote("a") || ',' || quote("b") || ')' FROM "T" ORDER BY rowid DESC.
        if (type.Equals("table", StringComparison.InvariantCultureIgnoreCase))
        {
            int index = 0;
            string selectQuery = "";
            var columns = conn.TableInfo(name).ToList();

            selectQuery += "SELECT 'INSERT INTO ' || '\"" + name + "\"" + "\'" + " || ' VALUES(' || ";
            foreach (var col in columns)
            {
                selectQuery += "quote(\"" + col.Name + '\"';
                if (index < columns.Count() - 1)
                {
                    selectQuery += ") || ',' || ";
                }
                else
                {
                    selectQuery += ") ";
                }
                index++;
            }
            // A table for which TableInfo reports no columns gets no data query.
            if (index == 0)
            {
                return writableSchema;
            }
            selectQuery += "|| ')' FROM  ";
            selectQuery += '\"' + name + '\"';
            // Rows come out with the highest rowid first.
            selectQuery += " ORDER BY rowid DESC";

            DumpTableData(conn, dump, selectQuery, firstRow);
        }

        return writableSchema;
    }
    /// <summary>
    /// firstRow is added once, just before the first data line, so an empty table gets none.
    /// </summary>
    private static void DumpTableData(this DbConnection conn, List<String> dump, string query, string firstRow)
    {
        using (var reader = conn.QueryReader(query))
        {
            var firstRowWritten = false;
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    if (!String.IsNullOrWhiteSpace(firstRow) && !firstRowWritten)
                    {
                        dump.Add(firstRow);
                        firstRowWritten = true;
                    }
                    dump.Add(reader.GetString(0));
                }
            }
        }
    }

    /// <summary>
    /// Returns the value at the named column's position, or an empty string if that column was not
    /// selected. The index pass selects only sql, so its name and type are empty and no data is
    /// dumped for it.
    /// </summary>
    private static string ValueOf(this string[] cols, string col, string[] values)
    {
        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i] == col && i < values.Length)
            {
                return values[i];
            }
        }
        return "";
    }
}
