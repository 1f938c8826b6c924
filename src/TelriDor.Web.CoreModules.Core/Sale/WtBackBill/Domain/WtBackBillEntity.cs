namespace TelriDor.Web.CoreModules.Core.Sale.WtBackBill.Domain
{
    /// <summary>
    /// 客户退货单-主体信息
    /// </summary>
    public class WtBackBillEntity
    {

    }
    
}
