// Stand-in for System.Data.OleDb, whose provider works on Windows only: just the members that
// OleDbHelper calls, handed on to Npgsql, so a connection string names a PostgreSQL database.
using Npgsql;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal readonly NpgsqlConnection Connection;

        public OleDbConnection(string connectionString)
        {
            Connection = new NpgsqlConnection(connectionString);
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public sealed class OleDbCommand
    {
        internal readonly NpgsqlCommand Command;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            Command = new NpgsqlCommand(commandText, connection.Connection);
        }

        public CommandType CommandType
        {
            get { return Command.CommandType; }
            set { Command.CommandType = value; }
        }
    }

    public sealed class OleDbDataAdapter
    {
        private readonly OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Opens the connection for the query when it is closed, and fills a table of the
        /// columns' own types.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            return new NpgsqlDataAdapter(selectCommand.Command).Fill(dataSet);
        }
    }
}
