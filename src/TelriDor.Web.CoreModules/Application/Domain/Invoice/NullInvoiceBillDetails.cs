using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    public class NullInvoiceBillDetails : IInvoiceBillDetails
    {

        /// <summary>
        /// 切换时，需要删除当前单据的明细
        /// </summary>
        /// <param name="enity"></param>
        public void ChangeMakeOutMode_ClearDetails(Bill_InvoiceIndex_Entity enity)
        {
        }
        public void QueryDetails(Bill_InvoiceIndex_Entity enity)
        {
        }

        /// <summary>
        /// Returning an error instead of an empty success stops a caller from treating a missing
        /// detail handler as a completed save.
        /// </summary>
        public ResultInfo Save()
        {
            ResultInfo result = new ResultInfo();
            result.Error($"调用单据明细时返回空对象，可能是因为无法找到对应的开票类型");
            return result;
        }
    }

    public class NullInvoiceBillWriteBack : IInvoiceBillWriteBack
    {
        public void Add()
        {

        }

        public void ClearMakeoutModeWithSourceBill()
        {
        }

        public void Delete()
        {
        }

        public void Substract(bool inSelf = false)
        {
        }
    }
}
