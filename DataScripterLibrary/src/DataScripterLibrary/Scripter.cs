using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;
using DataScripter.Common.Data;
using System.IO;
using Microsoft.VisualBasic;

namespace DataScripterLibrary
{
    public class Scripter
    {
        /// <summary>
        /// Each table is written in turn to the same output file, which is replaced first unless
        /// appending.
        /// </summary>
        public static void Script(Config config)
        {
            if (!config.AppendToFile && File.Exists(config.OutputFile))
                File.Delete(config.OutputFile);
            foreach (TableSettings tableSetting in config.Tables)
                ScriptTable(config, tableSetting);
        }

        private static void ScriptTable(Config config, TableSettings tableSetting)
        {
            StringBuilder sb = new StringBuilder();
            //read the table data 
            String fields = "", strSQL = "";
            // A non-"*" list is split on commas and rejoined with ", "; the pieces keep their own
            // spaces until trimmed during lookup.
            if (tableSetting.FieldList != "*")
            {
                //Select specified fields
                foreach (String field in tableSetting.FieldList.Split(','))
                    fields  = fields + field + ", ";
                // remove the last 2 characters, and the comma left by a trailing empty field
                fields = fields.Substring(0, fields.Length - 2).TrimEnd().TrimEnd(',');
            }
            else
                fields = tableSetting.FieldList;

            //
            // Generate SQL statement
            //
            if (tableSetting.WhereClause != null && tableSetting.WhereClause.Trim().Length > 0)
                strSQL = String.Format("SELECT {0} FROM {1} WHERE {2}",
                    fields, tableSetting.TableName, tableSetting.WhereClause);
            else
                strSQL = String.Format("SELECT {0} FROM {1}",
                    fields, tableSetting.TableName);

            DataTable oTable = OleDbHelper.ExecuteDataset(config.ConnectionString,
                CommandType.Text, strSQL).Tables[0];

            // With "*" the column names are taken from the result, so the INSERT column list
            // follows the order the query returned.
            if (fields == "*")
                // The field list contains all fields, so we need to get the field name from the table for later use.
                fields = GetFieldListFromTable(oTable); 
            //
            // PREPARE "SET IDENTITY_INSERT ON" STATEMENT
            //
            if (tableSetting.IdentityInsert == true)
                sb.AppendFormat("SET IDENTITY_INSERT {0} ON{1}{1}", tableSetting.TableName, Environment.NewLine);
            //
            // PREPARE INSERT STATEMENT
            //
            foreach (DataRow row in oTable.Rows)
            {
                //the INSERT INTO STATEMENT
                String values = "", value = "";
                foreach (String field in fields.Split(','))
                {
                    String column = field.Trim();
                    // Columns are looked up by trimmed name, so every entry of the field list must
                    // match a column name in the result set exactly (after trimming), or the
                    // lookup throws.
                    if (row[column].GetType() == typeof(System.DBNull))
                        // DBNull
                        value = "NULL";
                    else if (row.Table.Columns[column].DataType == typeof(System.DateTime))
                        // DateTime
                        value = "'" + Strings.Format(Convert.ToDateTime(row[column]), "dd MMM yyyy hh:mm:ss tt") + "'";
                    else if (row.Table.Columns[column].DataType == typeof(Decimal) |
                        row.Table.Columns[column].DataType == typeof(int) |
                        row.Table.Columns[column].DataType == typeof(long) |
                        row.Table.Columns[column].DataType == typeof(float) |
                        row.Table.Columns[column].DataType == typeof(double))
                        // Numerc, no quote
                        value = Convert.ToString(row[column], CultureInfo.InvariantCulture);
                    else
                        // Otherwise, add quote
                        value = "'" + Enquote(row[column].ToString()) + "'";
                    // Add to value list
                    values = values + "\t" + value + ", " + Environment.NewLine;
                }
                // Remove last ", "
                values = values.Substring(0, values.Length - (2 + Environment.NewLine.Length));
                // Append Insert-Into statement
                sb.AppendFormat(@"INSERT INTO {0}{3}    ({1}){3}VALUES ({3}{2}{3}){3}{3}{3}", tableSetting.TableName, fields, values, Environment.NewLine);
            }
            //
            // PREPARE "SET IDENTITY_INSERT OFF" STATEMENT
            //
            if (tableSetting.IdentityInsert == true)
                sb.AppendFormat("{1}SET IDENTITY_INSERT {0} OFF{1}{1}", tableSetting.TableName, Environment.NewLine);

            // Save to text file
            if (!Scripter.SaveTextFile(config.OutputFile, sb.ToString(), true))
                throw new IOException("Could not write " + config.OutputFile);
        }

        private static String Enquote(String s)
        {
            // Doubling each single quote keeps string literals intact, e.g. O'Brien becomes
            // 'O''Brien'.
            return s.Replace("'", "''"); //year! it's that simple :P
        }

        /// <summary>
        /// Builds "A, B, C" from the table's columns; a table with no columns yields "".
        /// </summary>
        private static String GetFieldListFromTable(DataTable table)
        {
            String result = "";
            foreach (DataColumn c in table.Columns)
                result = result + c.ColumnName + ", ";
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 2);
            return result;
        }

        private static bool SaveTextFile(String filePath, String fileContent)
        {
            return SaveTextFile(filePath, fileContent, false);
        }
        /// <summary>
        /// Any exception while writing is reported only as false, which the caller turns into an
        /// IOException.
        /// </summary>
        private static bool SaveTextFile(String filePath, String fileContent, Boolean append) {
            StreamWriter writer = null;
            try { 
                writer = new StreamWriter(filePath, append);
                writer.Write(fileContent);
                return true;
            }
            catch (Exception) {
                return false;   
            }
            finally
            {
                if (writer != null) writer.Close();
            }
        }
    }
}
