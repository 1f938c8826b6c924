namespace TelriDor.Web.Models
{
    /// <summary>
    /// 销售类型 (a bill's SID) that a source selector offers bills of
    /// </summary>
    public enum SaleType
    {
        /// <summary>
        /// 自制 (the self-made receive bill's sources) (numbers not shown by the project)
        /// </summary>
        SelfMade_KZH = 3950
    }
}
