/*
 * Join kinds for SqlJoinInfos: inner, left, right and full.
 */
namespace JalviTec.ORM
{
    /// <summary>
    /// 连表方式(SqlJoinInfos)
    /// </summary>
    public enum SqlJoinType
    {
        Inner,
        Left,
        Right,
        Full
    }
}
