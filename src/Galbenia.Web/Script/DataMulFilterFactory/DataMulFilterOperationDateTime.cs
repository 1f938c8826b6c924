/*
 * Turns one date-time filter item into a condition string, either for SQL using CAST or as an
 * in-memory DataColumn expression using Convert. The item's OperatorType picks the comparison.
 * Most cases parse Value and compare against it or against the second after it, so an equality
 * match is really a one-second window. The formatted dates pass through DataValueCheck, and parse
 * failures throw. Each public getter prefixes the condition with GetAndOr() or returns an empty
 * string when no condition applies.
 */
using System;

namespace Galbenia.Web.Script.DataMulFilterFactory
{
    [Serializable]
    class DataMulFilterOperationDateTime : DataMulFilterOperation
    {
        public DataMulFilterOperationDateTime(Models.DataMulFilterItem dataMulFilterItem) : base(dataMulFilterItem) { }
        /// <summary>
        /// An empty Value gives an empty string, so this item adds nothing to the combined filter.
        /// </summary>
        internal override string GetSQLStr()
        {
            string str = GetSQLOperation();
            if (str == null) return "";
            return GetAndOr() + str;
        }

        internal override string GetMemoryStr()
        {
            string str = GetMemoryOperation();
            if (str == null) return "";
            return GetAndOr() + str;
        }

        string GetMemoryOperation()
        {
            // Only operators 7 and 8 work without a Value, because they test for null or empty
            // fields instead.
            if (string.IsNullOrEmpty(DataMulFilterItem.Value) && DataMulFilterItem.OperatorType != 7 && DataMulFilterItem.OperatorType != 8) return null;
            switch (DataMulFilterItem.OperatorType)
            {
                // Operator 1 matches from the parsed time up to, but not including, one second
                // later: a value T gives field >= T and field < T plus 1 second.
                case 1:
                    return $" ( {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} >= '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' AND {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
                case 2:
                    // In memory, operator 2 compares with the second after the value, so a field
                    // equal to the value itself doesn't match.
                    return $" ( {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} > '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
                case 3:
                    // Operator 3 matches strictly before the value, 4 at or after it, and 5 up to
                    // and including its second.
                    return $" ( {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' ) ";
                case 4:
                    return $" ( {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} >= '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' ) ";
                case 5:
                    return $" ( {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
                // Operator 6 matches outside the one-second window that operator 1 matches.
                case 6: return $" ( {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' OR {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} > '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
                // Operators 7 and 8 ignore Value and test null or empty text after converting the
                // field to a string.
                case 7: return $" ( {DataFieldCheck(DataMulFilterItem.DataField)} IS NULL OR {GetMemoryConvertString(DataFieldCheck(DataMulFilterItem.DataField))} = '' ) ";
                case 8: return $" ( {DataFieldCheck(DataMulFilterItem.DataField)} IS NOT NULL AND {GetMemoryConvertString(DataFieldCheck(DataMulFilterItem.DataField))} <> '' ) ";
                // An unknown operator is treated as operator 1.
                default: return $" ( {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} >= '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' AND {GetMemoryConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
            }
        }

        string GetSQLOperation()
        {
            if (string.IsNullOrEmpty(DataMulFilterItem.Value) && DataMulFilterItem.OperatorType != 7 && DataMulFilterItem.OperatorType != 8) return null;
            switch (DataMulFilterItem.OperatorType)
            {
                case 1:
                    // These are the same operators as in the in-memory form, but wrapped in CAST,
                    // and 7 and 8 compare the raw field with ''.
                    return $" ( {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} >= '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' AND {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
                case 2:
                    // In SQL, operator 2 compares with the value itself rather than with the
                    // following second.
                    return $" ( {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} > '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' ) ";
                case 3:
                    return $" ( {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' ) ";
                case 4:
                    return $" ( {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} >= '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' ) ";
                case 5:
                    return $" ( {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
                case 6: return $" ( {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' OR {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} > '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
                case 7: return $" ( {DataFieldCheck(DataMulFilterItem.DataField)} IS NULL OR {DataFieldCheck(DataMulFilterItem.DataField)} = '' ) ";
                case 8: return $" ( {DataFieldCheck(DataMulFilterItem.DataField)} IS NOT NULL AND {DataFieldCheck(DataMulFilterItem.DataField)} <> '' ) ";
                default: return $" ( {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} >= '{DataValueCheck(GetDayDate(DataMulFilterItem.Value))}' AND {GetSQLConvertDate(DataFieldCheck(DataMulFilterItem.DataField))} < '{DataValueCheck(GetNextSecondsDate(DataMulFilterItem.Value))}' ) ";
            }
        }

        /// <summary>
        /// Lower-cases the text and throws when any listed word appears anywhere in it, including
        /// inside a longer word; null comes back as an empty string.
        /// </summary>
        protected override string DataValueCheck(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(text.ToLower(), @"response|group_concat|cmd|sysdate|xor|declare|db_name|char| and| or|truncate| asc| desc|drop |table|count|from|select|insert|update|delete|union|into|load_file|outfile"))
                { 
                    throw new Exception("参数错误！"); 
                }
            }
            return text ?? "";
        }

        /// <summary>
        /// Uses the DataColumn expression Convert function so that in-memory filtering compares the
        /// field as a DateTime.
        /// </summary>
        private string GetMemoryConvertDate(string dataField)
        {
            return "Convert(" + dataField + ", 'System.DateTime')";
        }

        /// <summary>
        /// Casts the field to DateTime so that the SQL comparison is made on dates.
        /// </summary>
        private string GetSQLConvertDate(string dataField)
        {
            return "CAST(" + dataField + " AS DateTime)";
        }

        /// <summary>
        /// Parses with current-culture rules and reformats; in a custom format the / is replaced by
        /// the current culture's date separator. Unparsable input throws.
        /// </summary>
        string GetDayDate(string date)
        {
            if (DateTime.TryParse(date, out DateTime converDate))
            {
                return converDate.ToString("yyyy/MM/dd HH:mm:ss");
            }
            throw new Exception("参数错误！");
        }

        /// <summary>
        /// Adds one second to the parsed time, giving the exclusive upper bound used by operator 1
        /// and the lower bound used by operator 6.
        /// </summary>
        string GetNextSecondsDate(string date)
        {
            if (DateTime.TryParse(date, out DateTime converDate))
            {
                return converDate.AddSeconds(1).ToString("yyyy-MM-dd HH:mm:ss");
            }
            throw new Exception("参数错误！");
        }
    }
}
