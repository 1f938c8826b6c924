/*
 * Each field holds one column of one explain row; Rows is the estimated row count, and SqlString
 * is the statement that was explained.
 */
namespace Galbenia.Web.Common
{
    /// <summary>
    /// SQL 执行计划日志（MySql 的 explain 结果）
    /// </summary>
    public class ExplainLogItem : LogItem
    {
        public string SelectType;
        public string TableName;
        public string Type;
        public string PossibleKeys;
        public string Key;
        public string KeyLen;
        public string Ref;
        public long Rows;
        public string SqlString;
        public string Extra;
    }
}
