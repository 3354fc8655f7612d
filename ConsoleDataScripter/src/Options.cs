using System;
using System.Linq;
using CommandLine;
using CommandLine.Text;
using System.Reflection;

namespace ConsoleDataScripter
{
    class Options
    {
        [Option('a', "AppendToOutput", DefaultValue = false, HelpText = "Append to file")]
        public bool Append { get; set; }

        [Option('c', "ConnectionString", HelpText = "Connection string to database")]
        public string ConnectionString { get; set; }

        /// <summary>
        /// A composite format string: {0} receives FieldList and {1} receives TableName, so the
        /// defaults with table Orders give "Select * from Orders".
        /// </summary>
        [Option('d', "DefaultSql", DefaultValue = "Select {0} from {1}", HelpText = "SQL to select rows (defaults to Select * from [table])")]
        public string DefaultSQL { get; set; }

        /// <summary>
        /// Kept as one raw string and passed on unsplit, so "Id,Name" reaches both the select text
        /// and the table settings exactly as typed.
        /// </summary>
        [Option('f', "Fields", DefaultValue = "*", HelpText = "Comma separated list of fields to use")]
        public string FieldList { get; set; }

        [Option('i', "IdentityInsert", DefaultValue = true, HelpText = "Include 'Set Identity Insert ON/OFF' statements")]
        public bool IdentityInsert { get; set; }

        [Option('o', "Output", DefaultValue = "Data.sql", HelpText = "Output file to use")]
        public string OutputFileName { get; set; }

        [Option('s', "SettingsFile", HelpText = "File of settings information to load")]
        public string SettingsFileName { get; set; }

        [Option('t', "Table", HelpText = "Table to generate from")]
        public string TableName { get; set; }

        /// <summary>
        /// This text is appended after a single space to the formatted select, and the default
        /// select has no WHERE keyword, so the switch value must supply the keyword itself, e.g.
        /// "Where Id &gt; 10".
        /// </summary>
        [Option('w', "Where", HelpText = "Where clause to append to default sql")]
        public string WhereClause { get; set; }

        [HelpOption]
        public string GetUsage()
        {
            // Requires the executing assembly to carry an AssemblyCopyrightAttribute, since the
            // result is cast and dereferenced with no null check.
            string copyRightInfo = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute), false)).Copyright;

            HelpText help = new HelpText();
            help.Heading = new HeadingInfo("Console Data Scripter", Assembly.GetEntryAssembly().GetName().Version.ToString());
            help.Copyright = copyRightInfo;
            help.AdditionalNewLineAfterOption = true;
            help.AddDashesToOption = true;

            help.AddPreOptionsLine("For Internal Use Only");
            help.AddPreOptionsLine("This program will generate a script to load data into a pre-generated table");
            // Lists every Option-attributed property of this instance with its help text.
            help.AddOptions(this);
            return help;
        }

        /// <summary>
        /// Blocks on ReadKey after printing, so calling it needs an interactive console.
        /// </summary>
        private static void ShowHelpMessage()
        {
            System.Console.WriteLine("This program will generate a script to load data into a pre-generated table");
            System.Console.WriteLine("Examples:");
            System.Console.WriteLine("    ConsoleDataScripter -settings:SettingFile.xml");
            System.Console.WriteLine("    ConsoleDataScripter -o:outputFile1.sql -t:tab_TableName -c:<conn string> -f:Field1,Field2,Field3");
            System.Console.WriteLine("    ConsoleDataScripter -o:outputFile1.sql -c:<conn string> \"-s:Select * FROM tab_TableName\" -a" + Environment.NewLine);
            System.Console.WriteLine("Arguments: (arguments switches are not case sensitive)");
            System.Console.WriteLine("    -o:         Output file to use.");
            System.Console.WriteLine("    -c:         Connection string to database.");
            System.Console.WriteLine("    -t:         Table to generate from.");
            System.Console.WriteLine("    -f:         Comma-separated list of fields to include.");
            System.Console.WriteLine("    -a          Append to file.");
            System.Console.WriteLine("    -s:         SQL to select rows (defaults to Select * from [Table]).");
            System.Console.WriteLine("    -settings:  Settings file to use for the above details");
            System.Console.WriteLine("    -h          Show this help message." + Environment.NewLine);
            System.Console.WriteLine("Press any key to continue");
            System.Console.ReadKey();
        }
    }    
}
