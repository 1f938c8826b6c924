namespace TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Domain
{
    /// <summary>
    /// 客户单价变更申请单-主体信息
    /// </summary>
    public class WtChangePriceBillEntity
    {

    }
    
}
