using System.Collections.Generic;

namespace DataScripterLibrary
{
    /// <summary>
    /// What one run scripts: the database, the output file and each table to take rows from.
    /// </summary>
    public class Config
    {
        public bool AppendToFile { get; set; }

        public string ConnectionString { get; set; }

        public string OutputFile { get; set; }

        public List<TableSettings> Tables { get; set; } = new List<TableSettings>();
    }
}
