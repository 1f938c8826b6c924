namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 谓词组的连接方式
    /// </summary>
    public enum GroupOperator
    {
        And,
        Or
    }
}
