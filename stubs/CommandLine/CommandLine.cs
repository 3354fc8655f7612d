// Stand-in for the Command Line Parser Library's 1.9 API, which the registry no longer serves
// (its 2.x API is another): just the members that Options and Program call.
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLine
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char ShortName { get; private set; }

        public string LongName { get; private set; }

        public object DefaultValue { get; set; }

        public string HelpText { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpOptionAttribute : Attribute
    {
    }

    public class Parser
    {
        public static readonly Parser Default = new Parser();

        /// <summary>
        /// Sets each DefaultValue, then binds "-x value" and "--LongName value" to the [Option]
        /// properties; a bool switch takes no value and turns its default round. --help, an unknown
        /// switch or a switch missing its value prints the [HelpOption] text and gives false.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            var bound = options.GetType().GetProperties()
                .Select(p => new { Property = p, Option = p.GetCustomAttribute<OptionAttribute>() })
                .Where(b => b.Option != null).ToList();
            foreach (var b in bound)
            {
                if (b.Option.DefaultValue != null)
                    b.Property.SetValue(options, b.Option.DefaultValue);
            }

            for (int i = 0; i < args.Length; i++)
            {
                var b = bound.FirstOrDefault(o => args[i] == "-" + o.Option.ShortName || args[i] == "--" + o.Option.LongName);
                bool isSwitch = b != null && b.Property.PropertyType == typeof(bool);
                if (b == null || (!isSwitch && i + 1 == args.Length))
                {
                    MethodInfo help = options.GetType().GetMethods().First(m => m.IsDefined(typeof(HelpOptionAttribute)));
                    Console.WriteLine(help.Invoke(options, null));
                    return false;
                }

                if (isSwitch)
                    b.Property.SetValue(options, !(bool)(b.Option.DefaultValue ?? false));
                else
                    b.Property.SetValue(options, args[++i]);
            }
            return true;
        }
    }
}

namespace CommandLine.Text
{
    public class HeadingInfo
    {
        private readonly string programName;
        private readonly string version;

        public HeadingInfo(string programName, string version)
        {
            this.programName = programName;
            this.version = version;
        }

        public override string ToString()
        {
            return programName + " " + version;
        }
    }

    public class HelpText
    {
        private readonly StringBuilder preOptionsLines = new StringBuilder();
        private readonly StringBuilder optionsLines = new StringBuilder();

        public HeadingInfo Heading { get; set; }

        public string Copyright { get; set; }

        public bool AdditionalNewLineAfterOption { get; set; }

        public bool AddDashesToOption { get; set; }

        public void AddPreOptionsLine(string line)
        {
            preOptionsLines.AppendLine(line);
        }

        /// <summary>
        /// Lists each [Option] property of options with its short and long name and its help text.
        /// </summary>
        public void AddOptions(object options)
        {
            string dash = AddDashesToOption ? "-" : "";
            foreach (PropertyInfo p in options.GetType().GetProperties())
            {
                OptionAttribute o = p.GetCustomAttribute<OptionAttribute>();
                if (o == null)
                    continue;
                optionsLines.AppendLine("  " + (dash + o.ShortName + ", " + dash + dash + o.LongName).PadRight(24) + o.HelpText);
                if (AdditionalNewLineAfterOption)
                    optionsLines.AppendLine();
            }
        }

        public static implicit operator string(HelpText help)
        {
            return help.Heading + Environment.NewLine + help.Copyright + Environment.NewLine
                + help.preOptionsLines + Environment.NewLine + help.optionsLines;
        }
    }
}
