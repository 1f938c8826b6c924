namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 比较运算符(ComparePredicate.GetOperatorString)
    /// </summary>
    public enum Operator
    {
        /// <summary>等于</summary>
        Eq,
        /// <summary>大于</summary>
        Gt,
        /// <summary>大于等于</summary>
        Ge,
        /// <summary>小于</summary>
        Lt,
        /// <summary>小于等于</summary>
        Le,
        /// <summary>Like</summary>
        Like
    }
}
