namespace TelriDor.Web.Config
{
    public enum PromoRuleState
    {
        /// <summary>
        /// Add is the zero value, so an unset PromoRuleState field reads as Add.
        /// </summary>
        Add,
        /// <summary>
        /// 正在验证数据的正确性
        /// </summary>
        Vailding,
        /// <summary>
        /// 正在处理中
        /// </summary>
        Exec,
        /// <summary>
        /// 已被删除
        /// </summary>
        Deleted

    }
}
