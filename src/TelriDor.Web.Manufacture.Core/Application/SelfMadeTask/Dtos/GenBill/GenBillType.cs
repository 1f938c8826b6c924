namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill
{
    /// <summary>
    /// 生成单据类型
    /// </summary>
    public enum GenBillType
    {
        /// <summary>
        /// 一条龙
        /// </summary>
        OneByOne=0,
        /// <summary>
        /// 分单
        /// </summary>
        Collect=1,
    }
}
