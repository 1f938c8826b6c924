// Stand-in replacement for the SqlSugar library: the direction of an ORDER BY.
namespace SqlSugar
{
    public enum OrderByType
    {
        Asc,
        Desc
    }
}
