/*
 * Exercises the data scripter end to end against a local PostgreSQL database. Each test rebuilds
 * its table with MakeTable, then drives either the console program in a child process through Run
 * or the Scripter and TsqlScripter classes in process, and reads the written script back from a
 * temporary folder. xUnit makes a new instance for each test, so every test gets a fresh folder,
 * which Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using DataScripterLibrary;
using Npgsql;
using Xunit;

namespace DataScripter.Tests
{
    public class ScripterTests : IDisposable
    {
        /// <summary>
        /// A Host that is a directory makes Npgsql connect through the Unix socket there, as the
        /// user running the tests; MakeTable, the -c switch and the settings file all use this
        /// string.
        /// </summary>
        private static readonly string Connection = "Host=/var/run/postgresql;Database=datascripter;Username=" + Environment.UserName;
        private readonly string folder = Directory.CreateTempSubdirectory("datascripter").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Makes the table anew with two rows: 1 holds a null, a date and a quote; 2 holds "x".
        /// </summary>
        private static void MakeTable(string name)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                // Dropping first lets a test rerun over an earlier table; the columns give the
                // scripter an integer, bigint, scaled numeric, double, timestamp and text to
                // format.
                new NpgsqlCommand("DROP TABLE IF EXISTS " + name + "; CREATE TABLE " + name
                    + " (id integer, big bigint, amount numeric(6,2), ratio double precision, made timestamp, note text)", connection).ExecuteNonQuery();
                // Row 1's time shows the 12-hour format (15:04:05 becomes 03:04:05 PM), and its
                // quote shows the doubling to ''.
                foreach (object[] row in new[]
                {
                    new object[] { 1, DBNull.Value, 12.50m, 0.5, new DateTime(2026, 1, 2, 15, 4, 5), "O'Brien" },
                    new object[] { 2, 3L, 1m, 2.0, new DateTime(2026, 1, 2, 1, 0, 0), "x" },
                })
                {
                    // Unnamed parameters bind to $1 through $6 in the order added; DBNull.Value
                    // sends a SQL NULL.
                    NpgsqlCommand insert = new NpgsqlCommand("INSERT INTO " + name + " VALUES ($1, $2, $3, $4, $5, $6)", connection);
                    foreach (object value in row)
                        insert.Parameters.Add(new NpgsqlParameter { Value = value });
                    insert.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs the built console program in a process of its own, in the test's folder.
        /// </summary>
        private string Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            // ArgumentList passes each value as one argument, so "id = 1" and " " arrive whole;
            // redirected output lets the help test read the usage text.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ConsoleDataScripter.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using (Process process = Process.Start(start))
            {
                // Reading to the end before WaitForExit keeps a full output pipe from stalling the
                // child.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private string Output(string name = "Data.sql")
        {
            return File.ReadAllText(Path.Combine(folder, name));
        }

        private static int Count(string text, string part)
        {
            // n matches split the text into n + 1 pieces: "a,b,a".Split("a") gives three pieces,
            // so a count of 2.
            return text.Split(part).Length - 1;
        }

        /// <summary>
        /// Both runs are identical; if the second appended, the exact match below would see two
        /// INSERTs. Without -i identity insert stays on.
        /// </summary>
        [Fact]
        public void SwitchesScriptTheMatchingRowsAndASecondRunReplacesTheFile()
        {
            MakeTable("switches");
            Run("-c", Connection, "-t", "switches", "-w", "id = 1");
            Run("-c", Connection, "-t", "switches", "-w", "id = 1");

            // The expected text shows bracketed column names, a NULL literal, numeric scale kept
            // as 12.50, the timestamp as day, month name, year and 12-hour time, and the doubled
            // quote.
            string n = Environment.NewLine;
            Assert.Equal("SET IDENTITY_INSERT switches ON" + n + n
                + "INSERT INTO switches" + n + "    ([id], [big], [amount], [ratio], [made], [note])" + n + "VALUES (" + n
                + "\t1, " + n + "\tNULL, " + n + "\t12.50, " + n + "\t0.5, " + n + "\t'02 Jan 2026 03:04:05 PM', " + n + "\t'O''Brien'" + n
                + ")" + n + n + n + n + "SET IDENTITY_INSERT switches OFF" + n + n, Output());
        }

        [Fact]
        public void AppendKeepsTheFileAndIdentityInsertSwitchLeavesItsLinesOut()
        {
            MakeTable("appended");
            File.WriteAllText(Path.Combine(folder, "out.sql"), "-- old" + Environment.NewLine);
            // -i drops the identity insert lines, -f limits the columns, and with no -w both rows
            // are scripted; -s gets a blank value and the run still scripts.
            Run("-c", Connection, "-t", "appended", "-f", "id,note", "-o", "out.sql", "-a", "-i", "-s", " ");

            string script = Output("out.sql");
            Assert.StartsWith("-- old", script);
            Assert.Equal(2, Count(script, "INSERT INTO appended"));
            Assert.DoesNotContain("IDENTITY_INSERT", script);
        }

        [Fact]
        public void SettingsFileScriptsEveryTableIntoItsOneFile()
        {
            MakeTable("first");
            MakeTable("second");
            string output = Path.Combine(folder, "settings.sql");
            File.WriteAllText(output, "-- old");
            // Elements carry the property names; first gets ON and OFF lines, second omits
            // IdentityInsert and gets none, and omitting AppendToFile replaces the old file.
            File.WriteAllText(Path.Combine(folder, "settings.xml"), "<Config><ConnectionString>" + Connection + "</ConnectionString>"
                + "<OutputFile>" + output + "</OutputFile><Tables>"
                + "<TableSettings><FieldList>id</FieldList><IdentityInsert>true</IdentityInsert><TableName>first</TableName></TableSettings>"
                + "<TableSettings><FieldList>*</FieldList><TableName>second</TableName><WhereClause>id = 2</WhereClause></TableSettings>"
                + "</Tables></Config>");
            Run("-s", "settings.xml");

            string script = File.ReadAllText(output);
            Assert.DoesNotContain("-- old", script);
            Assert.Equal(2, Count(script, "INSERT INTO first"));
            Assert.Equal(1, Count(script, "INSERT INTO second"));
            Assert.Equal(2, Count(script, "IDENTITY_INSERT first"));
            Assert.DoesNotContain("IDENTITY_INSERT second", script);
        }

        [Fact]
        public void HelpAndAnUnknownSwitchPrintTheUsageAndScriptNothing()
        {
            // Both arguments stop parsing at once, so -t none never takes effect and no file
            // appears.
            foreach (string arg in new[] { "--help", "-x" })
            {
                string usage = Run(arg, "-t", "none");
                Assert.StartsWith("Console Data Scripter 1.0.0.0", usage);
                Assert.Contains("Copyright", usage);
                Assert.Contains("-w, --Where", usage);
                Assert.Empty(Directory.GetFiles(folder));
            }
        }

        [Fact]
        public void StaticScripterScriptsEveryTableIntoItsOneFile()
        {
            MakeTable("static");
            // German culture writes decimal commas, yet the script must still show 1.00 with a
            // point.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Config config = new Config { ConnectionString = Connection, OutputFile = Path.Combine(folder, "static.sql") };
            config.Tables.Add(new TableSettings { FieldList = "*", IdentityInsert = true, TableName = "static", WhereClause = "id = 2" });
            config.Tables.Add(new TableSettings { FieldList = "id", TableName = "static", WhereClause = "id = 1" });
            Scripter.Script(config);

            string script = Output("static.sql");
            Assert.Contains("SET IDENTITY_INSERT static ON", script);
            Assert.Contains("    (id, big, amount, ratio, made, note)", script);
            Assert.Contains("\t1.00, ", script);
            Assert.Equal(2, Count(script, "INSERT INTO static"));

            // Writing into a folder that does not exist fails, and the IOException reaches the
            // caller.
            config.OutputFile = Path.Combine(folder, "missing", "static.sql");
            Assert.Throws<IOException>(() => Scripter.Script(config));
        }

        [Fact]
        public void TrailingCommaBlankWhereClauseAndDecimalCommaCultureStillScriptEveryRowButAWriteFailureThrows()
        {
            MakeTable("tail_comma");
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Config config = new Config { ConnectionString = Connection, OutputFile = Path.Combine(folder, "tail_comma.sql") };
            // The trailing comma must add no empty column, and a blank where clause still scripts
            // both rows.
            config.Tables.Add(new TableSettings { FieldList = "id,amount,", TableName = "tail_comma", WhereClause = "  " });
            new TsqlScripter().Script(config);

            string script = Output("tail_comma.sql");
            Assert.Equal(2, Count(script, "    (id, amount)"));
            // amount is the last column, so its value ends the line without a comma.
            Assert.Contains("\t12.50" + Environment.NewLine, script);

            config.OutputFile = Path.Combine(folder, "missing", "tail_comma.sql");
            Assert.Throws<IOException>(() => new TsqlScripter().Script(config));
        }
    }
}
