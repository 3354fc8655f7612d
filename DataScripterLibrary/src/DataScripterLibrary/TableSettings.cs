namespace DataScripterLibrary
{
    /// <summary>
    /// One table to script: its name, the fields to take ("*" for all) and an optional where clause.
    /// </summary>
    public class TableSettings
    {
        public string FieldList { get; set; }

        public bool IdentityInsert { get; set; }

        public string TableName { get; set; }

        public string WhereClause { get; set; }
    }
}
