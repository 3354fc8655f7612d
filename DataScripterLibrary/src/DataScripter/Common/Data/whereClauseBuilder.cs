/*
 * Builds SQL WHERE-clause text by appending conditions to a caller-held string. Each AddParm,
 * AddMultiFieldParm, AddParmNumeric and AddParmNull call takes the current clause and returns a
 * new one, so callers chain calls by passing each result into the next call. Most overloads skip
 * the condition when the value is empty and put " AND " before it only when the clause already has
 * text. String values have single quotes doubled, and numeric values are checked as decimals,
 * before they are inserted; field names go in as given.
 */
using System;
using System.Globalization;

namespace DataScripter.Common.Data
{

    /// <summary>
    /// Stateless helpers: every member is static and works only on the strings passed in.
    /// </summary>
    public sealed class whereClauseBuilder
    {
        /// <summary>
        /// Selects the pattern: Contains wraps the value in % on both sides, StartsWith appends %
        /// only, ExactMatch uses = with no wildcard.
        /// </summary>
        public enum Comparison
        {
            Contains,
            StartsWith,
            ExactMatch 
        }
        /// <summary>
        /// Selects the word AddParmNull uses to join its condition to the existing clause.
        /// </summary>
        public enum Operator
        {
            AND,
            OR
        }

