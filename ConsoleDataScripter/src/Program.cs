/*
 * Turns command-line switches into a scripting configuration and runs the T-SQL scripter once.
 * With no settings file, it copies the switches into the config plus a single table entry; with a
 * settings file, the whole config is loaded from that file. Either way, the final config goes to
 * TsqlScripter.Script.
 */
using System;
using CommandLine;
using CommandLine.Text;

namespace ConsoleDataScripter
{
    class Program
    {
        private static Options options = new Options();
        private static DataScripterLibrary.Config config = new DataScripterLibrary.Config();

        static void Main(string[] args)
        {
            // Returns false when parsing fails or help is requested; nothing is scripted in that
            // case.
            if (Parser.Default.ParseArguments(args, options))
            {                
                // A blank or whitespace-only settings name counts as absent.
                if (options.SettingsFileName == null || options.SettingsFileName.Trim().Length == 0)
                {
                    string SQL = string.Format(options.DefaultSQL, options.FieldList, options.TableName);
                    SQL += " " + options.WhereClause;

                    config.AppendToFile = options.Append;
                    config.ConnectionString = options.ConnectionString;
                    config.OutputFile = options.OutputFileName;
                    
                    DataScripterLibrary.TableSettings ts = new DataScripterLibrary.TableSettings();
                    ts.FieldList = options.FieldList;
                    ts.IdentityInsert = options.IdentityInsert;
                    ts.TableName = options.TableName;
                    ts.WhereClause = options.WhereClause;

                    config.Tables.Add(ts);
                }
                else
                {
                    // Replaces the whole config, so the connection, output and table switches play
                    // no part in this branch.
                    config = DataScripterLibrary.IO.Load(options.SettingsFileName);
                }


                new DataScripterLibrary.TsqlScripter().Script(config);
            }
        }
    }
}
