/*
 * Generates T-SQL INSERT scripts from database table data and writes them to one output file.
 * Script clears the output file unless appending is configured, then runs ScriptTable once per
 * configured table, in order. ScriptTable builds a SELECT from the table's field list and optional
 * filter, runs it through OleDbHelper with the configured connection string, and turns each
 * returned row into an INSERT statement, optionally wrapped in IDENTITY_INSERT ON and OFF. Each
 * table's block is appended to the file, so the deletion in Script must happen before any table is
 * scripted.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using DataScripter.Common.Data;
using Microsoft.VisualBasic;

namespace DataScripterLibrary
{
    public class TsqlScripter : IScripter
    {
        public void Script(Config config)
        {
            if (!config.AppendToFile && File.Exists(config.OutputFile))
            {
                File.Delete(config.OutputFile);
            }

            foreach (TableSettings ts in config.Tables)
            {
                this.ScriptTable(config, ts);
            }
        }

        private void ScriptTable(Config config, TableSettings tableSetting)
        {
            StringBuilder sb = new StringBuilder();
            string fieldList = "";
            string sql = "";
            DataTable table;

            // prepare fields
            if (tableSetting.FieldList != "*")
            {
                // A list such as "a,b," splits to "a", "b" and "", which becomes "a, b, , " and then
                // "a, b," after the cut and trim below. That leftover comma is removed further down.
                foreach (string s in tableSetting.FieldList.Split(','))
                {
                    fieldList += s + ", ";
                }

                // remove last comma
                fieldList = fieldList.Substring(0, fieldList.Length - 2).TrimEnd();
            }
            else
            {
                fieldList = tableSetting.FieldList.Trim();
            }

            if (fieldList.EndsWith(","))
            {
                fieldList = fieldList.Substring(0, fieldList.Length - 1);
            }

            // A filter that is empty or only whitespace is ignored; otherwise it is placed after
            // WHERE as given.
            if (tableSetting.WhereClause != null && tableSetting.WhereClause.Trim().Length > 0)
            {
                sql = string.Format("SELECT {0} FROM {1} WHERE {2}", fieldList, tableSetting.TableName, tableSetting.WhereClause);
            }
            else
            {
                sql = string.Format("SELECT {0} FROM {1}", fieldList, tableSetting.TableName);
            }

            // Only the first result table is used; its column types decide how each value is
            // written below.
            table = OleDbHelper.ExecuteDataset(config.ConnectionString, CommandType.Text, sql).Tables[0];

            // With "*", the real column names are taken from the result and bracketed, so the
            // INSERT column list and the per-row lookups name actual columns.
            if (fieldList == "*")
            {
                fieldList = this.GetFieldListFromTable(table);
            }

            if (tableSetting.IdentityInsert)
            {
                sb.AppendFormat("SET IDENTITY_INSERT {0} ON{1}{1}", tableSetting.TableName, Environment.NewLine);
            }

            foreach (DataRow row in table.Rows)
            {
                string dataValues = "";
                string dataValue = "";
                // Splitting the same list used in the INSERT header keeps values in column order;
                // brackets are stripped before indexing the row.
                foreach (string s in fieldList.Split(','))
                {
                    string fieldName = this.GetFieldName(s);
                    // The DBNull test comes first, so a null in a column of any type is written as
                    // unquoted NULL.
                    if (row[fieldName].GetType() == typeof(DBNull))
                    {
                        dataValue = "NULL";
                    }
                    else if (row.Table.Columns[fieldName].DataType == typeof(System.DateTime))
                    {
                        // Dates are written quoted as day, abbreviated month and year, then a
                        // 12-hour time with an AM/PM marker.
                        dataValue = "'" + Strings.Format(Convert.ToDateTime(row[fieldName]), "dd MMM yyyy hh:mm:ss tt") + "'";
                    }
                    else if (row.Table.Columns[fieldName].DataType == typeof(decimal) || row.Table.Columns[fieldName].DataType == typeof(int) || row.Table.Columns[fieldName].DataType == typeof(long) ||
                        row.Table.Columns[fieldName].DataType == typeof(float) || row.Table.Columns[fieldName].DataType == typeof(double))
                    {
                        // Numeric types are written unquoted, with a decimal point whatever the culture.
                        dataValue = Convert.ToString(row[fieldName], CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Any other type is written as its ToString text in single quotes, with
                        // embedded quotes doubled.
                        dataValue = "'" + this.Enquote(row[fieldName].ToString()) + "'";
                    }
                    dataValues += "\t" + dataValue + ", " + Environment.NewLine;
                }

                // Drops the ", " and newline after the last value, so for two fields "\t1, ⏎\t'a',
                // ⏎" becomes "\t1, ⏎\t'a'".
                dataValues = dataValues.Substring(0, dataValues.Length - (2 + Environment.NewLine.Length));

                sb.AppendFormat("INSERT INTO {0}{3}    ({1}){3}VALUES ({3}{2}{3}){3}{3}{3}",
                    tableSetting.TableName, fieldList, dataValues, Environment.NewLine);
            }

            if (tableSetting.IdentityInsert)
            {
                sb.AppendFormat("{1}SET IDENTITY_INSERT {0} OFF{1}{1}", tableSetting.TableName, Environment.NewLine);
            }

            // Appending keeps earlier tables' statements in the file; a failed write surfaces as
            // an IOException naming the path.
            if (!SaveTextFile(config.OutputFile, sb.ToString(), true))
            {
                throw new IOException("Could not write " + config.OutputFile);
            }
        }

        private string GetFieldName(string s)
        {
            // For example " [Order Id]" becomes "Order Id".
            return s.Replace("[", "").Replace("]", "").Trim();
        }

        private string Enquote(string s)
        {
            return s.Replace("'", "''");
        }

        /// <summary>
        /// Columns Id and Name give "[Id], [Name]"; a table without columns gives an empty string.
        /// </summary>
        private string GetFieldListFromTable(System.Data.DataTable table)
        {
            var fieldList = "";
            foreach (DataColumn col in table.Columns)
            {
                fieldList += "[" + col.ColumnName + "], ";
            }

            if (fieldList.Length > 0)
            {
                fieldList = fieldList.Substring(0, fieldList.Length - 2);
            }

            return fieldList;
        }

        private static bool SaveTextFile(string filePath, string fileContent)
        {
            return SaveTextFile(filePath, fileContent, false);
        }

        /// <summary>
        /// Any exception while opening or writing yields false instead of propagating; the writer
        /// is closed in finally whenever it was created.
        /// </summary>
        private static bool SaveTextFile(string filePath, string fileContent, bool append)
        {
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(filePath, append);
                sw.Write(fileContent);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }
    }
}
