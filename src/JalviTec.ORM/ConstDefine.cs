/*
 * Holds the leading character of SQL Server parameter placeholders.
 */
namespace JalviTec.ORM
{
    public static class ConstDefine
    {
        /// <summary>
        /// 参数占位符在sql语句中的第一个字符
        /// </summary>
        public const string SqlServerParameterKeyWord = "@";
    }
}
