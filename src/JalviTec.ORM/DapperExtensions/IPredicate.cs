namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 条件谓词: 生成 where 子句, 值以参数写入 parameters
    /// </summary>
    public interface IPredicate
    {
        string GetSql(IORMContext ormContext, SqlParameters parameters);
    }
}
