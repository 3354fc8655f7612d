/*
 * Runs one query or stored procedure and returns its whole result as a filled DataSet; the
 * adapter's Fill opens the still-closed connection itself, and the using block closes it once the
 * rows are copied.
 */
using System.Data;
using System.Data.OleDb;

namespace DataScripter.Common.Data
{
    public sealed class OleDbHelper
    {
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                OleDbCommand command = new OleDbCommand(commandText, connection);
                command.CommandType = commandType;

                DataSet dataSet = new DataSet();
                new OleDbDataAdapter(command).Fill(dataSet);
                return dataSet;
            }
        }
    }
}
