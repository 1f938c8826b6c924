using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    /// <summary>
    /// 发票临时单据相关接口
    /// </summary>
    public interface IInvoiceBillDetails
    {
        /// <summary>
        /// Takes no arguments, so it works on the state the implementing object already holds.
        /// </summary>
        ResultInfo Save();

        /// <summary>
        /// 查询明细
        /// </summary>
        /// <param name="entity"></param>
        void QueryDetails(Bill_InvoiceIndex_Entity entity);

        /// <summary>
        /// 更改开票方式将明细清空
        /// </summary>
        /// <param name="enity"></param>
        void ChangeMakeOutMode_ClearDetails(Bill_InvoiceIndex_Entity enity);
    }
}
