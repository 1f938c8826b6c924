/*
 * Plain data holders with no logic: an internal pair of SQL and parameter strings, a table name
 * with a type, and serializable relation records.
 */
namespace TelriDor.Web.BillPublicService.UserDefine
{
    using System;

    internal struct SqlItems
    {
        internal string Sql { get; set; }

        internal string Params { get; set; }
    }

    public struct TableBaseInfo
    {
        public string TBName { get; set; }
        public string Type { get; set; }
    }

    [Serializable]
    public class RelativeBaseInfo
    {
        public string RelationField { get; set; }

        public string FromTable { get; set; }

        public string UserDefineColumnName { get; set; }

        public string FromColumn { get; set; }
    }

    /// <summary>
    /// Adds one string to the four inherited ones; its own Serializable mark lets it serialize
    /// together with the base properties.
    /// </summary>
    [Serializable]
    public class RelativeBaseInfoEx : RelativeBaseInfo
    {
        public string ConfigModuleID { get; set; }
    }
}
