// Stand-in replacement for the SqlSugar library: the join of a table in a multi-table query.
namespace SqlSugar
{
    public enum JoinType
    {
        Inner,
        Left
    }
}
