using System.Collections.Generic;

using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill
{
    /// <summary>
    /// 应收发票单据服务接口
    /// </summary>
    public interface IInvoiceBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<Bill_InvoiceIndexInput>, ILicenseIdentifier
    {
        #region 批量生成下游单据.
        /// <summary>
        /// 批量生成下游单据
        /// </summary>
        /// <param name="sourceBill"></param>
        /// <returns></returns>
        IList<ResultOutput> BatchGenInvoiceBill(IList<BillIndexEntity> sourceBill);
        #endregion

        #region 批量审核
        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="sourceBill"></param>
        /// <returns></returns>
        IList<ResultOutput> BatchAudit(InvoiceBatchAudit sourceBill);
        #endregion

        #region 批量作废
        /// <summary>
        /// 批量作废
        /// </summary>
        /// <param name="billList"></param>
        /// <returns></returns>
        IList<ResultOutput> BatchDelete(IList<InvoiceAuditBill> billList);
        #endregion


        #region 单据载入
        /// <summary>
        /// 单据载入
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        InvoiceBillOutput LoadBill(long billnumberId, int billtype);
        #endregion

        #region 获取单据自定义字段
        /// <summary>
        /// 获取单据自定义字段
        /// </summary>
        /// <param name="result"></param>
        void GetUserDefine(InvoiceUserDefineOutput result);
        #endregion

        #region 反审核
        /// <summary>
        /// 反审单据判断能否反审
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        ResultOutput ReverseAudit(InvoiceReverseAuditBill input);
        #endregion
    }
}
