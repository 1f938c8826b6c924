namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据明细自定义属性协议: the rows that QueryBillUserDefineDataProvider.GetDetailsDataDto reads
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillUserDefineDetailsEntityAgreeOn : IAgreeOn
    {
    }
}