        /// <summary>
        /// Accepts any text that decimal.TryParse reads with NumberStyles.Float and the invariant
        /// culture, so signs, a '.' decimal point, exponents and surrounding whitespace pass. It
        /// returns the caller's trimmed text, not a reformatted number, so " 1e3 " becomes "1e3".
        /// Null or unparsable text throws ArgumentException.
        /// </summary>
        private static string NumericLiteral(string value)
        {
            decimal parsed;
            if(value == null || !decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                throw new ArgumentException("Value is not a number: " + value);
            }
            return value.Trim();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Brien
        /// becomes O''Brien. A null argument throws from Replace.
        /// </summary>
        public static string QuoteString(string str)
        {
            return str.Replace("'","''");
        }

        /// <summary>
        /// Wraps NewClause in parentheses so that an OR inside it stays grouped when it is ANDed to
        /// the existing text; an empty NewClause leaves the clause unchanged.
        /// </summary>
        public static string AddParm(string WhereClause,string NewClause)
        {
            if(NewClause != string.Empty)
            {
                if(WhereClause != string.Empty)
                {
                    WhereClause += " AND ";
                }

                WhereClause += "(" + NewClause + ")";
            }
            return WhereClause;
        }

        public static string AddParm(string WhereClause, string FieldName,string FieldValue)
        {
            string fieldValue = string.Empty;
            // Only an exact empty string skips the condition; null is not equal to string.Empty,
            // so it reaches QuoteString and throws.
            if(FieldValue != string.Empty)
            {
                fieldValue = QuoteString(FieldValue);
                if(WhereClause != string.Empty)
                {
                    WhereClause += " AND ";
                }

                WhereClause += FieldName + " = '" + fieldValue + "'";
            }
            return WhereClause;
        }

        public static string AddParm(string WhereClause, string[] FieldNames, string FieldValue, bool Like)
        {
            return AddMultiFieldParm(WhereClause,FieldNames,FieldValue,Like);
        }

        /// <summary>
        /// ORs one condition per field and ANDs the group to the clause. Example: clause "C = 1",
        /// fields A and B, value "x", Like false gives "C = 1 AND (A = 'x' OR B = 'x')". An empty
        /// field array or empty value leaves the clause unchanged.
        /// </summary>
        public static string AddMultiFieldParm(string WhereClause, string[] FieldNames, string FieldValue, bool Like)
        {
            string CombineClauses = string.Empty;
            if(FieldValue != string.Empty)
            {
                string fieldValue = QuoteString(FieldValue);
                foreach(string field in FieldNames)
                {
                    if(CombineClauses != string.Empty)
                    {
                        CombineClauses += " OR ";
                    }

                    if(Like)
                    {
                        // Like here is a prefix match (trailing % only), unlike the single-field
                        // bool overload, which matches anywhere in the field.
                        CombineClauses += field + " like  '" + fieldValue + "%'";
                    }
                    else
                    {
                        CombineClauses += field + " = '" + fieldValue + "'";
                    }
                }
            }

            if(CombineClauses != string.Empty)
            {
                if(WhereClause != string.Empty)
                {
                    WhereClause += " AND (" + CombineClauses + ")";
                }
                else
                {
                    // With no existing clause, the OR group is returned without parentheses; a
                    // later AND appended by another call then binds only to its last term.
                    WhereClause = CombineClauses;
                }
            }

            return WhereClause;
        }

        public static string AddParm(string WhereClause,string[] FieldNames,string FieldValue,Comparison comparison)
        {
            string CombineClauses = string.Empty;

            if(FieldValue != string.Empty)
            {
                string fieldValue = QuoteString(FieldValue);
                foreach(string field in FieldNames)
                {
                    if(CombineClauses != string.Empty)
                    {
                        CombineClauses += " OR ";
                    }

                    switch(comparison)
                    {
                        case Comparison.Contains:
                            // A comparison value outside the enum adds nothing, so in that case no
                            // " OR " separator is written either.
                            CombineClauses += field + " like '%" + fieldValue + "%'";
                            break;
                        case Comparison.StartsWith:
                            CombineClauses += field + " like '" + fieldValue + "%'";
                            break;
                        case Comparison.ExactMatch:
                            CombineClauses += field + " = '" + fieldValue + "'";
                            break;
                    }
                }
            }

            if(CombineClauses != string.Empty)
            {
                if(WhereClause != string.Empty)
                {
                    WhereClause += " AND (" + CombineClauses + ")";
                }
                else
                {
                    WhereClause = CombineClauses;
                }
            }

            return WhereClause;
        }

        /// <summary>
        /// Unlike the string overloads there is no empty check; an int always adds a condition,
        /// written with the current culture's integer formatting.
        /// </summary>
        public static string AddParm(string WhereClause, string FieldName,int FieldValue)
        {
            if(WhereClause != string.Empty)
            {
                WhereClause += " AND ";
            }

            WhereClause += FieldName + " = " + FieldValue;

            return WhereClause;
        }
        /// <summary>
        /// Here like=true means Contains ('%value%'), not a prefix match.
        /// </summary>
        public static string AddParm(string strWhereClause,string strFieldName,string strFieldValue,bool like)
        {
            if(strFieldValue != string.Empty)
            {
                string strFV = QuoteString(strFieldValue);
                if(strWhereClause != string.Empty)
                {
                    strWhereClause += " AND ";
                }
                if(like)
                {
                    strWhereClause += strFieldName + " like '%" + strFV + "%'";
                }
                else
                {
                    strWhereClause += strFieldName + " = '" + strFV + "'";
                }
            }

            return strWhereClause;
        }

        public static string AddParm(string strWhereClause, string strFieldName, string strFieldValue, Comparison comparison)
        {
            if(strFieldValue != string.Empty)
            {
                string strFV = QuoteString(strFieldValue);
                if(strWhereClause != string.Empty)
                {
                    strWhereClause += " AND ";
                }
                switch(comparison)
                {
                    case Comparison.Contains:
                        strWhereClause += strFieldName + " like '%" + strFV + "%'";
                        break;
                    case Comparison.StartsWith:
                        strWhereClause += strFieldName + " like '" + strFV + "%'";
                        break;
                    case Comparison.ExactMatch:
                        strWhereClause += strFieldName + " = '" + strFV + "'";
                        break;
                }
            }
        
            return strWhereClause;
        }

        public static string AddParm(string strWhereClause,string strFieldName,string strLowerFieldValue,string strUpperFieldValue,bool Inclusive)
        {
            // Both bounds are needed; if either is empty the clause is returned as is.
            if(strLowerFieldValue != String.Empty && strUpperFieldValue != String.Empty)
            {
                string strLower = QuoteString(strLowerFieldValue);
                string strUpper = QuoteString(strUpperFieldValue);
                if(strWhereClause != string.Empty)
                {
                    strWhereClause += " AND ";
                }

                if(Inclusive)
                {
                    // Bounds are compared as quoted literals, so the database compares them by the
                    // column's type. Example: field D, "a" to "m", inclusive gives "(D >= 'a' AND
                    // D <= 'm')".
                    strWhereClause += "(" + strFieldName + " >= '" + strLower + "' AND "  + strFieldName + " <= '" + strUpper + "')";
                }
                else
                {
                    strWhereClause += "(" + strFieldName + " > '" + strLower + "' AND "  + strFieldName + " < '" + strUpper + "')";
                }
            }

            return strWhereClause;
        }

        
        public static string AddParmNumeric(string strWhereClause,string strFieldName,string strLowerFieldValue,string strUpperFieldValue,bool Inclusive)
        {
            // An exclusive range with equal bounds, such as > 5 AND < 5, cannot match anything, so
            // equal bounds become an inclusive test that acts as equality. The check is on the raw
            // text, so "5" and "5.0" are not treated as equal.
            if(strLowerFieldValue == strUpperFieldValue)
            {
                Inclusive = true;
            }

            if(strLowerFieldValue != String.Empty && strUpperFieldValue != String.Empty)
            {
                // Either bound failing to parse throws ArgumentException before the clause is
                // changed.
                string strLower = NumericLiteral(strLowerFieldValue);
                string strUpper = NumericLiteral(strUpperFieldValue);
                if(strWhereClause != string.Empty)
                {
                    strWhereClause += " AND ";
                }

                if(Inclusive)
                {
                    strWhereClause += "(" + strFieldName + " >= " + strLower + " AND "  + strFieldName + " <= " + strUpper + ")";
                }
                else
                {
                    strWhereClause += "(" + strFieldName + " > " + strLower + " AND "  + strFieldName + " < " + strUpper + ")";
                }
            }

            return strWhereClause;
        }

        /// <summary>
        /// Equality on an unquoted, validated number; an empty value skips the condition, and text
        /// that does not parse throws.
        /// </summary>
        public static string AddParmNumeric(string strWhereClause,string strFieldName,string strFieldValue)
        {
            if(strFieldValue != string.Empty)
            {
                string strFV = NumericLiteral(strFieldValue);
                if(strWhereClause != string.Empty)
                {
                    strWhereClause += " AND ";
                }
                strWhereClause += strFieldName + " = " + strFV;
            }

            return strWhereClause;
        }
        /// <summary>
        /// Builds each field's range with the single-field numeric overload starting from an empty
        /// clause, so each range is already parenthesized. Example: fields A and B, 1 to 9,
        /// exclusive gives "(A &gt; 1 AND A &lt; 9) OR (B &gt; 1 AND B &lt; 9)", and that is ANDed
        /// in parentheses to any existing text.
        /// </summary>
        public static string AddParmNumeric(string WhereClause, string[] FieldNames, string LowerFieldValue,string UpperFieldValue, bool Inclusive)
        {
            string CombineClauses = string.Empty;

            // The single & evaluates both comparisons, but the result matches && for these bool
            // operands.
            if(LowerFieldValue != string.Empty & UpperFieldValue != string.Empty)
            {
                foreach(string field in FieldNames)
                {
                    if(CombineClauses != string.Empty)
                    {
                        CombineClauses += " OR ";
                    }

                    CombineClauses += AddParmNumeric(string.Empty,field,LowerFieldValue,UpperFieldValue,Inclusive);
                }
            }

            if(CombineClauses != string.Empty)
            {
                if(WhereClause != string.Empty)
                {
                    WhereClause += " AND (" + CombineClauses + ")";
                }
                else
                {
                    WhereClause = CombineClauses;
                }
            }

            return WhereClause;
        }

        /// <summary>
        /// Uses AND to join, as the default.
        /// </summary>
        public static string AddParmNull(string WhereClause,string FieldName,bool IsNull)
        {
            return AddParmNull(WhereClause,FieldName,IsNull,Operator.AND);
        }

        /// <summary>
        /// Always adds a condition, even when WhereClause is empty; only the joining word depends
        /// on op.
        /// </summary>
        public static string AddParmNull(string WhereClause, string FieldName, bool IsNull, Operator op)
        {
            string strOperator = "AND";

            switch(op)
            {
                case Operator.AND:
                    strOperator = "AND";
                    break;
                case Operator.OR:
                    strOperator = "OR";
                    break;
            }
            if(WhereClause != string.Empty)
            {
                // The existing text is parenthesized so that OR applies to the whole previous
                // clause. Example: "A = 1 AND B = 2", OR, field C, IsNull true gives "(A = 1 AND B
                // = 2) OR (C IS NULL)".
                WhereClause = "(" + WhereClause + ")";
                WhereClause += " " + strOperator + " " ;
            }

            string strNull = string.Empty;
            if(IsNull)
            {
                strNull = string.Empty;
            }
            else
            {
                strNull  = "NOT ";
            }

            // IsNull false gives "(Field IS NOT NULL)".
            WhereClause += "(" + FieldName + " IS " + strNull + "NULL)";
            return WhereClause;
        }
    }
}
