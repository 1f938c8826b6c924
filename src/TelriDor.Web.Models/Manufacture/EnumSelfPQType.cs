namespace TelriDor.Web.Models.Manufacture
{
    /// <summary>
    /// 生产任务明细的送检方式（PQType；任务、派工单的 SQL 以 1、2 为需送检）
    /// </summary>
    public enum EnumSelfPQType
    {
        /// <summary>
        /// 全检
        /// </summary>
        Must = 1,

        /// <summary>
        /// 抽检（按送检比例）
        /// </summary>
        HaftCheck = 2
    }
}
