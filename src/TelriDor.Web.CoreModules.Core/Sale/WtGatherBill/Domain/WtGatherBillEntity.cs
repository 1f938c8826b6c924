namespace TelriDor.Web.CoreModules.Core.Sale.WtGatherBill.Domain
{
    /// <summary>
    /// 客户集款单-主体信息
    /// </summary>
    public class WtGatherBillEntity
    {

    }
    
}
