/*
 * Checks the helpers that take the clause built so far and return it with one more condition. The
 * first test passes each result into the next call; the second covers a rejected number, a null
 * test joined by OR and an empty value.
 */
using System;
using DataScripter.Common.Data;
using Xunit;

namespace DataScripter.Tests
{
    public class WhereClauseBuilderTests
    {
        [Fact]
        public void ChainedCallsBuildOneClause()
        {
            string where = whereClauseBuilder.AddParm(string.Empty, "note", "O'Brien");
            where = whereClauseBuilder.AddParmNumeric(where, "id", "1", "5", false);
            where = whereClauseBuilder.AddParm(where, new[] { "a", "b" }, "x", whereClauseBuilder.Comparison.StartsWith);

            // Conditions join with AND; with false the range 1 to 5 gives strict bounds, and
            // several fields are ORed in parentheses.
            Assert.Equal("note = 'O''Brien' AND (id > 1 AND id < 5) AND (a like 'x%' OR b like 'x%')", where);
        }

        [Fact]
        public void NumbersAreCheckedNullWithOrWrapsAndAnEmptyValueAddsNothing()
        {
            Assert.Throws<ArgumentException>(() => whereClauseBuilder.AddParmNumeric("", "id", "1; DROP TABLE x"));
            Assert.Equal("(id = 1) OR (note IS NOT NULL)",
                whereClauseBuilder.AddParmNull("id = 1", "note", false, whereClauseBuilder.Operator.OR));
            Assert.Equal("id = 1", whereClauseBuilder.AddParm("id = 1", "note", string.Empty, true));
        }
    }
}
