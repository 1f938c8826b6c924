using System;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Script
{
    public static class SqlHelper
    {
        private static readonly Regex FieldPattern = new Regex(@"^[\w.\[\]]+$");

        /// <summary>
        /// A field name the grid sent, checked before it goes into SQL text: letters, digits,
        /// '_', '.' and brackets only.
        /// </summary>
        public static string FilterField(string field)
        {
            if (string.IsNullOrEmpty(field) || !FieldPattern.IsMatch(field))
                throw new ArgumentException("字段名无效：" + field);
            return field;
        }
    }
}
