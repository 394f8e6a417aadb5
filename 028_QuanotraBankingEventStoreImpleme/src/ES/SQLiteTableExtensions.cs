using System.Collections.Generic;
using System.Data.Common;

namespace Quanotra.Banking.EventStore.Implementation.ES
{
  internal static class SQLiteTableExtensions
  {
    public static IEnumerable<ColumnInfo> TableInfo(this DbConnection conn, string table)
    {
      string sql = "PRAGMA table_info(\"" + (table ?? "").Replace("\"", "\"\"") + "\");";
      var reader = conn.QueryReader(sql);

      if (reader.HasRows)
      {
        while (reader.Read())
        {
          // Column 3 is the notnull flag, so it is negated; a NULL default becomes an empty string
          // via ToString.
          yield return new ColumnInfo(reader.GetInt32(0), reader.GetString(1), reader.GetString(2),
            !reader.GetBoolean(3), reader.GetValue(4).ToString());
        }
      }

      reader.Close();
    }
  }
}
