// Stand-in for Mono.Data.Sqlite's SqliteCommand: Microsoft.Data.Sqlite's, with a null parameter value bound as NULL (Mono's rule).
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteCommand : Microsoft.Data.Sqlite.SqliteCommand
    {
        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            foreach (SqliteParameter parameter in Parameters)
                if (parameter.Value == null) parameter.Value = DBNull.Value;
            return base.ExecuteReader(behavior);
        }
    }
}
