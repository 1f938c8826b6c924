/*
 * Builds a regex for a named SQL parameter, either positional ?name? or prefixed by ?, @, : or $,
 * and not followed by a word character.
 */
using SqlSugar;
using System.Text.RegularExpressions;

namespace JalviTec.ORM.DapperExtensions
{
    public static class SqlHanderFactory
    {
        private static string GetInListRegex(string name, bool byPosition)
        {
            if (byPosition)
                return @"(\?)" + Regex.Escape(name) + @"\?(?!\w)(\s+(?i)unknown(?-i))?";

            return @"([?@:$]" + Regex.Escape(name) + @")(?!\w)(\s+(?i)unknown(?-i))?"; // @name -OR- :name
        }

    }
}
