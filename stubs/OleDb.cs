// Stand-in for System.Data.OleDb with Access's engine (Microsoft.ACE.OLEDB.12.0), which Mono lacks.
// Compiled only off Windows: the database that "Data Source" names is read as the SQL script of the
// same name ending in .sql, run into an in-memory SQLite database (Mono.Data.Sqlite), where the
// queries of Recognition run as they are; SQLite binds ? parameters by position, as OleDb does.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite = new SqliteConnection("Data Source=:memory:");

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            string source = ((string)builder["Data Source"]).Replace('\\', Path.DirectorySeparatorChar);
            Sqlite.Open();
            using (SqliteCommand command = new SqliteCommand(File.ReadAllText(Path.ChangeExtension(source, ".sql")), Sqlite))
            {
                command.ExecuteNonQuery();
            }
        }

        public void Close()
        {
            Sqlite.Close();
        }
    }

    public class OleDbDataAdapter
    {
        private readonly SqliteDataAdapter adapter;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection connection)
        {
            adapter = new SqliteDataAdapter(selectCommandText, connection.Sqlite);
        }

        public SqliteCommand SelectCommand
        {
            get { return adapter.SelectCommand; }
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return adapter.Fill(dataSet, srcTable);
        }
    }
}
