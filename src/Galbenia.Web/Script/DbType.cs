namespace Galbenia.Web.Script
{
    /// <summary>
    /// The kind of database a DbHelper talks to. DbHelper runs over SQL Server, which the paging
    /// code knows as Sql2000 (top-N paging).
    /// </summary>
    public enum DbType
    {
        SqlServer = 0,
        Sql2000 = SqlServer,
        MySql = 1
    }
}
