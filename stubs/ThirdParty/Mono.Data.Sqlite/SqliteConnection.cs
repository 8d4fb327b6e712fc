// Stand-in for Mono.Data.Sqlite's SqliteConnection: hands on to Microsoft.Data.Sqlite, taking Mono's
// "URI=file:<path>" connection string as its "Data Source=<path>"; its commands bind a null value as NULL, as Mono's do.
namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        private const string MONO_FILE_URI = "URI=file:";

        public SqliteConnection(string connectionString)
            : base(connectionString.StartsWith(MONO_FILE_URI) ? "Data Source=" + connectionString.Substring(MONO_FILE_URI.Length) : connectionString)
        {
        }

        public override Microsoft.Data.Sqlite.SqliteCommand CreateCommand() => new SqliteCommand { Connection = this };
    }
}
